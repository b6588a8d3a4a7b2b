/*
 * Looks up which permissions a user holds and builds them into menu trees. Each query first checks
 * the user's Is_System flag. A system user sees every permission row. Any other user sees only
 * permissions reached through their enabled roles, and only if the user and each permission are
 * enabled too. The synchronous and asynchronous lookups return flat DTO lists, which GetPermission
 * then nests by ParentId into PermissionModel trees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Common.EntityFramework;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Account;
using Common.Frame.Entities.Account;
using Common.Frame.Models.Account;
using Common.Service.Service;
using Microsoft.EntityFrameworkCore;

namespace Common.Frame.Services.Account
{
    /// <summary>
    /// 权限表业务
    /// </summary>
    public class PermissionService:BaseService<FrameContext, PermissionEntity, PermissionDto>, IPermissionService
    {

        /// <summary>
        /// 构造由IOC框架自动注入实例
        /// </summary>
        /// <param name="unitOfWork"></param>
        /// <param name="repository"></param>
        /// <param name="mapper"></param>
        public PermissionService(IUnitOfWork<FrameContext> unitOfWork, IRepository<FrameContext, PermissionEntity> repository, IMapper mapper) : base(unitOfWork, repository, mapper)
        {
        }

        /// <summary>
        /// 更新权限
        /// </summary>
        /// <param name="permissionDto"></param>
        /// <returns></returns>
        public override async Task<int> UpdateAsync(PermissionDto permissionDto)
        {
            // Only these seven properties are passed to the base overload as the fields to update,
            // so any other property is left out of the update, ParentId among them. A newly
            // editable property needs its selector added here.
            var result = await UpdateAsync(permissionDto, new Expression<Func<PermissionDto, object>>[]{
                e => e.Type,
                e => e.Name,
                e => e.Icon,
                e => e.Method,
                e => e.Target,
                e => e.SortNumber,
                e => e.IsEnable
            });
            return result;
        }


        /// <summary>
        /// 根据用户Id获取权限的Dto集合
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public IEnumerable<PermissionDto> GetPermissionDtos(string userId)
        {
            // Find looks the user up by primary key. An unknown userId gives null, which `??
            // false` turns into the non-system path.
            var isSystem = Repository.DbContext.Set<UserEntity>().Find(userId)?.Is_System ?? false;
            if (isSystem)
            {
                // The system branch filters on nothing: disabled permissions are included, and the
                // user's own Is_Enable is not checked. Rows are ordered by the DTO's SortNumber
                // after projection.
                var result = Repository.DbContext.Set<PermissionEntity>().ProjectTo<PermissionDto>(Mapper.ConfigurationProvider).OrderBy(e => e.SortNumber).ToList();
                return result;
            }
            else
            {
                // This walks from the user through UserRoles to Role, and from there through
                // RolePermissions to Permission, dropping any disabled user, role or permission. A
                // disabled or unknown user yields an empty list. Distinct removes repeats when two
                // roles grant the same permission, so a permission granted by roles R1 and R2
                // appears once.
                var result = Repository.DbContext.Set<UserEntity>().Where(e => e.Is_Enable).Where(e => e.Id == userId).SelectMany(e => e.UserRoles).Select(e => e.Role).Where(e => e.Is_Enable).SelectMany(e => e.RolePermissions).Select(e => e.Permission).Where(e => e.Is_Enable).Distinct().OrderBy(e => e.Sort_Number).ProjectTo<PermissionDto>(Mapper.ConfigurationProvider).ToList();
                return result;
            }
        }

        /// <summary>
        /// 根据用户Id异步获取权限的Dto集合
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<IEnumerable<PermissionDto>> GetPermissionDtosAsync(string userId)
        {
            // This is the same system check as GetPermissionDtos, done with FindAsync.
            var isSystem = (await Repository.DbContext.Set<UserEntity>().FindAsync(userId))?.Is_System ?? false;
            if (isSystem)
            {
                var result = await Repository.DbContext.Set<PermissionEntity>().ProjectTo<PermissionDto>(Mapper.ConfigurationProvider).OrderBy(e => e.SortNumber).ToListAsync();
                return result;
            }
            else
            {
                // This is the same role-based query as the synchronous version, materialised with
                // ToListAsync.
                var result = await Repository.DbContext.Set<UserEntity>().Where(e => e.Is_Enable).Where(e => e.Id == userId).SelectMany(e => e.UserRoles).Select(e => e.Role).Where(e => e.Is_Enable).SelectMany(e => e.RolePermissions).Select(e => e.Permission).Where(e => e.Is_Enable).Distinct().OrderBy(e => e.Sort_Number).ProjectTo<PermissionDto>(Mapper.ConfigurationProvider).ToListAsync();
                return result;
            }
        }

        /// <summary>
        /// 根据用户Id获取权限的Model对象
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public IEnumerable<PermissionModel> GetPermissionModels(string userId)
        {
            var dtos = GetPermissionDtos(userId);
            // A null parentId selects the root permissions, those whose ParentId is null.
            var result = GetPermission(dtos, null);
            return result;
        }

        /// <summary>
        /// 根据用户Id异步获取权限的Model对象
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<IEnumerable<PermissionModel>> GetPermissionModelsAsync(string userId)
        {
            var dtos = await GetPermissionDtosAsync(userId);
            // The DTO list is already materialised here, so building the tree runs in memory.
            var result = GetPermission(dtos, null);
            return result;
        }

        /// <summary>
        /// 获取权限菜单
        /// </summary>
        /// <param name="menus"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        private IEnumerable<PermissionModel> GetPermission(IEnumerable<PermissionDto> menus, string parentId)
        {
            // Each call takes the items whose ParentId equals parentId and recurses with each
            // item's Id to get its Children. For example, A (ParentId null) and B (ParentId A)
            // give one root A whose Children hold B. An item whose parent is missing from menus,
            // for instance because the parent is disabled, never appears in the tree.
            var result = menus.Where(e => e.ParentId == parentId).Select(e =>
            {
                // Open is always true and Checked always false, whatever the source data holds.
                // Children is a deferred Select, so it is re-evaluated against menus each time it
                // is enumerated.
                return new PermissionModel()
                {
                    Data = e,
                    Id = e.Id,
                    Name = e.Name,
                    Icon = e.Icon,
                    Target = e.Target,
                    Enable = e.IsEnable,
                    Open = true,
                    Checked = false,
                    Children = GetPermission(menus, e.Id)
                };
            });
            return result;
        }

        /// <summary>
        /// 根据用户id与路由目标获取
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public async Task<IEnumerable<PermissionDto>> GetTargetAsync(string userId, string target)
        {
            // This returns permissions whose Target equals target exactly, without any ordering.
            var isSystem = (await Repository.DbContext.Set<UserEntity>().FindAsync(userId))?.Is_System ?? false;
            if (isSystem)
            {
                // For system users the Target filter is applied to the projected DTOs, and
                // disabled permissions are still returned.
                var result = await Repository.DbContext.Set<PermissionEntity>().ProjectTo<PermissionDto>(Mapper.ConfigurationProvider).Where(e => e.Target == target).ToListAsync();
                return result;
            }
            else
            {
                // The same enable checks apply as in GetPermissionDtos. Here the Target filter
                // comes before Distinct and the projection.
                var result = await Repository.DbContext.Set<UserEntity>().Where(e => e.Is_Enable).Where(e => e.Id == userId).SelectMany(e => e.UserRoles).Select(e => e.Role).Where(e => e.Is_Enable).SelectMany(e => e.RolePermissions).Select(e => e.Permission).Where(e => e.Is_Enable).Where(e => e.Target == target).Distinct().ProjectTo<PermissionDto>(Mapper.ConfigurationProvider).ToListAsync();
                return result;
            }
        }

        /// <summary>
        /// 根据用户id和路由目标检查是否拥有路由权限
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public async Task<bool> CheckTargetAsync(string userId, string target)
        {
            // This answers whether GetTargetAsync would return anything, without loading any rows.
            var isSystem = (await Repository.DbContext.Set<UserEntity>().FindAsync(userId))?.Is_System ?? false;
            if (isSystem)
            {
                // A system user passes for any target that exists on some permission row, even a
                // disabled one.
                var result = await Repository.DbContext.Set<PermissionEntity>().ProjectTo<PermissionDto>(Mapper.ConfigurationProvider).Where(e => e.Target == target).AnyAsync();
                return result;
            }
            else
            {
                // This is true only when at least one enabled permission with this Target is
                // reached through an enabled role of this enabled user.
                var result = await Repository.DbContext.Set<UserEntity>().Where(e => e.Is_Enable).Where(e => e.Id == userId).SelectMany(e => e.UserRoles).Select(e => e.Role).Where(e => e.Is_Enable).SelectMany(e => e.RolePermissions).Select(e => e.Permission).Where(e => e.Is_Enable).Where(e => e.Target == target).AnyAsync();
                return result;
            }
        }
    }
}
