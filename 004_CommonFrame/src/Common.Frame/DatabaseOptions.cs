/*
 * Holds the settings that AddFrameService reads to configure FrameContext: the database provider,
 * its connection string, a logging flag and the EF Core interceptors, which start with one
 * AuditInterceptor.
 */
using Common.Frame.Enums;
using Common.Frame.Interceptors;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Common.Frame;

public class DatabaseOptions
{
    /// <summary>数据库类型</summary>
    public DatabaseType DatabaseType { get; set; }

    /// <summary>启用日志</summary>
    public bool IsEnableLog { get; set; }

    /// <summary>连接字符串</summary>
    public string ConnectionString { get; set; }

    /// <summary>拦截器</summary>
    public IList<IInterceptor> Interceptors { get; set; } = new List<IInterceptor>
    {
        new AuditInterceptor()
    };
}
