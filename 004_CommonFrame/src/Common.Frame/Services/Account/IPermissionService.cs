using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Account;
using Common.Frame.Entities.Account;
using Common.Frame.Models.Account;
using Common.Service.Service;

namespace Common.Frame.Services.Account
{
    /// <summary>
    /// 权限表业务接口
    /// </summary>
    public interface IPermissionService : IBaseService<FrameContext, PermissionEntity, PermissionDto>
    {
        /// <summary>
        /// 根据用户Id获取权限的Dto集合
        /// </summary>
        IEnumerable<PermissionDto> GetPermissionDtos(string userId);

        /// <summary>
        /// 根据用户Id异步获取权限的Dto集合
        /// </summary>
        Task<IEnumerable<PermissionDto>> GetPermissionDtosAsync(string userId);

        /// <summary>
        /// 根据用户Id获取权限的Model对象
        /// </summary>
        IEnumerable<PermissionModel> GetPermissionModels(string userId);

        /// <summary>
        /// 根据用户Id异步获取权限的Model对象
        /// </summary>
        Task<IEnumerable<PermissionModel>> GetPermissionModelsAsync(string userId);

        /// <summary>
        /// 根据用户id与路由目标获取
        /// </summary>
        Task<IEnumerable<PermissionDto>> GetTargetAsync(string userId, string target);

        /// <summary>
        /// 根据用户id和路由目标检查是否拥有路由权限
        /// </summary>
        Task<bool> CheckTargetAsync(string userId, string target);
    }
}
