/*
 * Pairs a user Id with a role Id, using BaseDto's fields.
 */
using Common.Service.Dtos;

namespace Common.Frame.Dtos.Account
{
    public class UserRoleDto : BaseDto
    {
        public string UserId { get; set; }
        public string RoleId { get; set; }
    }
}
