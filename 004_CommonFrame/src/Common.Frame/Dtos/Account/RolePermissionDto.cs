/*
 * Pairs a role Id with a permission Id, using BaseDto's fields.
 */
using Common.Service.Dtos;

namespace Common.Frame.Dtos.Account
{
    public class RolePermissionDto : BaseDto
    {
        public string RoleId { get; set; }
        public string PermissionId { get; set; }
    }
}
