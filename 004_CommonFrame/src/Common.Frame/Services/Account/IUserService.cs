using Common.Frame.Contexts;
using Common.Frame.Dtos.Account;
using Common.Frame.Entities.Account;
using Common.Service.Pager;
using Common.Service.Pager.Models;
using Common.Service.Service;

namespace Common.Frame.Services.Account
{
    /// <summary>
    /// 用户服务接口
    /// </summary>
    public interface IUserService : IBaseService<FrameContext, UserEntity, UserDto>
    {
        /// <summary>
        /// 根据用户名查询实体
        /// </summary>
        Task<UserDto> GetEntityByUsernameAsync(string username);

        /// <summary>
        /// 查询用户名是否存在
        /// </summary>
        bool ExistUsername(string username);

        /// <summary>
        /// 查询用户名是否存在
        /// </summary>
        Task<bool> ExistUsernameAsync(string username);

        /// <summary>
        /// 修改密码
        /// </summary>
        Task<int> PasswordAsync(string keyValue, string password);

        /// <summary>
        /// 查询给后选列表
        /// </summary>
        Task<IPage<UserDto>> SelectGetPageAsync(Page page);
    }
}
