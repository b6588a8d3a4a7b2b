/*
 * Maps Id as the primary key in a required varchar(50) column named id; subclasses override
 * Configure and call this first.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Common.Service.Entities.Types
{
    public class BaseEntityType<T> : IEntityTypeConfiguration<T> where T : BaseEntity
    {
        public virtual void Configure(EntityTypeBuilder<T> builder)
        {
            builder.HasKey(p => p.Id);
            builder.Property(p => p.Id).HasColumnName("id").HasColumnType("varchar(50)").IsRequired();
        }
    }
}
