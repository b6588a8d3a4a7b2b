/*
 * Wraps one injected EF Core context and keeps the transaction most recently started on it. A
 * Begin overload stores the new transaction, and Commit saves pending changes and then commits
 * that transaction if one exists. Rollback undoes it. Without a prior Begin, committing only saves
 * changes. Dispose releases both the transaction and the context.
 */
using System.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Common.EntityFramework;

/// <summary>
/// https://learn.microsoft.com/zh-cn/aspnet/mvc/overview/older-versions/getting-started-with-ef-5-using-mvc-4/implementing-the-repository-and-unit-of-work-patterns-in-an-asp-net-mvc-application
/// </summary>
public class UnitOfWork<TDbContext> :
    IUnitOfWork<TDbContext>
    where TDbContext : Context
{
    public UnitOfWork(TDbContext dbContext)
    {
        DbContext = dbContext;
    }

    public TDbContext DbContext { get; }

    /// <summary>
    /// Stays null until a Begin overload runs, and each later Begin replaces it, so commit and
    /// rollback act only on the most recent transaction.
    /// </summary>
    public IDbContextTransaction DbContextTransaction { get; private set; }

    /// <summary>
    /// The transaction is disposed before the context it was opened on. The context is disposed
    /// here even though it was passed in, so this object owns it.
    /// </summary>
    public virtual void Dispose()
    {
        DbContextTransaction?.Dispose();
        DbContext?.Dispose();
    }

    /// <summary>
    /// 开始事务
    /// </summary>
    /// <returns></returns>
    public virtual IDbContextTransaction Begin()
    {
        DbContextTransaction = DbContext.Database.BeginTransaction();
        return DbContextTransaction;
    }

    /// <summary>
    /// 开始事务
    /// </summary>
    /// <returns></returns>
    public virtual IDbContextTransaction Begin(IsolationLevel isolationLevel)
    {
        DbContextTransaction = DbContext.Database.BeginTransaction(isolationLevel);
        return DbContextTransaction;
    }

    /// <summary>
    /// 开始事务
    /// </summary>
    /// <returns></returns>
    public virtual async Task<IDbContextTransaction> BeginAsync(CancellationToken cancellationToken = default)
    {
        DbContextTransaction = await DbContext.Database.BeginTransactionAsync(cancellationToken);
        return DbContextTransaction;
    }

    /// <summary>
    /// 开始事务
    /// </summary>
    /// <param name="isolationLevel"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public virtual async Task<IDbContextTransaction> BeginAsync(IsolationLevel isolationLevel, CancellationToken cancellationToken = default)
    {
        DbContextTransaction = await DbContext.Database.BeginTransactionAsync(isolationLevel, cancellationToken);
        return DbContextTransaction;
    }

    /// <summary>
    /// 提交事务
    /// </summary>
    /// <returns></returns>
    public virtual int Commit()
    {
        // Saving before the commit writes the changes inside the open transaction. The result is
        // the SaveChanges count, so for example two inserts and one update return 3.
        var changesCount = DbContext.SaveChanges();
        DbContextTransaction?.Commit();
        return changesCount;
    }

    /// <summary>
    /// 提交事务
    /// </summary>
    /// <returns></returns>
    public virtual async Task<int> CommitAsync(CancellationToken cancellationToken = default)
    {
        var result = await DbContext.SaveChangesAsync(cancellationToken);
        if (DbContextTransaction is not null)
        {
            await DbContextTransaction.CommitAsync(cancellationToken);
        }
        return result;
    }

    /// <summary>
    /// 撤销事务
    /// </summary>
    public virtual void Rollback()
    {
        // This does nothing when no transaction was begun, and the field still holds the
        // rolled-back transaction afterwards.
        DbContextTransaction?.Rollback();
    }

    /// <summary>
    /// 撤销事务
    /// </summary>
    public virtual async Task RollbackAsync(CancellationToken cancellationToken = default)
    {
        if (DbContextTransaction is not null)
        {
            await DbContextTransaction.RollbackAsync(cancellationToken);
        }
    }
}
