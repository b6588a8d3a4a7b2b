/*
 * Stores request logs for users and offers update plus bulk purges by age. Each purge deletes the
 * rows whose Create_At is strictly before a cutoff computed from the local DateTime.Now at call
 * time. It returns the repository's count of changed records.
 */
using AutoMapper;
using Common.EntityFramework;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Account;
using Common.Frame.Entities.Account;
using Common.Service.Pager;
using Common.Service.Pager.Models;
using Common.Service.Service;
using Microsoft.EntityFrameworkCore;

namespace Common.Frame.Services.Account
{
    /// <summary>
    /// 用户日志服务类
    /// </summary>
    public class UserLogService : BaseService<FrameContext, UserLogEntity, UserLogDto>, IUserLogService
    {
        /// <summary>
        /// 初始化一个<see cref="UserLogService"/>类型的新实例
        /// </summary>
        /// <param name="unitOfWork">工作单元</param>
        /// <param name="repository">用户日志仓储</param>
        /// <param name="mapper">对象映射</param>
        public UserLogService(IUnitOfWork<FrameContext> unitOfWork, IRepository<FrameContext, UserLogEntity> repository, IMapper mapper) : base(unitOfWork, repository, mapper)
        {
        }

        #region 基础方法

        /// <inheritdoc />
        public override async Task<int> UpdateAsync(UserLogDto userLogDto)
        {
            // Calls the base overload with the columns that may change. A column not listed here,
            // such as Create_At, is not in the update list.
            int result = await UpdateAsync(userLogDto
                , e => e.UserId
                , e => e.Controller
                , e => e.Action
                , e => e.Watch
                , e => e.RequestUrl
                , e => e.RequestToken
                , e => e.ResponseCode
                , e => e.UserAgent
                , e => e.IpAddress
                , e => e.IsEnable
            );
            return result;
        }

        #endregion 基础方法

        #region 清理方法

        #region public async Task<int> RemoveM3Async() 删除3月前的用户日志

        /// <summary>
        /// 删除3月前的用户日志
        /// </summary>
        /// <returns>发生改变记录数</returns>
        public async Task<int> RemoveM3Async()
        {
            // AddMonths counts calendar months and clamps the day. For example, on 31 May the
            // cutoff is 28 or 29 February at the same time of day. Rows created exactly at the
            // cutoff are kept.
            int result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddMonths(-3));
            return result;
        }

        #endregion

        #region public async Task<int> RemoveM1Async() 删除1月前的用户日志

        /// <summary>
        /// 删除1月前的用户日志
        /// </summary>
        /// <returns>发生改变记录数</returns>
        public async Task<int> RemoveM1Async()
        {
            int result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddMonths(-1));
            return result;
        }

        #endregion

        #region public async Task<int> RemoveW1Async() 删除1周前的用户日志

        /// <summary>
        /// 删除1周前的用户日志
        /// </summary>
        /// <returns>发生改变记录数</returns>
        public async Task<int> RemoveW1Async()
        {
            // One week is a fixed 7 × 24 hours back from now, not a calendar week.
            int result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddDays(-7));
            return result;
        }

        #endregion

        #region public async Task<int> RemoveD1Async() 删除1天前的用户日志

        /// <summary>
        /// 删除1天前的用户日志
        /// </summary>
        /// <returns>发生改变记录数</returns>
        public async Task<int> RemoveD1Async()
        {
            int result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddDays(-1));
            return result;
        }

        #endregion

        #region public async Task<int> RemoveAllAsync() 删除全部的用户日志

        /// <summary>
        /// 删除全部的用户日志
        /// </summary>
        /// <returns>发生改变记录数</returns>
        public async Task<int> RemoveAllAsync()
        {
            // The predicate matches every row, so the whole log is cleared.
            int result = await Repository.RemoveAsync(e => true);
            return result;
        }

        #endregion

        #region public async Task<int> RemoveDayAsync(int day = 90) 删除设置天数前的用户日志

        /// <summary>
        /// 删除设置天数前的用户日志
        /// </summary>
        /// <param name="day">天数(默认为90)</param>
        /// <returns>发生改变记录数</returns>
        public async Task<int> RemoveDayAsync(int day = 90)
        {
            // For example, day 90 removes rows older than 90 days. Day 0 removes everything
            // created before the call. A negative day moves the cutoff into the future and removes
            // even more.
            int result = await Repository.RemoveAsync(e => e.Create_At < DateTime.Now.AddDays(-day));
            return result;
        }
        #endregion

        #endregion
    }
}
