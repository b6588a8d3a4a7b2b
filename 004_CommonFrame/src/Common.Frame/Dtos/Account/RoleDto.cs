/*
 * Role transfer object: a name plus AuditDto's fields.
 */
using Common.Service.Dtos;

namespace Common.Frame.Dtos.Account
{
    public class RoleDto : AuditDto
    {
        public string Name { get; set; }
    }
}
