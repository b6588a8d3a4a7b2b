using System;


namespace Common.Service.Dtos
{
    public class AuditDto : BaseDto
    {
        /// <summary>
        /// New DTOs start enabled and not deleted, with both times set to local time at
        /// construction.
        /// </summary>
        public AuditDto() : base()
        {
            this.IsEnable = true;//是否启用
            this.IsDelete = false;//是否已删除
            this.CreateAt = DateTime.Now;//创建时间
            this.UpdateAt = DateTime.Now;//更新时间
        }

        /// <summary>
        /// 是否可用
        /// </summary>
        public virtual bool IsEnable { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public virtual bool IsDelete { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public virtual DateTime? CreateAt { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public virtual string CreateBy { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public virtual DateTime? UpdateAt { get; set; }

        /// <summary>
        /// 更新人
        /// </summary>
        public virtual string UpdateBy { get; set; }
    }
}
