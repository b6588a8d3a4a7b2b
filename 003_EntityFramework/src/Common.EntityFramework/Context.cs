/*
 * Adds a global query filter so queries on every entity type implementing ISoftDelete return only
 * rows whose soft-delete flag is false. When the model is created, it reads the flag's property
 * name by reflection and builds a filter lambda for each matching entity type.
 */
using Common.EntityFramework.SoftDelete;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Common.EntityFramework
{
    public class Context : DbContext
    {
        private Type _softDelete = typeof(ISoftDelete);
        /// <summary>
        /// Uses whichever property reflection reports first on ISoftDelete, so each filtered entity
        /// type must expose a bool property of that name or Expression.Property throws.
        /// </summary>
        private string _softDeleteName = typeof(ISoftDelete).GetProperties().First().Name;

        protected Context()
        {
        }

        protected Context(DbContextOptions dbContextOptions) : base(dbContextOptions)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Global filter for soft delete
            foreach (var entity in modelBuilder.Model.GetEntityTypes())
            {
                if (_softDelete.IsAssignableFrom(entity.ClrType))
                {
                    var parameter = Expression.Parameter(entity.ClrType);
                    var isDeleteProperty = Expression.Property(parameter, _softDeleteName);
                    var falseConstant = Expression.Constant(false, typeof(bool));
                    var softDeleteCheckExpression = Expression.Equal(isDeleteProperty, falseConstant);

                    var lambda = Expression.Lambda(softDeleteCheckExpression, parameter);

                    modelBuilder.Entity(entity.ClrType).HasQueryFilter(lambda);
                }
            }
        }
    }
}
