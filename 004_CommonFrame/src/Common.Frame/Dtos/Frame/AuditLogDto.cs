/*
 * Audit entry for a table change: the entity state, the original and current values as strings,
 * and the action.
 */
using Common.Service.Dtos;

namespace Common.Frame.Dtos.Frame
{
    public class AuditLogDto : AuditDto
    {
        public string TableName { get; set; }
        public string EntityState { get; set; }
        public string OriginalValue { get; set; }
        public string CurrentValue { get; set; }
        public string CurrentAction { get; set; }
    }
}
