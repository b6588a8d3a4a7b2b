using Common.Frame.Contexts;
using Common.Frame.Dtos.Account;
using Common.Frame.Entities.Account;
using Common.Service.Service;

namespace Common.Frame.Services.Account
{
    /// <summary>
    /// 用户日志服务接口
    /// </summary>
    public interface IUserLogService : IBaseService<FrameContext, UserLogEntity, UserLogDto>
    {
        /// <summary>
        /// 删除3月前的用户日志
        /// </summary>
        Task<int> RemoveM3Async();

        /// <summary>
        /// 删除1月前的用户日志
        /// </summary>
        Task<int> RemoveM1Async();

        /// <summary>
        /// 删除1周前的用户日志
        /// </summary>
        Task<int> RemoveW1Async();

        /// <summary>
        /// 删除1天前的用户日志
        /// </summary>
        Task<int> RemoveD1Async();

        /// <summary>
        /// 删除全部的用户日志
        /// </summary>
        Task<int> RemoveAllAsync();

        /// <summary>
        /// 删除设置天数前的用户日志
        /// </summary>
        Task<int> RemoveDayAsync(int day = 90);
    }
}
