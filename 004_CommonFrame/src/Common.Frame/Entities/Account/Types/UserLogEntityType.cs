/*
 * Maps UserLogEntity to account_user_log with the audit columns, request details as varchar(50) or
 * text, and an optional link to the user who made the request.
 */
using Common.Service.Entities.Types;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Frame.Entities.Account.Types
{
    /// <summary> 用户日志实体类型 </summary>
    public class UserLogEntityType : AuditEntityType<UserLogEntity>
    {
        /// <summary> 用户日志实体类型构造方法 </summary>
        public override void Configure(EntityTypeBuilder<UserLogEntity> builder)
        {
            base.Configure(builder);
            builder.ToTable("account_user_log");
            // User_Id is not marked required, so a log row may exist without a user. The
            // relationship below uses it as its foreign key.
            builder.Property(p => p.User_Id).HasColumnName("user_id").HasColumnType("varchar(50)");
            builder.Property(p => p.Controller).HasColumnName("controller").HasColumnType("varchar(50)");
            builder.Property(p => p.Action).HasColumnName("action").HasColumnType("varchar(50)");
            builder.Property(p => p.Watch).HasColumnName("watch").HasColumnType("varchar(50)");
            builder.Property(p => p.Request_Url).HasColumnName("request_url").HasColumnType("text");
            builder.Property(p => p.Request_Token).HasColumnName("request_token").HasColumnType("text");
            builder.Property(p => p.Response_Code).HasColumnName("response_code").HasColumnType("varchar(50)");
            builder.Property(p => p.User_Agent).HasColumnName("user_agent").HasColumnType("text");
            builder.Property(p => p.Ip_Address).HasColumnName("ip_address").HasColumnType("varchar(50)");
            // Each user owns many logs through UserLogs. No delete behavior is set, so EF Core's
            // default for this relationship applies.
            builder.HasOne(p => p.User).WithMany(u => u.UserLogs).HasForeignKey(p => p.User_Id);
            // Indexes the creation time so that queries which filter or sort logs by time can use
            // the index.
            builder.HasIndex(p => p.Create_At);
        }
    }
}
