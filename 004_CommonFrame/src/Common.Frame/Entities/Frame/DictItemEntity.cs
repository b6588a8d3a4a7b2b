/*
 * One entry of a dictionary, linked through Dict_Id, with a code, display name, integer value,
 * free-text parameter and sort order.
 */
using Common.Service.Entities;

namespace Common.Frame.Entities.Frame
{
    public class DictItemEntity : AuditEntity
    {
        public string Dict_Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Value { get; set; }
        public string Param { get; set; }
        public int Sort_Number { get; set; }

        public virtual DictEntity Dict { get; set; }
    }
}
