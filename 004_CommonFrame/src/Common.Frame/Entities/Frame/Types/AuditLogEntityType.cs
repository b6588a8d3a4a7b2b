/*
 * Maps AuditLogEntity to the frame_audit_log table on top of the base audit columns; table name
 * and entity state are required, while the three value columns are unbounded text.
 */
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Frame.Types
{
    /// <summary> 审计日志实体类型 </summary>
    public class AuditLogEntityType : AuditEntityType<AuditLogEntity>
    {
        /// <summary> 审计日志实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<AuditLogEntity> builder)
        {
            base.Configure(builder);
            builder.ToTable("frame_audit_log");
            builder.Property(p => p.Table_Name).HasColumnName("table_name").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Entity_State).HasColumnName("entity_state").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Original_Value).HasColumnName("original_value").HasColumnType("text");
            builder.Property(p => p.Current_Value).HasColumnName("current_value").HasColumnType("text");
            builder.Property(p => p.Current_Action).HasColumnName("current_action").HasColumnType("text");
            // Indexes the creation time from the base audit entity, serving queries that filter or
            // sort audit rows by when they were written.
            builder.HasIndex(p => p.Create_At);
        }
    }
}
