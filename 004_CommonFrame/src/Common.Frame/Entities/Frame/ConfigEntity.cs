/*
 * Stores one configuration setting as a key and a value.
 */
using Common.Service.Entities;

namespace Common.Frame.Entities.Frame
{
    public class ConfigEntity : AuditEntity
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
