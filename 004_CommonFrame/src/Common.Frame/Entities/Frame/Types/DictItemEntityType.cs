/*
 * Maps DictItemEntity to the frame_dict_item table, tying each item to its dictionary through a
 * required Dict_Id.
 */
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Frame.Types
{
    /// <summary> 字典项实体类型 </summary>
    public class DictItemEntityType : AuditEntityType<DictItemEntity>
    {
        /// <summary> 字典项实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<DictItemEntity> builder)
        {
            base.Configure(builder);
            builder.ToTable("frame_dict_item");
            builder.Property(p => p.Dict_Id).HasColumnName("dict_id").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Code).HasColumnName("code").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Name).HasColumnName("name").HasColumnType("varchar(50)").IsRequired();
            // Value and Sort_Number are non-nullable ints stored as int4, so an item saved without
            // setting them gets 0.
            builder.Property(p => p.Value).HasColumnName("value").HasColumnType("int4");
            builder.Property(p => p.Param).HasColumnName("param").HasColumnType("text");
            builder.Property(p => p.Sort_Number).HasColumnName("sort_number").HasColumnType("int4");
            // No delete behavior is set here, so this required relationship follows the EF Core
            // convention, which is cascade; the index on Dict_Id serves loading a dictionary's
            // items.
            builder.HasOne(o => o.Dict).WithMany(m => m.DictItems).HasForeignKey(p => p.Dict_Id);
            builder.HasIndex(p => p.Dict_Id);
        }
    }
}
