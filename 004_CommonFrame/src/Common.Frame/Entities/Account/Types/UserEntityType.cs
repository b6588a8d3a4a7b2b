/*
 * Maps UserEntity to the account_user table with snake_case column names. Most text uses
 * varchar(50), Avatar uses text and Birthday uses timestamp. These sit on top of the audit mapping
 * from AuditEntityType.
 */
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Account.Types
{
    /// <summary> 用户实体类型 </summary>
    public class UserEntityType : AuditEntityType<UserEntity>
    {
        /// <summary> 用户实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<UserEntity> builder)
        {
            // Runs first so that the shared audit mapping is in place; the later calls on the same
            // builder then extend it.
            base.Configure(builder);
            builder.ToTable("account_user");
            // Username and Password are the only required text columns, so the database rejects a
            // user row that lacks either one.
            builder.Property(p => p.Username).HasColumnName("username").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Password).HasColumnName("password").HasColumnType("varchar(50)").IsRequired();
            builder.Property(p => p.Name).HasColumnName("name").HasColumnType("varchar(50)");
            builder.Property(p => p.Nick).HasColumnName("nick").HasColumnType("varchar(50)");
            builder.Property(p => p.Gender).HasColumnName("gender").HasColumnType("varchar(50)");
            builder.Property(p => p.Birthday).HasColumnName("birthday").HasColumnType("timestamp");
            builder.Property(p => p.Phone).HasColumnName("phone").HasColumnType("varchar(50)");
            builder.Property(p => p.Mail).HasColumnName("mail").HasColumnType("varchar(50)");
            builder.Property(p => p.QQ).HasColumnName("qq").HasColumnType("varchar(50)");
            builder.Property(p => p.Weixin).HasColumnName("weixin").HasColumnType("varchar(50)");
            builder.Property(p => p.Avatar).HasColumnName("avatar").HasColumnType("text");
            // The flags have no column type, so the provider's default type for each property is
            // used.
            builder.Property(p => p.Is_Online).HasColumnName("is_online").IsRequired();
            builder.Property(p => p.Is_System).HasColumnName("is_system").IsRequired();
            // Because this index is unique, the database rejects a second user with the same
            // username.
            builder.HasIndex(p => p.Username).IsUnique();
        }
    }
}
