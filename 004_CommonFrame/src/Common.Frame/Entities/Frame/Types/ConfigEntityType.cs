/*
 * Maps ConfigEntity to the frame_config table, with a required key of up to 50 characters and a
 * text value.
 */
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Frame.Types
{
    /// <summary> 配置实体类型 </summary>
    public class ConfigEntityType : AuditEntityType<ConfigEntity>
    {
        /// <summary> 配置实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<ConfigEntity> builder)
        {
            base.Configure(builder);
            builder.ToTable("frame_config");
            builder.Property(p => p.Key).HasColumnName("key").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Value).HasColumnName("value").HasColumnType("text");
            // The unique index lets each key appear at most once; saving a second row with the
            // same key fails in the database.
            builder.HasIndex(p => p.Key).IsUnique();
        }
    }
}
