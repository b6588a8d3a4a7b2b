/*
 * Maps PermissionEntity to the account_permission table, on top of the audit columns set up by the
 * base configuration, and fixes each column's name, type and whether it is required.
 */
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Account.Types
{
    /// <summary> 权限实体类型 </summary>
    public class PermissionEntityType : AuditEntityType<PermissionEntity>
    {
        /// <summary> 权限实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<PermissionEntity> builder)
        {
            base.Configure(builder);
            builder.ToTable("account_permission");
            // Parent_Id is not marked required, so a null value makes the permission a root of the
            // tree.
            builder.Property(p => p.Parent_Id).HasColumnName("parent_id").HasColumnType("varchar(50)");
            builder.Property(p => p.Type).HasColumnName("type").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Code).HasColumnName("code").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Name).HasColumnName("name").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Icon).HasColumnName("icon").HasColumnType("varchar(50)");
            builder.Property(p => p.Method).HasColumnName("method").HasColumnType("varchar(50)");
            builder.Property(p => p.Target).HasColumnName("target").HasColumnType("varchar(50)");
            builder.Property(p => p.Sort_Number).HasColumnName("sort_number").HasColumnType("int4");
            // Deleting a parent sets its children's Parent_Id to null rather than deleting them,
            // so they become roots; the index on the next line serves lookups of children by
            // parent.
            builder.HasOne(p => p.Parent).WithMany(p => p.Children).HasForeignKey(p => p.Parent_Id).OnDelete(DeleteBehavior.SetNull);
            builder.HasIndex(p => p.Parent_Id);
        }
    }
}
