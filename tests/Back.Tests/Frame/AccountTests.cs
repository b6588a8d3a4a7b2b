/*
 * Runs the account services against a freshly reset PostgreSQL database. Each test calls Reset,
 * which recreates and seeds the schema, and resolves every service through Get, so each call works
 * in its own scope with its own FrameContext. The tests pin down the seeded admin, menus and
 * dictionaries, and how users are looked up, paged and updated. They also cover how role
 * membership and role permissions are counted, and which permissions a user gets through enabled
 * roles. Sharing the FrameDatabase collection keeps these tests from running alongside other tests
 * that reset the same database.
 */
using Common.Frame.Contexts;
using Common.Frame.Dtos.Account;
using Common.Frame.Entities.Account;
using Common.Frame.Services.Account;
using Common.Frame.Services.Frame;
using Common.Service.Pager.Models;
using Common.Utility.Helper;
using Microsoft.EntityFrameworkCore;
using Xunit;
using static Back.Tests.Frame.FrameDatabase;

namespace Back.Tests.Frame;

[Collection(FrameDatabase.Name)]
public class AccountTests
{
    [Fact]
    public void ResetFrameData_SeedsAdminMenusAndDictionaries()
    {
        using var provider = Reset();
        var context = Get<FrameContext>(provider);

        // Single fails unless Reset left exactly one user, the seeded admin.
        var admin = context.Set<UserEntity>().Single();
        Assert.Equal("Admin", admin.Username);
        // The stored password is the value SecurityHelper.HashMD5 gives for 123456, not the plain
        // text.
        Assert.Equal(SecurityHelper.HashMD5("123456"), admin.Password);
        Assert.True(admin.Is_System);
        // Top-level menus are the rows with no parent, ordered by Sort_Number; Include loads their
        // children for the count check below.
        var menus = context.Set<PermissionEntity>().Include(e => e.Children).Where(e => e.Parent_Id == null).OrderBy(e => e.Sort_Number).ToList();
        Assert.Equal(new[] { "Account", "Frame" }, menus.Select(e => e.Code));
        // Account has four child permissions and Frame has three. The 9 permission DTOs the admin
        // gets in the permission test match these 2 roots plus 4 + 3 children.
        Assert.Equal(new[] { 4, 3 }, menus.Select(e => e.Children.Count));
        var dicts = Get<IDictService>(provider).ToList(e => true);
        Assert.Equal(new[] { "PermissionMethod", "PermissionType", "UserGender" }, dicts.Select(e => e.Code).OrderBy(e => e));
        // The assertion fixes the order in which ToList returns the seeded UserGender items.
        var genders = Get<IDictItemService>(provider).ToList(e => e.DictCode == "UserGender");
        Assert.Equal(new[] { "Unknown", "Male", "Female" }, genders.Select(e => e.Code));
    }

    [Fact]
    public async Task UserService_FindsChecksPagesAndUpdatesListedFields()
    {
        using var provider = Reset();
        var users = Get<IUserService>(provider);
        // Both added users are disabled, and the paging check below depends on that.
        await users.AddAsync(new UserDto { Username = "Disabled", Password = "p", IsEnable = false });
        var lower = new UserDto { Username = "admin", Password = "p", IsEnable = false };
        await users.AddAsync(lower);

        var admin = await users.GetEntityByUsernameAsync("Admin");
        Assert.Equal("Admin", admin.Username);
        // The lookup is case-sensitive: "admin" finds the added lowercase user, not the seeded
        // Admin.
        Assert.Equal(lower.Id, (await users.GetEntityByUsernameAsync("admin")).Id);
        // An underscore is not treated as a single-character wildcard, so Adm_n matches nothing.
        Assert.Null(await users.GetEntityByUsernameAsync("Adm_n"));
        Assert.Null(await users.GetEntityByUsernameAsync("nobody"));
        Assert.True(users.ExistUsername("Admin"));
        Assert.False(await users.ExistUsernameAsync("nobody"));

        // Only the seeded Admin is on the page, so SelectGetPageAsync leaves out the two disabled
        // users added above.
        var page = await users.SelectGetPageAsync(new Page { Number = 1, Size = 10 });
        Assert.Equal("Admin", Assert.Single(page.Data).Username);

        // Each Get opens a new scope, so the read below comes from the database and not from a
        // context that still tracks the entity.
        await Get<IUserService>(provider).PasswordAsync(admin.Id, "changed");
        admin.Name = "Renamed";
        admin.Username = "Other";
        admin.Password = null;
        // admin now carries a new Username and a null Password, yet the stored row keeps Admin and
        // the password set just before. Of these changes, only Name is written.
        await Get<IUserService>(provider).UpdateAsync(admin);
        var stored = Get<IUserService>(provider).FirstOrDefault(admin.Id);
        Assert.Equal("Renamed", stored.Name);
        Assert.Equal("Admin", stored.Username);
        Assert.Equal("changed", stored.Password);
    }

    [Fact]
    public async Task RoleService_AddsRemovesUsersAndSubmitsPermissions()
    {
        using var provider = Reset();
        var admin = Get<IUserService>(provider).FirstOrDefault(e => e.Username == "Admin");
        var role = new RoleDto { Name = "Operator" };
        await Get<IRoleService>(provider).AddAsync(role);

        // Adding a user who is already a member returns 0, so the count reports new links only.
        Assert.Equal(1, await Get<IRoleService>(provider).UserAddAsync(role.Id, new List<UserDto> { admin }));
        Assert.Equal(0, await Get<IRoleService>(provider).UserAddAsync(role.Id, new List<UserDto> { admin }));
        var members = await Get<IRoleService>(provider).UserToPageAsync(role.Id, new Page());
        Assert.Equal(admin.Id, Assert.Single(members.Data).Id);
        Assert.Equal(1, await Get<IRoleService>(provider).UserRemoveAsync(role.Id, new List<UserDto> { admin }));
        Assert.Equal(0, await Get<IRoleService>(provider).UserRemoveAsync(role.Id, new List<UserDto> { admin }));
        // Here one service instance, and so one scope, does both the add and the remove. The
        // removal still reports 1 and leaves the role with no members.
        var roles = Get<IRoleService>(provider);
        await roles.UserAddAsync(role.Id, new List<UserDto> { admin });
        Assert.Equal(1, await roles.UserRemoveAsync(role.Id, new List<UserDto> { admin }));
        Assert.Empty((await roles.UserToPageAsync(role.Id, new Page())).Data);

        var permissions = Get<IPermissionService>(provider).ToList(e => e.Code == "User" || e.Code == "Role");
        // Submitting two permissions to a role that has none returns 2.
        Assert.Equal(2, Get<IRoleService>(provider).PermissionSubmit(role.Id, permissions));
        // The expected 3 is written as 2 + 1: the role already holds two links and one permission
        // is submitted in their place.
        Assert.Equal(2 + 1, await Get<IRoleService>(provider).PermissionSubmitAsync(role.Id, permissions.Take(1).ToList()));
        var tree = await Get<IRoleService>(provider).PermissionGetTreeAsync(role.Id);
        // The node named 系统管理 is the one holding four children. Only the permission kept by the
        // last submit is checked.
        var account = tree.Single(e => e.Name == "系统管理");
        Assert.Equal(new[] { permissions[0].Id }, account.Children.Where(e => e.Checked).Select(e => e.Id));
        // The synchronous tree lists every child under the node, checked or not, so the count
        // stays 4.
        Assert.Equal(4, Get<IRoleService>(provider).PermissionGetTree(role.Id).Single(e => e.Name == "系统管理").Children.Count());

        role.Name = "Renamed";
        role.IsEnable = false;
        // UpdateAsync writes IsEnable along with Name.
        await Get<IRoleService>(provider).UpdateAsync(role);
        var stored = Get<IRoleService>(provider).FirstOrDefault(role.Id);
        Assert.Equal("Renamed", stored.Name);
        Assert.False(stored.IsEnable);
    }

    [Fact]
    public async Task PermissionService_GivesSystemUserAllAndOthersTheirEnabledRoles()
    {
        using var provider = Reset();
        var admin = Get<IUserService>(provider).FirstOrDefault(e => e.Username == "Admin");
        var user = new UserDto { Username = "Clerk", Password = "p" };
        await Get<IUserService>(provider).AddAsync(user);
        var role = new RoleDto { Name = "Clerks" };
        await Get<IRoleService>(provider).AddAsync(role);
        await Get<IRoleService>(provider).UserAddAsync(role.Id, new List<UserDto> { user });
        var userMenu = Get<IPermissionService>(provider).ToList(e => e.Code == "User").Single();
        Get<IRoleService>(provider).PermissionSubmit(role.Id, new List<PermissionDto> { userMenu });
        // The user gets the same User permission through a second role, yet GetPermissionDtos must
        // still return it only once.
        var second = new RoleDto { Name = "Clerks too" };
        await Get<IRoleService>(provider).AddAsync(second);
        await Get<IRoleService>(provider).UserAddAsync(second.Id, new List<UserDto> { user });
        Get<IRoleService>(provider).PermissionSubmit(second.Id, new List<PermissionDto> { userMenu });

        // The admin was given no role in this test, yet receives the full tree of two roots with 4
        // and 3 children.
        var adminTree = Get<IPermissionService>(provider).GetPermissionModels(admin.Id);
        Assert.Equal(new[] { 4, 3 }, adminTree.Select(e => e.Children.Count()));
        Assert.Equal(9, (await Get<IPermissionService>(provider).GetPermissionDtosAsync(admin.Id)).Count());
        Assert.Equal(userMenu.Id, Assert.Single(Get<IPermissionService>(provider).GetPermissionDtos(user.Id)).Id);
        Assert.Equal("Account", userMenu.ParentCode);
        // The user holds only the User permission, so its target passes and the Role target fails.
        Assert.True(await Get<IPermissionService>(provider).CheckTargetAsync(user.Id, "/Account/User/Index/"));
        Assert.False(await Get<IPermissionService>(provider).CheckTargetAsync(user.Id, "/Account/Role/Index/"));
        // GetTargetAsync returns exactly one permission for the target: for the admin through
        // system rights, for the user through a role.
        Assert.Single(await Get<IPermissionService>(provider).GetTargetAsync(admin.Id, "/Account/Role/Index/"));
        Assert.Single(await Get<IPermissionService>(provider).GetTargetAsync(user.Id, "/Account/User/Index/"));
        Assert.Single(await Get<IPermissionService>(provider).GetPermissionDtosAsync(user.Id));

        // With both roles disabled the user keeps no permissions, since only enabled roles count.
        await Get<IRoleService>(provider).DisableAsync(role.Id);
        await Get<IRoleService>(provider).DisableAsync(second.Id);
        Assert.Empty(await Get<IPermissionService>(provider).GetPermissionModelsAsync(user.Id));

        userMenu.Name = "Users";
        userMenu.Code = "Ignored";
        // UpdateAsync stores the new Name but ignores the change to Code.
        await Get<IPermissionService>(provider).UpdateAsync(userMenu);
        var stored = Get<IPermissionService>(provider).FirstOrDefault(userMenu.Id);
        Assert.Equal(("Users", "User"), (stored.Name, stored.Code));
    }
}
