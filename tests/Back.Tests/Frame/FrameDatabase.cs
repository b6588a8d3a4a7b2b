using Common.Frame;
using Common.Frame.Enums;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Back.Tests.Frame;

/// <summary>
/// Tests that reset the PostgreSQL database share this collection, so they never run in parallel.
/// The connection strings come from FRAME_TEST_CONNECTION (PostgreSQL) and FRAME_MYSQL_TEST_CONNECTION (MariaDB), with localhost defaults.
/// </summary>
[CollectionDefinition(Name)]
public class FrameDatabase
{
    /// <summary>
    /// [Collection] on each test class must use this same name, or those tests may run in parallel.
    /// </summary>
    public const string Name = "FrameDatabase";

    /// <summary>
    /// The environment variable wins; the localhost default applies only when it is unset.
    /// </summary>
    public static readonly string ConnectionString = Environment.GetEnvironmentVariable("FRAME_TEST_CONNECTION")
        ?? "Host=localhost;Port=5432;Database=frame_test;Username=postgres;Password=postgres";

    public static readonly string MySqlConnectionString = Environment.GetEnvironmentVariable("FRAME_MYSQL_TEST_CONNECTION")
        ?? "Server=localhost;Port=3306;Database=frame_test;User=frame;Password=frame";

    /// <summary> Recreates and seeds the schema, then returns the provider. </summary>
    public static ServiceProvider Reset(DatabaseType databaseType = DatabaseType.PostgreSql)
    {
        var services = new ServiceCollection();
        services.AddFrameService(o =>
        {
            o.DatabaseType = databaseType;
            // Only MySql gets the MariaDB string. Every other type gets the PostgreSQL one.
            o.ConnectionString = databaseType == DatabaseType.MySql ? MySqlConnectionString : ConnectionString;
        });
        services.ResetFrameData();
        return services.BuildServiceProvider();
    }

    /// <summary> Resolves T in a new scope (a new FrameContext). </summary>
    public static T Get<T>(IServiceProvider provider) where T : notnull
        => provider.CreateScope().ServiceProvider.GetRequiredService<T>();
}
