/*
 * Handles user accounts: field updates, username lookups and existence checks, password writes,
 * and a paged list of selectable users. Reads query the repository's user set directly, either
 * loading an entity and mapping it or projecting to UserDto in the query. Username and password
 * are kept out of the general update; the password has its own method.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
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
    /// 用户服务类
    /// </summary>
    public class UserService : BaseService<FrameContext, UserEntity, UserDto>, IUserService
    {
        #region 构造函数

        /// <summary>
        /// 初始化一个<see cref="UserService"/>类型的新实例
        /// </summary>
        /// <param name="unitOfWork">工作单元</param>
        /// <param name="repository">用户仓储</param>
        /// <param name="mapper">对象映射</param>
        public UserService(IUnitOfWork<FrameContext> unitOfWork, IRepository<FrameContext, UserEntity> repository, IMapper mapper) : base(unitOfWork, repository, mapper)
        {
        }

        #endregion 构造函数

        #region 基础方法

        /// <inheritdoc />
        public override async Task<int> UpdateAsync(UserDto userDto)
        {
            // Username and Password are not in this list, so this update does not write them.
            // PasswordAsync writes the password.
            int result = await UpdateAsync(userDto
                , e => e.Name
                , e => e.Nick
                , e => e.Gender
                , e => e.Birthday
                , e => e.Phone
                , e => e.Mail
                , e => e.QQ
                , e => e.Weixin
                , e => e.Avatar
                , e => e.IsOnline
                , e => e.IsSystem
                , e => e.IsEnable
            );
            return result;
        }

        #endregion 基础方法

        #region 其他方法

        #region public async Task<UserDto> GetEntityByUsernameAsync(string username) 根据用户名查询实体

        /// <summary>
        /// 根据用户名查询实体
        /// </summary>
        /// <param name="username">用户名</param>
        /// <returns>实体数据对象</returns>
        public async Task<UserDto> GetEntityByUsernameAsync(string username)
        {
            // Loads the full entity and maps it in memory. If no user has this username,
            // userEntity is null and is passed to Mapper.Map as is.
            var userEntity = await Repository.Set().FirstOrDefaultAsync(e => e.Username == username);
            var result = Mapper.Map<UserDto>(userEntity);
            return result;
        }

        #endregion

        #region public bool ExistUsername(string username) 查询用户名是否存在

        /// <summary>
        /// 查询用户名是否存在
        /// </summary>
        /// <param name="username">用户名</param>
        /// <returns>存在返回True,不存在返回false</returns>
        public bool ExistUsername(string username)
        {
            // Any asks the database whether a match exists without loading the user.
            bool result = Repository.Set().Any(e => e.Username == username);
            return result;
        }

        #endregion

        #region public async Task<bool> ExistUsernameAsync(string username) 查询用户名是否存在

        /// <summary>
        /// 查询用户名是否存在
        /// </summary>
        /// <param name="username">用户名</param>
        /// <returns>存在返回True,不存在返回false</returns>
        public async Task<bool> ExistUsernameAsync(string username)
        {
            bool result = await Repository.Set().AnyAsync(e => e.Username == username);
            return result;
        }

        #endregion

        #region public async Task<int> PasswordAsync(string keyValue, string password) 修改密码

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="keyValue">用户Id</param>
        /// <param name="password">密码字符串</param>
        /// <returns>密码修改结果</returns>
        public async Task<int> PasswordAsync(string keyValue, string password)
        {
            // Updates the single Password column on rows matching the Id. The string is passed
            // through unchanged, so any hashing must happen before this call. The returned count
            // is 0 when no user has the Id.
            int result = await Repository.UpdateAsync<string>(e => e.Id == keyValue
                , e => e.Password
                , password
            );
            return result;
        }


        #endregion

        #region public Task<IPage<UserDto>> SelectGetPageAsync(Page page) 查询给后选列表

        /// <summary>
        /// 查询给后选列表
        /// </summary>
        /// <param name="page">分页模型</param>
        /// <returns>用户列表</returns>
        public async Task<IPage<UserDto>> SelectGetPageAsync(Page page)
        {
            // Only enabled users are listed. The filter is applied after projection, on
            // UserDto.IsEnable, and this query sets no explicit order before paging.
            var result = await Repository.Set()
               .ProjectTo<UserDto>(Mapper.ConfigurationProvider)
               .Where(e => e.IsEnable)
               .ToPageAsync(page);
            return result;
        }

        #endregion

        #endregion 其他方法
    }
}
