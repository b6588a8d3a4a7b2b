/*
 * Dictionary item under DictId, with an int Value, a Param string and a SortNumber. DictCode
 * carries a dictionary code alongside the Id.
 */
using Common.Service.Dtos;

namespace Common.Frame.Dtos.Frame
{
    public class DictItemDto : AuditDto
    {
        public string DictId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Value { get; set; }
        public string Param { get; set; }
        public int SortNumber { get; set; }
        public string DictCode { get; set; }
    }
}
