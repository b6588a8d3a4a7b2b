/*
 * Joins one user to one role, with User_Id and Role_Id behind the User and Role navigations.
 */
using Common.Service.Entities;

namespace Common.Frame.Entities.Account
{
    public class UserRoleEntity : BaseEntity
    {
        public string User_Id { get; set; }
        public string Role_Id { get; set; }

        public virtual UserEntity User { get; set; }
        public virtual RoleEntity Role { get; set; }
    }
}
