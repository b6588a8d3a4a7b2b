/*
 * Dictionary header with a name and a code, plus audit fields.
 */
using Common.Service.Dtos;

namespace Common.Frame.Dtos.Frame
{
    public class DictDto : AuditDto
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
