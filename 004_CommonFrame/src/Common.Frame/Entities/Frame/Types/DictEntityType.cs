/*
 * Maps DictEntity to the frame_dict table with required name and code columns.
 */
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Frame.Types
{
    /// <summary> 字典实体类型 </summary>
    public class DictEntityType : AuditEntityType<DictEntity>
    {
        /// <summary> 字典实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<DictEntity> builder)
        {
            base.Configure(builder);
            builder.ToTable("frame_dict");
            builder.Property(p => p.Name).HasColumnName("name").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Code).HasColumnName("code").HasColumnType("varchar(50)").IsRequired();
            // Code is unique across dictionaries, so it can serve as the lookup handle for one; a
            // second dictionary with the same code is rejected.
            builder.HasIndex(p => p.Code).IsUnique();
        }
    }
}
