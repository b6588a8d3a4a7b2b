/*
 * Models a permission node in a self-referencing tree: Parent_Id points at another permission,
 * Parent and Children navigate that link, and RolePermissions ties the permission to roles through
 * RolePermissionEntity.
 */
using Common.Service.Entities;
using System.Collections.Generic;

namespace Common.Frame.Entities.Account
{
    public class PermissionEntity : AuditEntity
    {
        public string Parent_Id { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Method { get; set; }
        public string Target { get; set; }
        public int Sort_Number { get; set; }

        public virtual PermissionEntity Parent { get; set; }
        public virtual ICollection<PermissionEntity> Children { get; set; }
        public virtual ICollection<RolePermissionEntity> RolePermissions { get; set; }
    }
}
