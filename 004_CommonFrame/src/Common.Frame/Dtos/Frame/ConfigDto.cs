/*
 * Key and value pair of a setting, with audit fields.
 */
using Common.Service.Dtos;

namespace Common.Frame.Dtos.Frame
{
    public class ConfigDto : AuditDto
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
