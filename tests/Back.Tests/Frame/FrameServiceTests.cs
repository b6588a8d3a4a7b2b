/*
 * Checks that AddFrameService picks the Entity Framework provider named by DatabaseType and
 * registers the audit interceptor, unit of work, repositories and frame services. It also checks
 * that an unknown DatabaseType fails only when FrameContext is resolved. No query runs in these
 * tests.
 */
using Common.EntityFramework;
using Common.Frame;
using Common.Frame.Contexts;
using Common.Frame.Enums;
using Common.Frame.Interceptors;
using Common.Frame.Services.Account;
using Common.Frame.Services.Frame;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Back.Tests.Frame;

public class FrameServiceTests
{
    [Theory]
    [InlineData(DatabaseType.SqlServer, "Microsoft.EntityFrameworkCore.SqlServer")]
    [InlineData(DatabaseType.MySql, "Pomelo.EntityFrameworkCore.MySql")]
    [InlineData(DatabaseType.PostgreSql, "Npgsql.EntityFrameworkCore.PostgreSQL")]
    [InlineData(DatabaseType.SQLite, "Microsoft.EntityFrameworkCore.Sqlite")]
    public void AddFrameService_SetsProviderAndResolvesServices(DatabaseType databaseType, string providerName)
    {
        var services = new ServiceCollection();
        services.AddFrameService(o => { o.DatabaseType = databaseType; o.ConnectionString = "Server=localhost;Database=frame;User Id=u;Password=p"; });
        using var provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();
        var sp = scope.ServiceProvider;

        var context = sp.GetRequiredService<FrameContext>();
        Assert.Equal(providerName, context.Database.ProviderName);
        // Interceptors added to the options are held by the core options extension, which is where
        // AuditInterceptor must appear.
        var interceptors = context.GetService<IDbContextOptions>().FindExtension<CoreOptionsExtension>().Interceptors;
        Assert.Contains(interceptors, e => e is AuditInterceptor);
        Assert.NotNull(sp.GetRequiredService<IUnitOfWork<FrameContext>>());
        Assert.NotNull(sp.GetRequiredService<IRepository<FrameContext, Common.Frame.Entities.Account.UserEntity>>());
        // Every frame service must resolve from the scope, not only the context.
        foreach (var type in new[] { typeof(IUserService), typeof(IRoleService), typeof(IPermissionService), typeof(IUserLogService),
                     typeof(IAuditLogService), typeof(IConfigService), typeof(IDictService), typeof(IDictItemService) })
        {
            Assert.NotNull(sp.GetRequiredService(type));
        }
    }

    [Fact]
    public void AddFrameService_UnknownDatabaseType_Throws()
    {
        var services = new ServiceCollection();
        // 99 is outside the named DatabaseType values, yet both registration and
        // BuildServiceProvider still succeed.
        services.AddFrameService(o => { o.DatabaseType = (DatabaseType)99; o.ConnectionString = "x"; });
        using var provider = services.BuildServiceProvider();

        // The failure comes only when FrameContext is built, and it carries this exact message.
        var error = Assert.ThrowsAny<Exception>(() => provider.GetRequiredService<FrameContext>());
        Assert.Equal("暂不支持数据库", error.Message);
    }
}
