/*
 * Runs the MySQL configuration against MariaDB. Reset(DatabaseType.MySql) uses the MariaDB
 * connection string, and the seeded admin's menu tree must then show two roots with four and three
 * children.
 */
using Common.Frame.Enums;
using Common.Frame.Services.Account;
using Xunit;
using static Back.Tests.Frame.FrameDatabase;

namespace Back.Tests.Frame;

[Collection(FrameDatabase.Name)]
public class MariaDbTests
{
    [Fact]
    public async Task MySqlBranch_ResetsAndReadsTheSeededAdminAndMenus()
    {
        using var provider = Reset(DatabaseType.MySql);
        var admin = Get<IUserService>(provider).FirstOrDefault(e => e.Username == "Admin");
        Assert.True(admin.IsSystem);
        var menus = await Get<IPermissionService>(provider).GetPermissionModelsAsync(admin.Id);
        Assert.Equal(new[] { ("系统管理", 4), ("基础管理", 3) }, menus.Select(e => (e.Name, e.Children.Count())));
    }
}
