/*
 * Database context for the frame's entities: it picks up the IEntityTypeConfiguration classes in
 * this assembly, such as the user, user log and user role mappings, before BaseContext builds on
 * the model.
 */
using Common.Service.Contexts;
using Microsoft.EntityFrameworkCore;

namespace Common.Frame.Contexts
{
    /// <summary> 框架数据库上下文 </summary>
    public class FrameContext : BaseContext
    {
        /// <summary> 框架数据库上下文构造方法 </summary>
        public FrameContext(DbContextOptions<FrameContext> options) : base(options)
        {
        }

        /// <summary> 先应用实体类型配置，再由基类添加软删除筛选 </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfigurationsFromAssembly(typeof(FrameContext).Assembly);
            base.OnModelCreating(modelBuilder);
        }
    }
}
