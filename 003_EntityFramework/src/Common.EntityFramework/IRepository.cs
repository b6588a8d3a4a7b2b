using System.Linq.Expressions;

namespace Common.EntityFramework;

/// <summary>
/// 仓储接口
/// </summary>
public interface IRepository<out TDbContext, TEntity> :
    IDisposable
    where TDbContext : Context
    where TEntity : class
{
    /// <summary>
    /// The write members on this interface save straight away in Repository, so each call is its
    /// own SaveChanges and returns the number of state entries written. Because TDbContext is
    /// declared out, a repository over a derived context can be used as IRepository&lt;Context,
    /// TEntity&gt;; that variance is also why this member can only be read and never assigned
    /// through the interface. RepositoryExtensions builds unit-of-work objects, DbSet access and
    /// raw SQL queries from this property, so all of them work on this same context instance. The
    /// interface also extends IDisposable, and Repository disposes this context when disposed,
    /// after which any object sharing the context can no longer use it. The query members take
    /// expression trees rather than delegates so that filters and orderings are translated to SQL.
    /// The property-list update members expect each expression to name a mapped column, as their
    /// summaries state.
    /// </summary>
    TDbContext DbContext { get; }

    #region  添加

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    int Add(TEntity entity);

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task<int> AddAsync(TEntity entity);

    /// <summary>
    /// 批量添加
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    int Add(IEnumerable<TEntity> entities);

    /// <summary>
    /// 批量添加
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    Task<int> AddAsync(IEnumerable<TEntity> entities);

    #endregion  添加

    #region  修改

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    int Update(TEntity entity);

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task<int> UpdateAsync(TEntity entity);

    /// <summary>
    /// 批量修改
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    int Update(IEnumerable<TEntity> entities);

    /// <summary>
    /// 批量修改
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    Task<int> UpdateAsync(IEnumerable<TEntity> entities);

    /// <summary>
    /// 修改属性（属性必须是对应数据表中的字段）
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="propertyExpressions"></param>
    /// <returns></returns>
    int Update(TEntity entity, params Expression<Func<TEntity, object>>[] propertyExpressions);

    /// <summary>
    /// 修改属性（属性必须是对应数据表中的字段）
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="propertyExpression"></param>
    /// <returns></returns>
    Task<int> UpdateAsync(TEntity entity, params Expression<Func<TEntity, object>>[] propertyExpression);

    /// <summary>
    /// 批量修改属性（属性必须是对应数据表中的字段）
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="propertyExpressions"></param>
    /// <returns></returns>
    int Update(IEnumerable<TEntity> entities, params Expression<Func<TEntity, object>>[] propertyExpressions);

    /// <summary>
    /// 批量修改属性（属性必须是对应数据表中的字段）
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="propertyExpressions"></param>
    /// <returns></returns>
    Task<int> UpdateAsync(IEnumerable<TEntity> entities, params Expression<Func<TEntity, object>>[] propertyExpressions);

    /// <summary>
    /// 根据指定条件批量修改单个属性
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="propertyExpression"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    int Update<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>> propertyExpression, object value);

    /// <summary>
    /// 根据指定条件批量修改单个属性
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="propertyExpression"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    Task<int> UpdateAsync<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>> propertyExpression, object value);

    #endregion  修改

    #region  删除

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    int Remove(TEntity entity);

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    Task<int> RemoveAsync(TEntity entity);

    /// <summary>
    /// 批量删除
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    int Remove(IEnumerable<TEntity> entities);

    /// <summary>
    /// 批量删除
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    Task<int> RemoveAsync(IEnumerable<TEntity> entities);

    /// <summary>
    /// 根据指定条件批量删除
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    int Remove(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 根据指定条件批量删除
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    Task<int> RemoveAsync(Expression<Func<TEntity, bool>> whereExpression);

    #endregion  删除

    #region  查询

    /// <summary>
    /// 根据主键查找
    /// </summary>
    /// <param name="keyValues">要查找实体的主键</param>    
    /// <returns></returns>
    TEntity? Find(params object[] keyValues);

    /// <summary>
    /// 根据主键查找
    /// </summary>
    /// <param name="keyValues">要查找实体的主键</param>   
    /// <returns></returns>
    ValueTask<TEntity?> FindAsync(object[] keyValues);

    /// <summary>
    /// 根据条件查找指定的实体
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    bool Any(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 根据条件查找指定的实体
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    Task<bool> AnyAsync(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 查询满足条件的第一条数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    TEntity? FirstOrDefault(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 查询满足条件的第一条数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 查询满足条件的第一条数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="orderByExpression"></param>
    /// <param name="isAsc">是否升序</param>
    /// <returns></returns>
    TEntity? FirstOrDefault<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>>? orderByExpression, bool isAsc = true);

    /// <summary>
    /// 查询满足条件的第一条数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="orderByExpression"></param>
    /// <param name="isAsc">是否升序</param>
    /// <returns></returns>
    Task<TEntity?> FirstOrDefaultAsync<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>>? orderByExpression, bool isAsc = true);

    /// <summary>
    /// 计算满足条件的数量
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    int Count(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 计算满足条件的数量
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    Task<int> CountAsync(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 计算满足条件的数量
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    long LongCount(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 计算满足条件的数量
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    Task<long> LongCountAsync(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 根据筛选条件获取所有数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    List<TEntity> ToList(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 根据筛选条件获取所有数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <returns></returns>
    Task<List<TEntity>> ToListAsync(Expression<Func<TEntity, bool>> whereExpression);

    /// <summary>
    /// 按指定条件进行倒叙或顺序排列获取数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="orderByExpression"></param>
    /// <param name="isAsc">是否升序</param>
    /// <returns></returns>
    List<TEntity> ToList<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>>? orderByExpression, bool isAsc = true);

    /// <summary>
    /// 按指定条件进行倒叙或顺序排列获取数据
    /// </summary>
    /// <param name="whereExpression"></param>
    /// <param name="orderByExpression"></param>
    /// <param name="isAsc">是否升序</param>
    /// <returns></returns>
    Task<List<TEntity>> ToListAsync<TProperty>(Expression<Func<TEntity, bool>> whereExpression, Expression<Func<TEntity, TProperty>>? orderByExpression, bool isAsc = true);

    #endregion  查询
}
