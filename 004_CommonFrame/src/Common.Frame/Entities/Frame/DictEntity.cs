/*
 * Defines a named dictionary, identified by Code, that owns a collection of DictItemEntity
 * entries.
 */
using Common.Service.Entities;
using System.Collections.Generic;

namespace Common.Frame.Entities.Frame
{
    public class DictEntity : AuditEntity
    {
        public string Name { get; set; }
        public string Code { get; set; }

        public virtual ICollection<DictItemEntity> DictItems { get; set; }
    }
}
