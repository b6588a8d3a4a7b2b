/*
 * Hooks into EF Core saving so that, before SaveChanges or SaveChangesAsync proceeds, each added,
 * modified or deleted tracked entity gets a matching AuditLogEntity queued in the same context.
 * Because those rows are added before the save continues, they are written by the same save as the
 * changes they describe. The action label on each row is fixed when the interceptor is
 * constructed.
 */
using Common.Frame.Entities.Account;
using Common.Frame.Entities.Frame;
using Common.Utility.Extension;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Diagnostics;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Frame.Interceptors
{
    /// <summary> 审计拦截器 </summary>
    public class AuditInterceptor : SaveChangesInterceptor
    {
        /// <summary> 当前执行动作 </summary>
        private readonly string _currentAction;
        /// <summary> 构造函数（默认） </summary>
        public AuditInterceptor()
        {
            // Without an explicit label, the action is the display name of the assembly that
            // called this constructor.
            _currentAction = Assembly.GetCallingAssembly().ToString();
        }
        /// <summary> 构造函数（指定） </summary>
        public AuditInterceptor(string currentAction)
        {
            // The given label is copied onto every audit row this instance creates.
            _currentAction = currentAction;
        }
        /// <summary> 数据库变更之前 </summary>
        public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
        {
            // 添加审计日志
            CreateAudit(eventData.Context);
            // 返回结果
            return base.SavingChanges(eventData, result);
        }
        /// <summary> 数据库变更之前 </summary>
        public override ValueTask<InterceptionResult<int>> SavingChangesAsync(DbContextEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = new())
        {
            // 添加审计日志
            CreateAudit(eventData.Context);
            // 返回结果
            return base.SavingChangesAsync(eventData, result, cancellationToken);
        }
        /// <summary> 新增审计 </summary>
        public void CreateAudit(DbContext context)
        {
            // 改变追踪
            context.ChangeTracker.DetectChanges();
            // 审计日志
            var audits = new List<AuditLogEntity>();
            // DetectChanges ran just above so that entry states reflect property edits made on
            // tracked entities before this loop reads them.
            foreach (var entry in context.ChangeTracker.Entries())
            {
                // 无效或未更改
                if (entry.State is EntityState.Detached or EntityState.Unchanged)
                {
                    // Detached and unchanged entries have nothing to record.
                    continue;
                }
                // 审计日志
                if (entry.Entity.IsAssignableFrom<AuditLogEntity>())
                {
                    // Audit rows are not audited themselves, so recording a change does not spawn
                    // further audit rows.
                    continue;
                }
                // 用户日志
                if (entry.Entity.IsAssignableFrom<UserLogEntity>())
                {
                    // User log rows are left out as well, so request logging does not fill the
                    // audit table.
                    continue;
                }
                // 保存数据
                var audit = new AuditLogEntity
                {
                    Id = Guid.NewGuid().ToString(),
                    Table_Name = entry.Metadata.GetTableName(),
                    Entity_State = Enum.GetName(entry.State),
                    Original_Value = entry.OriginalValues.ToObject().ToJson(),
                    Current_Value = entry.CurrentValues.ToObject().ToJson(),
                    Current_Action = _currentAction,
                    Is_Enable = true,
                    Is_Delete = false,
                    Create_At = DateTime.Now,
                    Create_By = string.Empty,
                    Update_At = DateTime.Now
                };
                // 添加记录
                audits.Add(audit);
            }
            // 存储数据
            context.Set<AuditLogEntity>().AddRange(audits);
        }
    }
}
