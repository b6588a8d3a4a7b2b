/*
 * Joins one role to one permission, with the two id strings as foreign keys behind the Role and
 * Permission navigations.
 */
using Common.Service.Entities;

namespace Common.Frame.Entities.Account
{
    public class RolePermissionEntity : BaseEntity
    {
        public string Role_Id { get; set; }
        public string Permission_Id { get; set; }

        public virtual RoleEntity Role { get; set; }
        public virtual PermissionEntity Permission { get; set; }
    }
}
