/*
 * Maps RoleEntity to the account_role table, keeping the audit columns from the base configuration
 * and storing the role name as a required varchar(50) column.
 */
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Account.Types
{
    /// <summary> 角色实体类型 </summary>
    public class RoleEntityType : AuditEntityType<RoleEntity>
    {
        /// <summary> 角色实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<RoleEntity> builder)
        {
            base.Configure(builder);
            builder.ToTable("account_role");
            builder.Property(p => p.Name).HasColumnName("name").HasColumnType("varchar(50)").IsRequired();
        }
    }
}
