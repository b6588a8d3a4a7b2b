/*
 * Entity Framework mapping for AuditEntity subclasses that runs the base key mapping first, then
 * maps each audit property to a snake_case column. Is_Enable and Is_Delete are required, the two
 * times use timestamp columns and the two user names use varchar(50).
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Common.Service.Entities.Types
{
    public class AuditEntityType<T> : BaseEntityType<T> where T : AuditEntity
    {
        public override void Configure(EntityTypeBuilder<T> builder)
        {
            base.Configure(builder);

            builder.Property(p => p.Is_Enable).HasColumnName("is_enable").IsRequired();

            builder.Property(p => p.Is_Delete).HasColumnName("is_delete").IsRequired();
            builder.Property(p => p.Create_At).HasColumnName("create_at").HasColumnType("timestamp");
            builder.Property(p => p.Create_By).HasColumnName("create_by").HasColumnType("varchar(50)");
            builder.Property(p => p.Update_At).HasColumnName("update_at").HasColumnType("timestamp");
            builder.Property(p => p.Update_By).HasColumnName("update_by").HasColumnType("varchar(50)");
        }
    }
}
