using Common.Frame.Contexts;
using Common.Frame.Dtos.Frame;
using Common.Frame.Entities.Frame;
using Common.Service.Service;

namespace Common.Frame.Services.Frame;

/// <summary>
/// Removes audit logs by age. RemoveDayAsync uses 90 days when no argument is given. Each method
/// returns an int count.
/// </summary>
public interface IAuditLogService : IBaseService<FrameContext, AuditLogEntity, AuditLogDto>
{
    /// <summary> 删除3月前的日志 </summary>
    Task<int> RemoveM3Async();

    /// <summary> 删除1月前的日志 </summary>
    Task<int> RemoveM1Async();

    /// <summary> 删除1周前的日志 </summary>
    Task<int> RemoveW1Async();

    /// <summary> 删除1天前的日志 </summary>
    Task<int> RemoveD1Async();

    /// <summary> 清空日志 </summary>
    Task<int> RemoveAllAsync();

    /// <summary> 删除设置天数前的日志 </summary>
    Task<int> RemoveDayAsync(int day = 90);
}
