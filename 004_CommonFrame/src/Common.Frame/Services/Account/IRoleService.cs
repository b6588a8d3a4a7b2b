using Common.Frame.Contexts;
using Common.Frame.Dtos.Account;
using Common.Frame.Entities.Account;
using Common.Frame.Models.Account;
using Common.Service.Pager;
using Common.Service.Pager.Models;
using Common.Service.Service;

namespace Common.Frame.Services.Account
{
    /// <summary>
    /// 角色服务接口
    /// </summary>
    public interface IRoleService : IBaseService<FrameContext, RoleEntity, RoleDto>
    {
        /// <summary>
        /// 角色用户列表
        /// </summary>
        Task<IPage<UserDto>> UserToPageAsync(string keyValue, Page page);

        /// <summary>
        /// 添加角色用户
        /// </summary>
        Task<int> UserAddAsync(string keyValue, List<UserDto> userDtos);

        /// <summary>
        /// 删除角色用户
        /// </summary>
        Task<int> UserRemoveAsync(string keyValue, List<UserDto> userDtos);

        /// <summary>
        /// 角色权限菜单树
        /// </summary>
        IEnumerable<PermissionModel> PermissionGetTree(string keyValue);

        /// <summary>
        /// 角色权限菜单树
        /// </summary>
        Task<IEnumerable<PermissionModel>> PermissionGetTreeAsync(string keyValue);

        /// <summary>
        /// 角色功能按钮列表提交
        /// </summary>
        int PermissionSubmit(string keyValue, List<PermissionDto> permissionDtos);

        /// <summary>
        /// 角色功能按钮列表提交
        /// </summary>
        Task<int> PermissionSubmitAsync(string keyValue, List<PermissionDto> permissionDtos);
    }
}
