using Microsoft.EntityFrameworkCore;
using System.Data.Common;

namespace Common.EntityFramework;

public static class RepositoryExtensions
{
    /// <summary>
    /// IRepository 转换为 DbConnection
    /// </summary>
    /// <typeparam name="TDbContext"></typeparam>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="repository"></param>
    /// <returns></returns>
    public static DbConnection GetDbConnection<TDbContext, TEntity>(this IRepository<TDbContext, TEntity> repository)
         where TDbContext : Context
       where TEntity : class
    {
        // The connection belongs to the repository's context and is not opened here.
        return repository.DbContext.GetDbConnection();
    }

    /// <summary>
    /// IRepository 转换为 IUnitOfWork
    /// </summary>
    /// <typeparam name="TDbContext"></typeparam>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="repository"></param>
    /// <returns></returns>
    public static IUnitOfWork<TDbContext> GetUnitOfWork<TDbContext, TEntity>(this IRepository<TDbContext, TEntity> repository)
         where TDbContext : Context
       where TEntity : class
    {
        // Each call creates a new unit of work over the same context instance as the repository,
        // so they see each other's tracked changes.
        return new UnitOfWork<TDbContext>(repository.DbContext);
    }

    /// <summary>
    /// IRepository 转换为 DbSet
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="repository"></param>
    /// <returns></returns>
    public static DbSet<TEntity> Set<TDbContext, TEntity>(this IRepository<TDbContext, TEntity> repository)
         where TDbContext : Context
       where TEntity : class
    {
        return repository.DbContext.Set<TEntity>();
    }

    /// <summary>
    /// 使用数据库原生函数进行查询并转换IRepository
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="repository"></param>
    /// <param name="sql"></param>
    /// <returns></returns>
    public static IQueryable<TEntity> FromSqlInterpolated<TDbContext, TEntity>(this IRepository<TDbContext, TEntity> repository, FormattableString sql)
         where TDbContext : Context
       where TEntity : class
    {
        // Holes in the interpolated string become database parameters rather than text in the SQL.
        return repository.Set().FromSqlInterpolated(sql);
    }

    /// <summary>
    /// 使用数据库原生函数进行查询并转换IRepository
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="repository"></param>
    /// <param name="sql"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static IQueryable<TEntity> FromSqlRaw<TDbContext, TEntity>(this IRepository<TDbContext, TEntity> repository, string sql, params object[] parameters)
         where TDbContext : Context
       where TEntity : class
    {
        // Only values passed in parameters are parameterised; anything concatenated into sql is
        // sent as SQL text.
        return repository.Set().FromSqlRaw(sql, parameters);
    }
}
