/*
 * Declares a unit of work over one Context. Callers begin a transaction, optionally with an
 * isolation level, then commit or roll back, either synchronously or asynchronously, and dispose
 * it when done.
 */
using System.Data;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage;

namespace Common.EntityFramework;

/// <summary>
/// Because the type parameter is covariant, this can be assigned to a unit of work typed with a
/// base context.
/// </summary>
public interface IUnitOfWork<out TDbContext> : IDisposable where TDbContext : Context
{
    TDbContext DbContext { get; }
    IDbContextTransaction? DbContextTransaction { get; }
    IDbContextTransaction Begin();
    IDbContextTransaction Begin(IsolationLevel isolationLevel);
    Task<IDbContextTransaction> BeginAsync(CancellationToken cancellationToken = default);
    Task<IDbContextTransaction> BeginAsync(IsolationLevel isolationLevel, CancellationToken cancellationToken = default);
    int Commit();
    Task<int> CommitAsync(CancellationToken cancellationToken = default);
    void Rollback();
    Task RollbackAsync(CancellationToken cancellationToken = default);
}
