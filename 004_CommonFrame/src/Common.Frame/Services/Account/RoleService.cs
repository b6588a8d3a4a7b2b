/*
 * Manages roles and the two link tables that hang off them: user membership through UserRoleEntity
 * rows and permission grants through RolePermissionEntity rows. Queries start from the
 * repository's role set and project to DTOs with AutoMapper, so only mapped columns are read.
 * Membership edits add or remove link rows one at a time inside a unit-of-work transaction, while
 * permission submission replaces a role's whole grant set. The permission tree is built in memory
 * by recursing over a flat menu list and marking the nodes the role already holds.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Common.EntityFramework;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Account;
using Common.Frame.Entities.Account;
using Common.Frame.Models.Account;
using Common.Service.Pager;
using Common.Service.Pager.Models;
using Common.Service.Service;
using Microsoft.EntityFrameworkCore;

namespace Common.Frame.Services.Account
{
    /// <summary>
    /// 角色服务类
    /// </summary>
    public class RoleService : BaseService<FrameContext, RoleEntity, RoleDto>, IRoleService
    {
        #region 构造函数

        /// <summary>
        /// 初始化一个<see cref="RoleService"/>类型的新实例
        /// </summary>
        /// <param name="unitOfWork">工作单元</param>
        /// <param name="repository">角色仓储</param>
        /// <param name="mapper">对象映射</param>
        public RoleService(IUnitOfWork<FrameContext> unitOfWork, IRepository<FrameContext, RoleEntity> repository, IMapper mapper) : base(unitOfWork, repository, mapper)
        {
        }

        #endregion 构造函数

        #region 基础方法

        /// <inheritdoc />
        public override async Task<int> UpdateAsync(RoleDto roleDto)
        {
            // The DTO is mapped to a RoleEntity here and the entity goes straight to the
            // repository, with Name and Is_Enable named as the properties to update.
            RoleEntity roleEntity = Mapper.Map<RoleEntity>(roleDto);
            int result = await Repository.UpdateAsync(roleEntity
                , e => e.Name
                , e => e.Is_Enable
            );
            return result;
        }

        #endregion 基础方法

        #region 其他方法

        #region public async Task<IPage<UserDto>> UserToPageAsync(string keyValue, Page page) 角色用户列表

        /// <summary>
        /// 角色用户列表
        /// </summary>
        /// <param name="keyValue">角色Id</param>
        /// <param name="page">分页模型</param>
        /// <returns>用户列表</returns>
        public async Task<IPage<UserDto>> UserToPageAsync(string keyValue, Page page)
        {
            // Picks the single role by Id, flattens its UserRoles links to the linked users and
            // projects them to UserDto in the query. If no role has this Id, the query yields no
            // rows.
            var model = await Repository.Set()
                .Where(e => e.Id == keyValue)
                .SelectMany(e => e.UserRoles)
                .Select(e => e.User)
                .ProjectTo<UserDto>(Mapper.ConfigurationProvider)
                .ToPageAsync(page);
            return model;
        }

        #endregion

        #region public async Task<int> UserAddAsync(string keyValue, List<UserDto> userDtos) 添加角色用户

        /// <summary>
        /// 添加角色用户
        /// </summary>
        /// <param name="keyValue">角色Id</param>
        /// <param name="userDtos">用户列表</param>
        /// <returns>发生改变记录数量</returns>
        public async Task<int> UserAddAsync(string keyValue, List<UserDto> userDtos)
        {
            int result = 0;
            // The transaction opens before the loop so that every addition below is committed
            // together by the CommitAsync after it.
            await UnitOfWork.BeginAsync();

            foreach (UserDto userDto in userDtos)
            {
                UserRoleEntity userRole = new UserRoleEntity
                {
                    User_Id = userDto.Id,
                    Role_Id = keyValue
                };

                // A user already linked to this role is skipped and not counted. For example,
                // three users where one is already a member gives a result of 2.
                bool isExist = await UnitOfWork.Set<UserRoleEntity>().AnyAsync(ur => ur.User_Id == userRole.User_Id && ur.Role_Id == userRole.Role_Id);
                if (!isExist)
                {
                    // An Id is generated only for links that will actually be added.
                    userRole.Id = Guid.NewGuid().ToString();
                    await UnitOfWork.Set<UserRoleEntity>().AddAsync(userRole);
                    // Counts the links queued in this loop rather than a count returned by the
                    // database.
                    result++;
                }
            }

            await UnitOfWork.CommitAsync();
            return result;
        }

        #endregion

        #region public async Task<int> UserRemoveAsync(string keyValue, List<UserDto> userDtos) 删除角色用户

        /// <summary>
        /// 删除角色用户
        /// </summary>
        /// <param name="keyValue">角色Id</param>
        /// <param name="userDtos">用户列表</param>
        /// <returns>发生改变记录数量</returns>
        public async Task<int> UserRemoveAsync(string keyValue, List<UserDto> userDtos)
        {
            int result = 0;
            // Removals share one transaction, the same way UserAddAsync does.
            await UnitOfWork.BeginAsync();

            foreach (UserDto userDto in userDtos)
            {
                UserRoleEntity userRole = new UserRoleEntity
                {
                    User_Id = userDto.Id,
                    Role_Id = keyValue
                };

                // The existing row is loaded so that Remove can mark that tracked instance. Users
                // not linked to the role are skipped and not counted.
                UserRoleEntity storedUserRole = await UnitOfWork.Set<UserRoleEntity>().FirstOrDefaultAsync(ur => ur.User_Id == userRole.User_Id && ur.Role_Id == userRole.Role_Id);
                if (storedUserRole != null)
                {
                    UnitOfWork.Set<UserRoleEntity>().Remove(storedUserRole);
                    result++;
                }
            }

            await UnitOfWork.CommitAsync();
            return result;
        }

        #endregion

        #region public IEnumerable<PermissionModel> PermissionGetTree(string keyValue) 角色权限菜单树

        /// <summary>
        /// 角色权限菜单树
        /// </summary>
        /// <param name="keyValue">角色Id</param>
        /// <returns>权限菜单列表</returns>
        public IEnumerable<PermissionModel> PermissionGetTree(string keyValue)
        {
            // All permissions of type "Menu" are loaded, sorted by SortNumber. That sort order
            // carries into every level of the tree, because PermissionInit only filters the list
            // and never reorders it.
            List<PermissionDto> permissionDtos = Repository.DbContext.Set<PermissionEntity>()
                .ProjectTo<PermissionDto>(Mapper.ConfigurationProvider)
                .Where(e=>e.Type=="Menu")
                .OrderBy(e=>e.SortNumber)
                .ToList();

            // The role's granted permissions, of any type, are used only to set the Checked flag
            // on the tree nodes.
            List<PermissionDto> rolePermissionDtos = Repository.DbContext.Set<RoleEntity>()
                .Where(e => e.Id == keyValue)
                .SelectMany(e => e.RolePermissions)
                .Select(e=>e.Permission)
                .ProjectTo<PermissionDto>(Mapper.ConfigurationProvider)
                .ToList();

            // A null parentId selects the root nodes. A menu whose ParentId matches no loaded menu
            // is never reached from a root and so does not appear.
            IEnumerable<PermissionModel> result = PermissionInit(permissionDtos, null, rolePermissionDtos);

            return result;
        }

        #endregion

        #region public async Task<IEnumerable<PermissionModel>> PermissionGetTreeAsync(string keyValue) 角色权限菜单树

        /// <summary>
        /// 角色权限菜单树
        /// </summary>
        /// <param name="keyValue">角色Id</param>
        /// <returns>权限菜单列表</returns>
        public async Task<IEnumerable<PermissionModel>> PermissionGetTreeAsync(string keyValue)
        {
            List<PermissionDto> permissionDtos = await Repository.DbContext.Set<PermissionEntity>()
                .ProjectTo<PermissionDto>(Mapper.ConfigurationProvider)
                .Where(e => e.Type == "Menu")
                .OrderBy(e => e.SortNumber)
                .ToListAsync();

            // Same two queries as PermissionGetTree, awaited. The tree itself is still built
            // synchronously in memory.
            List<PermissionDto> rolePermissionDtos = await Repository.DbContext.Set<RoleEntity>()
                .Where(e => e.Id == keyValue)
                .SelectMany(e => e.RolePermissions)
                .Select(e => e.Permission)
                .ProjectTo<PermissionDto>(Mapper.ConfigurationProvider)
                .ToListAsync();

            var result = PermissionInit(permissionDtos, null, rolePermissionDtos);

            return result;
        }

        #endregion

        #region private IEnumerable<PermissionModel> PermissionInit(IEnumerable<PermissionDto> permissionDtos , string parentId, IEnumerable<PermissionDto> rolePermissionDtos)权限列表

        /// <summary>
        /// 权限列表
        /// </summary>
        /// <param name="permissionDtos">权限列表</param>
        /// <param name="parentId">父级权限Id</param>
        /// <param name="rolePermissionDtos">角色权限列表</param>
        /// <returns>权限菜单模型列表</returns>
        private IEnumerable<PermissionModel> PermissionInit(IEnumerable<PermissionDto> permissionDtos, string parentId, IEnumerable<PermissionDto> rolePermissionDtos)
        {
            // Returns the nodes whose ParentId equals parentId, and each node's Children comes
            // from a recursive call on that node's Id. The Select is deferred, so children are
            // computed only when enumerated, and again on every enumeration. Each level rescans
            // the whole list. Example: A (root) and B (parent A), with the role holding B, gives
            // root A unchecked with child B checked.
            IEnumerable<PermissionModel> result = permissionDtos
                .Where(e => e.ParentId == parentId)
                .Select(e => new PermissionModel()
                {
                    Data = e,
                    Id = e.Id,
                    Name = e.Name,
                    Icon = e.Icon,
                    Target = e.Target,
                    Enable = e.IsEnable,
                    Open = true,
                    Checked = rolePermissionDtos.Any(rp => rp.Id == e.Id),
                    Children = PermissionInit(permissionDtos, e.Id, rolePermissionDtos)
                });
            return result;
        }

        #endregion

        #region public int PermissionSubmit(string keyValue, List<PermissionDto> permissionDtos) 角色功能按钮列表提交

        /// <summary>
        /// 角色功能按钮列表提交
        /// </summary>
        /// <param name="keyValue">角色Id</param>
        /// <param name="permissionDtos">权限列表</param>
        /// <returns>发生变化记录数量</returns>
        public int PermissionSubmit(string keyValue, List<PermissionDto> permissionDtos)
        {
            // Deferred query: it runs on each enumeration, and each run creates new entities with
            // fresh Guid ids.
            var permissionAdd = permissionDtos
                .Select(e => new RolePermissionEntity()
                {
                    Id = Guid.NewGuid().ToString(),
                    Role_Id = keyValue,
                    Permission_Id = e.Id
                });

            int result = 0;
            IRepository<Context, RolePermissionEntity> rolePermissionRepository = UnitOfWork.GetRepository<RolePermissionEntity>();

            // Submission replaces the role's grants: every existing link for the role is removed,
            // then one link per submitted permission is added. An empty list clears all of the
            // role's grants.
            try
            {
                UnitOfWork.Begin();

                List<RolePermissionEntity> rolePermissionRemove = rolePermissionRepository.ToList(e => e.Role_Id == keyValue);
                rolePermissionRepository.Remove(rolePermissionRemove);
                // The result is removed plus added. For example, a role holding 3 permissions that
                // is submitted with 2 returns 5.
                result += rolePermissionRemove.Count();

                rolePermissionRepository.Add(permissionAdd);
                // Count() only counts, so this equals permissionDtos.Count.
                result += permissionAdd.Count();

                UnitOfWork.Commit();
            }
            catch
            {
                // Any failure rolls back the whole replace and rethrows, so callers still see the
                // exception.
                UnitOfWork.Rollback();
                throw;
            }

            return result;
        }

        #endregion

        #region public async Task<int> PermissionSubmitAsync(string keyValue, List<PermissionDto> permissionDtos) 角色功能按钮列表提交

        /// <summary>
        /// 角色功能按钮列表提交
        /// </summary>
        /// <param name="keyValue">角色Id</param>
        /// <param name="permissionDtos">权限列表</param>
        /// <returns>发生变化记录数量</returns>
        public async Task<int> PermissionSubmitAsync(string keyValue, List<PermissionDto> permissionDtos)
        {
            int result = 0;

            var permissionAdd = permissionDtos
                .Select(e => new RolePermissionEntity()
                {
                    Id = Guid.NewGuid().ToString(),
                    Role_Id = keyValue,
                    Permission_Id = e.Id
                });

            IRepository<Context, RolePermissionEntity> rolePermissionRepository = UnitOfWork.GetRepository<RolePermissionEntity>();

            try
            {
                // Same replace-all flow as PermissionSubmit. Only Begin, Commit and Rollback are
                // awaited; the reads and writes go through the same synchronous repository calls.
                await UnitOfWork.BeginAsync();

                List<RolePermissionEntity> rolePermissionRemove = rolePermissionRepository.ToList(e => e.Role_Id == keyValue);
                rolePermissionRepository.Remove(rolePermissionRemove);
                result += rolePermissionRemove.Count();

                rolePermissionRepository.Add(permissionAdd);
                result += permissionAdd.Count();

                await UnitOfWork.CommitAsync();
            }
            catch
            {
                await UnitOfWork.RollbackAsync();
                throw;
            }

            return result;
        }

        #endregion

        #endregion 其他方法
    }
}
