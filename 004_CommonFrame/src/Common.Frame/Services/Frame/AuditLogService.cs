/*
 * Audit log service over FrameContext. It inherits generic CRUD from BaseService, narrows updates
 * to a fixed set of columns and deletes log rows by age through the repository.
 */
using AutoMapper;
using Common.EntityFramework;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Frame;
using Common.Frame.Entities.Frame;
using Common.Service.Service;

namespace Common.Frame.Services.Frame;

public class AuditLogService : BaseService<FrameContext, AuditLogEntity, AuditLogDto>, IAuditLogService
{
    public AuditLogService(IUnitOfWork<FrameContext> unitOfWork, IRepository<FrameContext, AuditLogEntity> repository, IMapper mapper) : base(unitOfWork, repository, mapper)
    {
    }

    /// <summary> 更新数据 </summary>
    public override async Task<int> UpdateAsync(AuditLogDto auditLogDto)
    {
        // Only TableName, EntityState, OriginalValue, CurrentValue and IsEnable are passed as the
        // properties for the base update.
        var result = await UpdateAsync(auditLogDto, e => e.TableName, e => e.EntityState, e => e.OriginalValue, e => e.CurrentValue, e => e.IsEnable);
        return result;
    }

    /// <summary> 删除过期的日志 </summary>
    public async Task<int> RemoveM3Async()
    {
        // The cutoff comes from the local clock. A row is removed only if Create_At is strictly
        // earlier than now minus three months.
        var result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddMonths(-3));
        return result;
    }

    /// <summary> 删除过期的日志 </summary>
    public async Task<int> RemoveM1Async()
    {
        var result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddMonths(-1));
        return result;
    }

    /// <summary> 删除过期的日志 </summary>
    public async Task<int> RemoveW1Async()
    {
        var result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddDays(-7));
        return result;
    }

    /// <summary> 删除过期的日志 </summary>
    public async Task<int> RemoveD1Async()
    {
        var result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddDays(-1));
        return result;
    }

    /// <summary> 清空日志 </summary>
    public async Task<int> RemoveAllAsync()
    {
        // The predicate matches every row, so the whole audit table is emptied.
        var result = await Repository.RemoveAsync(e => true);
        return result;
    }

    /// <summary> 删除过期的日志 </summary>
    public async Task<int> RemoveDayAsync(int day = 90)
    {
        // With the default day of 90, the cutoff is now minus 90 days. A negative day moves the
        // cutoff into the future and removes more rows.
        var result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddDays(-day));
        return result;
    }
}
