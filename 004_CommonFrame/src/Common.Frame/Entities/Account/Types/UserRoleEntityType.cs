/*
 * Maps the join between users and roles to account_user_role. It is keyed by the pair of user and
 * role Ids, so a user holds a given role at most once.
 */
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Account.Types
{
    /// <summary> 用户角色实体类型 </summary>
    public class UserRoleEntityType : BaseEntityType<UserRoleEntity>
    {
        /// <summary> 用户角色实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<UserRoleEntity> builder)
        {
            base.Configure(builder);
            builder.ToTable("account_user_role");
            builder.Property(p => p.User_Id).HasColumnName("user_id").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Role_Id).HasColumnName("role_id").HasColumnType("varchar(50)").IsRequired();
            builder.HasKey(ur => new { ur.User_Id, ur.Role_Id });
            // Both sides cascade, so deleting a user or a role also removes its join rows.
            builder.HasOne(ur => ur.User).WithMany(u => u.UserRoles).HasForeignKey(ur => ur.User_Id).OnDelete(DeleteBehavior.Cascade);
            builder.HasOne(ur => ur.Role).WithMany(r => r.UserRoles).HasForeignKey(ur => ur.Role_Id).OnDelete(DeleteBehavior.Cascade);
        }
    }
}
