/*
 * Maps the role-permission join table account_role_permission, with both foreign key columns
 * required.
 */
using Common.Service.Entities;
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Account.Types
{
    /// <summary> 角色权限实体类型 </summary>
    public class RolePermissionEntityType : BaseEntityType<RolePermissionEntity>
    {
        /// <summary> 角色权限实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<RolePermissionEntity> builder)
        {
            base.Configure(builder);
            builder.ToTable("account_role_permission");
            builder.Property(p => p.Role_Id).HasColumnName("role_id").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Permission_Id).HasColumnName("permission_id").HasColumnType("varchar(50)").IsRequired();
            // The composite key on (Role_Id, Permission_Id) makes each pairing unique, so one role
            // cannot be granted the same permission twice.
            builder.HasKey(rp => new { rp.Role_Id, rp.Permission_Id });
            // Deleting a role or a permission cascades to its join rows, so no grant outlives
            // either side of the pairing.
            builder.HasOne(rp => rp.Role).WithMany(r => r.RolePermissions).HasForeignKey(rp => rp.Role_Id).OnDelete(DeleteBehavior.Cascade);
            builder.HasOne(rp => rp.Permission).WithMany(p => p.RolePermissions).HasForeignKey(rp => rp.Permission_Id).OnDelete(DeleteBehavior.Cascade);
        }
    }
}
