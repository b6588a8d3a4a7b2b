/*
 * Stores one audit record: the table changed, the entity state, the original and current values,
 * and the recorded action.
 */
using Common.Service.Entities;

namespace Common.Frame.Entities.Frame
{
    public class AuditLogEntity : AuditEntity
    {
        public string Table_Name { get; set; }
        public string Entity_State { get; set; }
        public string Original_Value { get; set; }
        public string Current_Value { get; set; }
        public string Current_Action { get; set; }
    }
}
