/*
 * Carries a permission's own fields, plus its parent's Id and Code, on top of the audit fields
 * inherited from AuditDto.
 */
using Common.Service.Dtos;

namespace Common.Frame.Dtos.Account
{
    public class PermissionDto : AuditDto
    {
        public string ParentId { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Method { get; set; }
        public string Target { get; set; }
        public int SortNumber { get; set; }
        public string ParentCode { get; set; }
    }
}
