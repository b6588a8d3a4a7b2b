using Microsoft.EntityFrameworkCore;
using System.Data.Common;

namespace Common.EntityFramework;

public static class UnitOfWorkExtensions
{
    /// <summary>
    /// IUnitOfWork 转换为 DbConnection
    /// </summary>
    /// <param name="unitOfWork"></param>
    /// <returns></returns>
    public static DbConnection GetDbConnection(this IUnitOfWork<Context> unitOfWork)
    {
        // These members extend IUnitOfWork<Context>, so they work against the base Context type.
        return unitOfWork.DbContext.GetDbConnection();
    }

    /// <summary>
    /// IUnitOfWork 转换为 Repository
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="unitOfWork"></param>
    /// <returns></returns>
    public static IRepository<Context, TEntity> GetRepository<TEntity>(this IUnitOfWork<Context> unitOfWork)
        where TEntity : class
    {
        // The repository shares the unit of work's context instance, and disposing it disposes
        // that context.
        return new Repository<Context, TEntity>(unitOfWork.DbContext);
    }

    /// <summary>
    /// IUnitOfWork 转换为 DbSet
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="unitOfWork"></param>
    /// <returns></returns>
    public static DbSet<TEntity> Set<TEntity>(this IUnitOfWork<Context> unitOfWork)
        where TEntity : class
    {
        return unitOfWork.DbContext.Set<TEntity>();
    }

    /// <summary>
    /// 使用数据库原生函数进行查询并转换IUnitOfWork
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="unitOfWork"></param>
    /// <param name="sql"></param>
    /// <returns></returns>
    public static IQueryable<TEntity> FromSqlInterpolated<TEntity>(this IUnitOfWork<Context> unitOfWork, FormattableString sql)
        where TEntity : class
    {
        // Interpolated values are sent as parameters; FromSqlRaw below parameterises only its
        // parameters array.
        return unitOfWork.Set<TEntity>().FromSqlInterpolated(sql);
    }

    /// <summary>
    /// 使用数据库原生函数进行查询并转换IUnitOfWork
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="unitOfWork"></param>
    /// <param name="sql"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static IQueryable<TEntity> FromSqlRaw<TEntity>(this IUnitOfWork<Context> unitOfWork, string sql, params object[] parameters)
        where TEntity : class
    {
        return unitOfWork.Set<TEntity>().FromSqlRaw(sql, parameters);
    }
}
