/*
 * Models a named role, linked to users through UserRoleEntity rows and to permissions through
 * RolePermissionEntity rows.
 */
using Common.Service.Entities;
using System.Collections.Generic;

namespace Common.Frame.Entities.Account
{
    public class RoleEntity : AuditEntity
    {
        public string Name { get; set; }

        public virtual ICollection<UserRoleEntity> UserRoles { get; set; }
        public virtual ICollection<RolePermissionEntity> RolePermissions { get; set; }
    }
}
