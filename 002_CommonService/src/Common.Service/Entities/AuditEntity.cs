using Common.EntityFramework.SoftDelete;
using System;

namespace Common.Service.Entities
{
    /// <summary>
    /// Create_At and Update_At are non-nullable, unlike AuditDto; BaseContext sets them on Added
    /// and Modified.
    /// </summary>
    public class AuditEntity : BaseEntity, ISoftDelete
    {
        /// <summary>
        /// 是否启用
        /// </summary>
        public virtual bool Is_Enable { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public virtual bool Is_Delete { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public virtual DateTime Create_At { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public virtual string Create_By { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public virtual DateTime Update_At { get; set; }

        /// <summary>
        /// 更新人
        /// </summary>
        public virtual string Update_By { get; set; }
    }
}
