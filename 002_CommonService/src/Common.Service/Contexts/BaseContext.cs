/*
 * Database context base that stamps audit times on AuditEntity rows and recovers from failed
 * saves. UpdateAudit is attached to both Tracked and StateChanged. As a result, Create_At is set
 * when an entity enters tracking as Added, and Update_At is set when a tracked entry moves to
 * Modified. Both times use local DateTime.Now.
 */
using Common.EntityFramework;
using Common.Service.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System;


namespace Common.Service.Contexts
{
    public class BaseContext : Context
    {
        public BaseContext(DbContextOptions options) : base(options)
        {
            ChangeTracker.StateChanged += UpdateAudit;
            ChangeTracker.Tracked += UpdateAudit;
            // Clearing detaches every tracked entry after a failed SaveChanges, so a later save on
            // this context does not resend the failed changes.
            SaveChangesFailed += ClearChangeTracker;
        }

        /// <summary>
        /// 更新自动生成创建时间与更新时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateAudit(object sender, EntityEntryEventArgs e)
        {
            if (e.Entry.Entity is AuditEntity entity)
            {
                switch (e.Entry.State)
                {
                    case EntityState.Added:
                        entity.Create_At = DateTime.Now;
                        break;
                    case EntityState.Modified:
                        entity.Update_At = DateTime.Now;
                        break;
                }
            }
        }

        /// <summary>
        /// 保存失败时意外跟踪重置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearChangeTracker(object sender, SaveChangesFailedEventArgs e)
        {
            ChangeTracker.Clear();
        }
    }
}
