/*
 * Wraps one EF Core context for a single entity type and turns each call into a direct operation
 * on that type's set. Writes mark entities in the change tracker and then call SaveChanges or
 * SaveChangesAsync at once, returning the number of entries EF wrote. Reads apply the caller's
 * predicate, optionally order the results, and run the query against the database. The context
 * comes from the constructor and may be shared, so a save also writes any other changes pending on
 * it, and disposing the repository disposes the context. Every member is virtual, so a subclass
 * can replace a single operation.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Common.Utility.Extension;
using Microsoft.EntityFrameworkCore;

namespace Common.EntityFramework;

/// <summary>
/// https://learn.microsoft.com/zh-cn/aspnet/mvc/overview/older-versions/getting-started-with-ef-5-using-mvc-4/implementing-the-repository-and-unit-of-work-patterns-in-an-asp-net-mvc-application
/// </summary>   
public class Repository<TDbContext, TEntity> :
    IRepository<TDbContext, TEntity>
    where TDbContext : Context
    where TEntity : class
{
    /// <summary>
    /// The context is stored as given, with no null check. Every operation below goes through it,
    /// and it may be the same instance that a unit of work or other repositories use.
    /// </summary>
    public Repository(TDbContext dbContext)
    {
        DbContext = dbContext;
    }

    /// <summary>
    /// Exposed so that the extension methods can reach the underlying context for sets, raw SQL and
    /// the connection.
    /// </summary>
    public TDbContext DbContext { get; }

    public virtual void Dispose()
    {
        // This ends the shared context, so no unit of work or repository built on the same
        // instance can be used afterwards. The null-conditional call does nothing if the
        // constructor was given null.
        DbContext?.Dispose();
    }

    #region  添加

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public virtual int Add(TEntity entity)
    {
        // Add only marks the entity, and any new entities reachable through its navigations, as
        // Added. Nothing reaches the database until SaveChanges, which also writes any other
        // changes pending on this context. For example, adding one new parent with two new
        // children attached returns 3.
        DbContext.Set<TEntity>().Add(entity);
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public virtual async Task<int> AddAsync(TEntity entity)
    {
        // DbSet.AddAsync differs from Add only when a key value generator needs the database, such
        // as a hi-lo sequence. The entity is tracked before SaveChangesAsync runs.
        await DbContext.Set<TEntity>().AddAsync(entity);
        return await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// 批量添加
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    public virtual int Add(IEnumerable<TEntity> entities)
    {
        // AddRange enumerates the sequence once and tracks each item as Added. An empty sequence
        // adds nothing, and SaveChanges then returns 0 unless other changes are pending.
        DbContext.Set<TEntity>().AddRange(entities);
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 批量添加
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    public virtual async Task<int> AddAsync(IEnumerable<TEntity> entities)
    {
        await DbContext.Set<TEntity>().AddRangeAsync(entities);
        return await DbContext.SaveChangesAsync();
    }

    #endregion  添加

    #region  修改

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public virtual int Update(TEntity entity)
    {
        // Update attaches the entity and marks every property Modified, so the statement writes
        // all columns. An entity whose store-generated key is still unset is marked Added instead
        // and is inserted.
        DbContext.Set<TEntity>().Update(entity);
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public virtual async Task<int> UpdateAsync(TEntity entity)
    {
        // Only the save is awaited; Update has no async form because it only changes tracking
        // state.
        DbContext.Set<TEntity>().Update(entity);
        return await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// 批量修改
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    public virtual int Update(IEnumerable<TEntity> entities)
    {
        // UpdateRange applies the same rule to each item, so a mix of existing entities and new
        // ones with unset generated keys produces both updates and inserts in one save. For three
        // existing entities the result is 3.
        DbContext.Set<TEntity>().UpdateRange(entities);
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 批量修改
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    public virtual async Task<int> UpdateAsync(IEnumerable<TEntity> entities)
    {
        DbContext.Set<TEntity>().UpdateRange(entities);
        return await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// 修改属性（属性必须是对应数据表中的字段）
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="propertyExpressions"></param>
    /// <returns></returns>
    public virtual int Update(TEntity entity, params Expression<Func<TEntity, object>>[] propertyExpressions)
    {
        // This selector overload of Update is called on the context rather than on the set.
        // SaveChanges then writes whatever tracking state that call leaves on the entity.
        DbContext.Update(entity, propertyExpressions);
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 修改属性（属性必须是对应数据表中的字段）
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="propertyExpression"></param>
    /// <returns></returns>
    public virtual async Task<int> UpdateAsync(TEntity entity, params Expression<Func<TEntity, object>>[] propertyExpression)
    {
        DbContext.Update(entity, propertyExpression);
        return await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// 批量修改属性（属性必须是对应数据表中的字段）
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="propertyExpressions"></param>
    /// <returns></returns>
    public virtual int Update(IEnumerable<TEntity> entities, params Expression<Func<TEntity, object>>[] propertyExpressions)
    {
        // Each entity goes through the same per-entity call with the same selectors. One
        // SaveChanges at the end writes them all, so the return value covers the whole batch.
        foreach (var entity in entities)
        {
            DbContext.Update(entity, propertyExpressions);
        }
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 批量修改属性（属性必须是对应数据表中的字段）
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="propertyExpressions"></param>
    /// <returns></returns>
    public virtual async Task<int> UpdateAsync(IEnumerable<TEntity> entities, params Expression<Func<TEntity, object>>[] propertyExpressions)
    {
        foreach (var entity in entities)
        {
            DbContext.Update(entity, propertyExpressions);
        }
        return await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// 根据指定条件批量修改单个属性
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="propertyExpression"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public virtual int Update<TProperty>(Expression<Func<TEntity, bool>> whereExpression,
                                 Expression<Func<TEntity, TProperty>> propertyExpression,
                                 object value)
    {
        // Enumerating the filtered query loads and tracks every matching row; the predicate is
        // translated to SQL. Each row is then changed in memory and saved as its own update by
        // key, so a predicate that matches 500 rows loads 500 entities.
        foreach (var entity in DbContext.Set<TEntity>().Where(whereExpression))
        {
            // The member name is read from the selector, and the value is passed as object, so the
            // compiler does not check it against TProperty. If no rows match, nothing changes and
            // the save returns 0.
            entity.SetPropertyValue(propertyExpression.GetMemberName(), value);
        }
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 根据指定条件批量修改单个属性
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="propertyExpression"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public virtual async Task<int> UpdateAsync<TProperty>(Expression<Func<TEntity, bool>> whereExpression,
                                          Expression<Func<TEntity, TProperty>> propertyExpression,
                                          object value)
    {
        // Only the save is awaited here; the matching rows are read by the same plain enumeration
        // as in the non-async overload.
        foreach (var entity in DbContext.Set<TEntity>().Where(whereExpression))
        {
            entity.SetPropertyValue(propertyExpression.GetMemberName(), value);
        }
        return await DbContext.SaveChangesAsync();
    }

    #endregion  修改

    #region  删除

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public virtual int Remove(TEntity entity)
    {
        // Remove on an untracked entity attaches it and marks it Deleted, so only its key has to
        // be set. The delete matches the row by that key.
        DbContext.Set<TEntity>().Remove(entity);
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public virtual async Task<int> RemoveAsync(TEntity entity)
    {
        DbContext.Set<TEntity>().Remove(entity);
        return await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// 批量删除
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    public virtual int Remove(IEnumerable<TEntity> entities)
    {
        // RemoveRange marks each item Deleted, and one SaveChanges deletes them together, so
        // removing 4 entities returns 4.
        DbContext.Set<TEntity>().RemoveRange(entities);
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 批量删除
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    public virtual async Task<int> RemoveAsync(IEnumerable<TEntity> entities)
    {
        DbContext.Set<TEntity>().RemoveRange(entities);
        return await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// 根据指定条件删除
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual int Remove(Expression<Func<TEntity, bool>> whereExpression)
    {
        // RemoveRange enumerates the inner query, which loads every matching row into the tracker
        // before each one is marked Deleted. The deletes are then issued by key at SaveChanges. A
        // predicate that matches nothing returns 0.
        DbContext.Set<TEntity>().RemoveRange(DbContext.Set<TEntity>().Where(whereExpression));
        return DbContext.SaveChanges();
    }

    /// <summary>
    /// 根据指定条件删除
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual async Task<int> RemoveAsync(Expression<Func<TEntity, bool>> whereExpression)
    {
        // As in the synchronous form, the matching rows are read by plain enumeration; only the
        // save is awaited.
        DbContext.Set<TEntity>().RemoveRange(DbContext.Set<TEntity>().Where(whereExpression));
        return await DbContext.SaveChangesAsync();
    }

    #endregion  删除

    #region  查询

    /// <summary>
    /// 根据主键查找
    /// </summary>
    /// <param name="keyValues">要查找实体的主键</param>    
    /// <returns></returns>
    public virtual TEntity? Find(params object[] keyValues)
    {
        // Find checks the change tracker first and queries the database only if the entity is not
        // already tracked. It returns null when no row has that key. Key values go in the order of
        // the model's key properties, one for each part of a composite key.
        return DbContext.Find<TEntity>(keyValues);
    }

    /// <summary>
    /// 根据主键查找
    /// </summary>
    /// <param name="keyValues">要查找实体的主键</param>   
    /// <returns></returns>
    public virtual ValueTask<TEntity?> FindAsync(object[] keyValues)
    {
        // Unlike Find, this takes a plain array rather than params, so the caller builds it, for
        // example new object[] { 5 } for a single key of 5.
        return DbContext.FindAsync<TEntity>(keyValues);
    }

    /// <summary>
    /// 根据条件查找指定的实体
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual bool Any(Expression<Func<TEntity, bool>> whereExpression)
    {
        // The predicate and Any become one query that returns only a yes or no, so no entities are
        // loaded or tracked.
        return DbContext.Set<TEntity>().Where(whereExpression).Any();
    }

    /// <summary>
    /// 根据条件查找指定的实体
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual async Task<bool> AnyAsync(Expression<Func<TEntity, bool>> whereExpression)
    {
        return await DbContext.Set<TEntity>().Where(whereExpression).AnyAsync();
    }

    /// <summary>
    /// 查询满足条件的第一条数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual TEntity? FirstOrDefault(Expression<Func<TEntity, bool>> whereExpression)
    {
        // Without ordering, the database decides which matching row comes first, so repeated calls
        // may return different rows when several match. Null means that no row matched.
        return DbContext.Set<TEntity>().Where(whereExpression).FirstOrDefault();
    }

    /// <summary>
    /// 查询满足条件的第一条数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual async Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> whereExpression)
    {
        return await DbContext.Set<TEntity>().Where(whereExpression).FirstOrDefaultAsync();
    }

    /// <summary>
    /// 查询满足条件的第一条数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="orderByExpression"></param>
    /// <param name="isAsc">是否升序</param>
    /// <returns></returns>
    public virtual TEntity? FirstOrDefault<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>>? orderByExpression, bool isAsc = true)
    {
        // Where is applied before any ordering. When orderByExpression is null, the ordering step
        // is skipped and isAsc has no effect, so the result matches the unordered overload.
        var query = DbContext.Set<TEntity>()
            .Where(whereExpression);
        if (orderByExpression is not null)
        {
            if (isAsc)
            {
                query = query.OrderBy(orderByExpression);
            }
            else
            {
                query = query.OrderByDescending(orderByExpression);
            }
        }
        // FirstOrDefault runs after ordering, so with isAsc false and a date selector this returns
        // the matching row with the latest date.
        return query.FirstOrDefault();
    }

    /// <summary>
    /// 查询满足条件的第一条数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="orderByExpression"></param>
    /// <param name="isAsc">是否升序</param>
    /// <returns></returns>
    public virtual Task<TEntity?> FirstOrDefaultAsync<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>>? orderByExpression, bool isAsc = true)
    {
        // This overload is not async, so an exception raised while building the query is thrown at
        // the call itself rather than stored in the returned task. The database read runs inside
        // that task.
        var query = DbContext.Set<TEntity>()
             .Where(whereExpression);
        if (orderByExpression is not null)
        {
            if (isAsc)
            {
                query = query.OrderBy(orderByExpression);
            }
            else
            {
                query = query.OrderByDescending(orderByExpression);
            }
        }
        return query.FirstOrDefaultAsync();
    }

    /// <summary>
    /// 计算满足条件的数量
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual int Count(Expression<Func<TEntity, bool>> whereExpression)
    {
        // Count returns int. LongCount below returns a long for matching counts that may exceed
        // int.MaxValue (2,147,483,647).
        return DbContext.Set<TEntity>().Where(whereExpression).Count();
    }

    /// <summary>
    /// 计算满足条件的数量
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual async Task<int> CountAsync(Expression<Func<TEntity, bool>> whereExpression)
    {
        return await DbContext.Set<TEntity>().Where(whereExpression).CountAsync();
    }

    /// <summary>
    /// 计算满足条件的数量
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual long LongCount(Expression<Func<TEntity, bool>> whereExpression)
    {
        return DbContext.Set<TEntity>().Where(whereExpression).LongCount();
    }

    /// <summary>
    /// 计算满足条件的数量
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual async Task<long> LongCountAsync(Expression<Func<TEntity, bool>> whereExpression)
    {
        return await DbContext.Set<TEntity>().Where(whereExpression).LongCountAsync();
    }

    /// <summary>
    /// 根据筛选条件获取所有数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual List<TEntity> ToList(Expression<Func<TEntity, bool>> whereExpression)
    {
        // Every matching row is loaded and tracked. When nothing matches, the result is an empty
        // list, not null.
        return DbContext.Set<TEntity>()
             .Where(whereExpression)
             .ToList();
    }

    /// <summary>
    /// 根据筛选条件获取所有数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    public virtual async Task<List<TEntity>> ToListAsync(Expression<Func<TEntity, bool>> whereExpression)
    {
        return await DbContext.Set<TEntity>()
             .Where(whereExpression)
             .ToListAsync();
    }

    /// <summary>
    /// 按指定条件进行倒叙或顺序排列获取数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="orderByExpression"></param>
    /// <param name="isAsc">是否升序</param>
    /// <returns></returns>
    public virtual List<TEntity> ToList<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>>? orderByExpression, bool isAsc = true)
    {
        // Ordering works as in FirstOrDefault: a null selector returns rows in database order and
        // ignores isAsc.
        var query = DbContext.Set<TEntity>()
             .Where(whereExpression);
        if (orderByExpression is not null)
        {
            if (isAsc)
            {
                query = query.OrderBy(orderByExpression);
            }
            else
            {
                query = query.OrderByDescending(orderByExpression);
            }
        }
        return query.ToList();
    }

    /// <summary>
    /// 按指定条件进行倒叙或顺序排列获取数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="orderByExpression"></param>
    /// <param name="isAsc">是否升序</param>
    /// <returns></returns>
    public virtual Task<List<TEntity>> ToListAsync<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>>? orderByExpression, bool isAsc = true)
    {
        // The query is built synchronously and the task from ToListAsync is returned directly, so
        // the caller's await covers the database read.
        var query = DbContext.Set<TEntity>()
              .Where(whereExpression);
        if (orderByExpression is not null)
        {
            if (isAsc)
            {
                query = query.OrderBy(orderByExpression);
            }
            else
            {
                query = query.OrderByDescending(orderByExpression);
            }
        }
        return query.ToListAsync();
    }

    #endregion  查询
}
