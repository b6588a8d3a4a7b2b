/*
 * Extension helpers over an EF Core context: raw connection access, unit-of-work and repository
 * construction, table and key metadata lookup, detaching a tracked entity, and a partial update.
 * The partial Update relies on GetEntityEntry, which matches the given entity against
 * already-tracked instances by primary key values. It then either copies values onto the tracked
 * instance or attaches the new one. Update then narrows which properties are marked modified, so
 * SaveChanges writes only the named columns.
 */
using Common.EntityFramework.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Common.Utility.Extension;

namespace Common.EntityFramework
{
    public static class ContextExtensions
    {
        public static DbConnection GetDbConnection(this DbContext dbContext)
        {
            return dbContext.Database.GetDbConnection();
        }

        public static IUnitOfWork<TDbContext> GetUnitOfWork<TDbContext>(this TDbContext dbContext) where TDbContext : Context
        {
            return new UnitOfWork<TDbContext>(dbContext);
        }

        public static IRepository<TDbContext, TEntity> GetRepository<TDbContext, TEntity>(this TDbContext dbContext)
            where TDbContext : Context where TEntity : class
        {
            return new Repository<TDbContext, TEntity>(dbContext);
        }

        /// <summary>
        /// Searches only the change tracker's Local cache, never the database, and detaches the
        /// first match so another instance with the same key can then be attached.
        /// </summary>
        public static void DettachWhenExist<TEntity>(this DbContext dbContext, Func<TEntity, bool> predicate) where TEntity : class
        {
            // Check exist in cache
            var exist = dbContext.Set<TEntity>().Local.FirstOrDefault(predicate);

            if (exist != null)
            {
                dbContext.Entry(exist).State = EntityState.Detached;
            }
        }

        public static string GetTableName<TEntity>(this DbContext dbContext)
        {
            var entity = dbContext.Model.FindEntityType(typeof(TEntity));

            // Returns null when TEntity is not mapped in the model.
            return entity?.GetTableName();
        }

        public static KeyValue[] GetKeyValues(this EntityEntry entityEntry)
        {
            // Null rather than an empty array is returned when the key is unset or the entry has
            // no primary-key properties; a composite key yields one KeyValue per key property.
            if (!entityEntry.IsKeySet) return null;

            var primaryPropertyEntries = entityEntry.Properties.Where(p => p.Metadata.IsPrimaryKey()).ToArray();

            if (primaryPropertyEntries.Length == 0) return null;

            var keyValues = new KeyValue[primaryPropertyEntries.Length];

            for (int i = 0; i < primaryPropertyEntries.Length; i++)
            {
                keyValues[i] = new KeyValue()
                {
                    PropertyName = primaryPropertyEntries[i].Metadata.Name,
                    ColumnName = primaryPropertyEntries[i].Metadata.GetColumnBaseName(),
                    Value = primaryPropertyEntries[i].CurrentValue
                };
            }

            return keyValues;

        }

        private static EntityEntry<TEntity> GetEntityEntry<TEntity>(this DbContext dbContext, TEntity entity, out bool existBefore) where TEntity : class
        {
            var type = typeof(TEntity);
            var entityProperty = dbContext.Model.FindEntityType(type);

            // Get keys for find.
            var keysGetter = entityProperty.FindPrimaryKey().Properties.Select(x => x.PropertyInfo.GetValueGetter<TEntity>()).ToArray();
            var keyValues = keysGetter.Select(x => x.Invoke(entity)).ToArray();

            // SequenceEqual compares the boxed keys with Equals, so a tracked entity with key 5
            // matches a new instance with key 5 even though they are different objects.
            var find = dbContext.Set<TEntity>().Local.FirstOrDefault(x => GetEntityKeyValues<TEntity>(keysGetter, x).SequenceEqual(keyValues));

            EntityEntry<TEntity> entityEntry;

            if (find == null)
            {
                existBefore = false;
                // Attach
                try
                {
                    // Attaching an entity whose key is set starts tracking it as Unchanged, so
                    // nothing is written until properties are marked modified.
                    entityEntry = dbContext.Attach<TEntity>(entity);
                }
                catch
                {
                    entityEntry = dbContext.Attach<TEntity>(entity);
                }
            }
            else
            {
                existBefore = true;
                entityEntry = dbContext.Entry<TEntity>(find);
                // Copies the incoming values onto the tracked instance, which marks changed values
                // modified; Update then trims that set down to the named properties.
                entityEntry.CurrentValues.SetValues(entity);
            }
            return entityEntry;
        }

        private static object[] GetEntityKeyValues<TEntity>(Func<TEntity, object>[] keyValueGetter, TEntity entity)
        {
            var result = keyValueGetter.Select(x => x.Invoke(entity)).ToArray();

            return result;
        }



        public static EntityEntry<TEntity> Update<TEntity>(this DbContext dbContext, TEntity entity,
            params Expression<Func<TEntity, object>>[] propertyExpressions) where TEntity : class
        {
            // Without property selectors this falls back to a full update of every column.
            if (propertyExpressions == null || propertyExpressions.Length == 0) return dbContext.Update(entity);

            EntityEntry<TEntity> entityEntry = GetEntityEntry(dbContext, entity, out bool existBefore);

            if (existBefore)
            {
                var propertyNames = propertyExpressions.Select(x => x.GetMemberName()).ToArray();

                foreach (var property in entityEntry.Properties)
                {
                    // Every property not named is cleared, including ones SetValues just marked as
                    // changed.
                    if (!propertyNames.Contains(property.Metadata.Name))
                    {
                        property.IsModified = false;
                    }
                }
            }
            else
            {
                foreach (var expression in propertyExpressions)
                {
                    // For a freshly attached entity only the selected properties are flagged, e.g.
                    // Update(user, u => u.Name) writes just Name.
                    entityEntry.Property(expression).IsModified = true;
                }
            }

            return entityEntry;
        }
    }
}
