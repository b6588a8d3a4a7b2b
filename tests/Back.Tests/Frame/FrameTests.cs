/*
 * Exercises the frame services, the shared BaseService operations, soft deletion, the audit
 * interceptor, the unit of work and SqlHelper against the reset PostgreSQL database. Each test
 * starts from Reset and resolves services through Get, so every call runs in a fresh scope and
 * reads what earlier calls saved, not tracked objects. Several expectations rest on seeded rows,
 * such as the three PermissionType dictionary items. Ordering, paging and day-based removal are
 * each checked with values traced in the comments below.
 */
using Common.EntityFramework;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Account;
using Common.Frame.Dtos.Frame;
using Common.Frame.Entities.Account;
using Common.Frame.Entities.Frame;
using Common.Frame.Services.Account;
using Common.Frame.Services.Frame;
using Common.Service.Pager.Helper;
using Common.Service.Pager.Models;
using Microsoft.EntityFrameworkCore;
using Xunit;
using static Back.Tests.Frame.FrameDatabase;

namespace Back.Tests.Frame;

[Collection(FrameDatabase.Name)]
public class FrameTests
{
    [Fact]
    public async Task LogServices_UpdateAndRemoveOnlyOlderRows()
    {
        using var provider = Reset();
        var oldLog = new UserLogDto { Controller = "Home", Action = "Old" };
        var newLog = new UserLogDto { Controller = "Home", Action = "New" };
        await Get<IUserLogService>(provider).AddAsync(new[] { oldLog, newLog });
        // Moves the old log's Create_At ten days back directly through the repository, so the
        // day-based removal has a row old enough to remove.
        await Get<IRepository<FrameContext, UserLogEntity>>(provider).UpdateAsync(e => e.Id == oldLog.Id, e => e.Create_At, DateTime.Now.AddDays(-10));

        newLog.Action = "Renamed";
        newLog.Controller = "Account";
        await Get<IUserLogService>(provider).UpdateAsync(newLog);
        // UpdateAsync writes both Controller and Action for user logs.
        Assert.Equal(("Account", "Renamed"), (Get<IUserLogService>(provider).FirstOrDefault(newLog.Id).Controller, Get<IUserLogService>(provider).FirstOrDefault(newLog.Id).Action));

        // No row is older than 30 days, so 0 rows go. With 5 days, the ten-day-old row is removed
        // and only the new one is left.
        Assert.Equal(0, await Get<IUserLogService>(provider).RemoveDayAsync(30));
        await Get<IUserLogService>(provider).RemoveDayAsync(5);
        Assert.Equal(new[] { newLog.Id }, Get<IUserLogService>(provider).ToList(e => true).Select(e => e.Id));

        var audits = Get<IAuditLogService>(provider);
        // Audit rows already exist at this point, so there is one to update below.
        Assert.NotEmpty(audits.ToList(e => true));
        var audit = audits.ToList(e => true).First();
        audit.TableName = "changed";
        await Get<IAuditLogService>(provider).UpdateAsync(audit);
        Assert.Equal("changed", Get<IAuditLogService>(provider).FirstOrDefault(audit.Id).TableName);
        // Every audit row is less than a day old, so RemoveDayAsync(1) removes none, while
        // RemoveAllAsync removes them all regardless of age.
        Assert.Equal(0, await Get<IAuditLogService>(provider).RemoveDayAsync(1));
        Assert.NotEqual(0, await Get<IAuditLogService>(provider).RemoveAllAsync());
        Assert.Empty(Get<IAuditLogService>(provider).ToList(e => true));
    }

    [Fact]
    public async Task ConfigDictAndDictItems_CrudAndItemsOrderedWithDictCode()
    {
        using var provider = Reset();
        var config = new ConfigDto { Key = "Theme", Value = "Dark" };
        Assert.NotEqual(0, await Get<IConfigService>(provider).AddAsync(config));
        config.Value = "Light";
        await Get<IConfigService>(provider).UpdateAsync(config);
        Assert.Equal("Light", Get<IConfigService>(provider).FirstOrDefault(e => e.Key == "Theme").Value);
        await Get<IConfigService>(provider).RemoveAsync(config.Id);
        Assert.False(Get<IConfigService>(provider).Any(e => e.Key == "Theme"));

        var dict = Get<IDictService>(provider).FirstOrDefault(e => e.Code == "PermissionType");
        var items = Get<IDictItemService>(provider);
        // SortNumber 0 places the new item ahead of the two seeded PermissionType items.
        await items.AddAsync(new DictItemDto { DictId = dict.Id, Code = "Api", Name = "接口", SortNumber = 0 });
        // Three items with a page size of 2 give TotalCount 3 and PageCount 2 (3 / 2 rounded up).
        // The first page, ordered by SortNumber, holds Api and Menu.
        var page = await Get<IDictItemService>(provider).ToPageAsync(dict.Id, new Page { Number = 1, Size = 2, Order = new List<Order> { new() { Field = "SortNumber" } } });
        Assert.Equal((3, 2), (page.TotalCount, page.PageCount));
        Assert.Equal(new[] { "Api", "Menu" }, page.Data.Select(e => e.Code));
        // DictCode is filled in on each item from its dictionary.
        Assert.All(page.Data, e => Assert.Equal("PermissionType", e.DictCode));
        // ToList returns the same SortNumber order, with Button last.
        Assert.Equal(new[] { "Api", "Menu", "Button" }, Get<IDictItemService>(provider).ToList(e => e.DictId == dict.Id).Select(e => e.Code));
        var button = await Get<IDictItemService>(provider).FirstOrDefaultAsync(e => e.Code == "Button");
        Assert.Equal("PermissionType", button.DictCode);
        button.Name = "按钮2";
        button.SortNumber = 9;
        // Name is stored but SortNumber is not: the row keeps 2 despite the 9 sent.
        await Get<IDictItemService>(provider).UpdateAsync(button);
        var stored = Get<IDictItemService>(provider).FirstOrDefault(e => e.Code == "Button");
        Assert.Equal(("按钮2", 2), (stored.Name, stored.SortNumber));

        dict.Name = "类型";
        await Get<IDictService>(provider).UpdateAsync(dict);
        Assert.Equal("类型", (await Get<IDictService>(provider).FirstOrDefaultAsync(dict.Id)).Name);
    }

    [Fact]
    public async Task BaseService_AddsUpdatesRemovesEnablesAndPages()
    {
        using var provider = Reset();
        // Keys K1 to K5 get Values 5 down to 1, so K1 holds "5" and K5 holds "1".
        var configs = Enumerable.Range(1, 5).Select(i => new ConfigDto { Key = $"K{i}", Value = $"{6 - i}" }).ToList();
        Get<IConfigService>(provider).Add(configs.Take(4));
        // A null id makes Submit add the DTO; with an id, as below, Submit updates that row.
        Get<IConfigService>(provider).Submit(null, configs[4]);
        var stored = Get<IConfigService>(provider).FirstOrDefault(configs[4].Id);
        Assert.NotEqual(default, stored.CreateAt);

        configs[0].Value = "changed";
        Get<IConfigService>(provider).Submit(configs[0].Id, configs[0]);
        stored = Get<IConfigService>(provider).FirstOrDefault(configs[0].Id);
        Assert.Equal("changed", stored.Value);
        // UpdateAt is set on update and must come after CreateAt.
        Assert.True(stored.UpdateAt > stored.CreateAt);
        configs[1].Value = "a";
        configs[2].Value = "b";
        // The selector limits the update to Value for K2 and K3.
        await Get<IConfigService>(provider).UpdateAsync(configs.Skip(1).Take(2), e => e.Value);
        Assert.Equal(new[] { "a", "b" }, Get<IConfigService>(provider).ToList(e => e.Key == "K2" || e.Key == "K3").OrderBy(e => e.Key).Select(e => e.Value));

        // Disabling K1 and K2 leaves three enabled rows; EnableAsync then turns K1 back on by
        // predicate.
        Assert.NotEqual(0, Get<IConfigService>(provider).Disable(new List<string> { configs[0].Id, configs[1].Id }));
        Assert.Equal(3, (await Get<IConfigService>(provider).ToListAsync(e => e.IsEnable)).Count);
        await Get<IConfigService>(provider).EnableAsync(e => e.Key == "K1");
        Assert.True(Get<IConfigService>(provider).FirstOrDefault(configs[0].Id).IsEnable);

        // Values are now K1 changed, K2 a, K3 b, K4 2 and K5 1. Sorted descending they run
        // changed, b, a, 2, 1, so page 2 of size 2 holds K2 and K4, and five matches make three
        // pages. K2 is still disabled here, yet paging counts it.
        var page = new Page
        {
            Number = 2,
            Size = 2,
            Where = new List<Where> { new() { Field = "Key", Operator = WhereOperator.StartsWith, Value = "K" } },
            Order = new List<Order> { new() { Field = "Value", Sequence = OrderSequence.DESC } }
        };
        var result = Get<IConfigService>(provider).ToPage(page);
        Assert.Equal((5, 3), (result.TotalCount, result.PageCount));
        Assert.Equal(new[] { "K2", "K4" }, result.Data.Select(e => e.Key));
        // GetPageAsync returns all five filtered rows rather than only the two-row page.
        Assert.Equal(5, (await Get<IConfigService>(provider).GetPageAsync(page)).Count);

        // Rows go by predicate (K2), by id list (K3 and K4) and by DTO (K5), which leaves only K1.
        Assert.NotEqual(0, Get<IConfigService>(provider).Remove(e => e.Value == "a"));
        await Get<IConfigService>(provider).RemoveAsync(new List<string> { configs[2].Id, configs[3].Id });
        Get<IConfigService>(provider).Remove(Get<IConfigService>(provider).FirstOrDefault(configs[4].Id));
        Assert.Equal(new[] { "K1" }, Get<IConfigService>(provider).ToList(e => true).Select(e => e.Key));
    }

    [Fact]
    public async Task SoftDeletedRows_AreHiddenFromQueries()
    {
        using var provider = Reset();
        // A DTO marked IsDelete is saved but hidden by the query filter; only IgnoreQueryFilters
        // sees the row.
        var config = new ConfigDto { Key = "Hidden", Value = "1", IsDelete = true };
        await Get<IConfigService>(provider).AddAsync(config);

        Assert.Null(Get<IConfigService>(provider).FirstOrDefault(config.Id));
        Assert.False(await Get<IConfigService>(provider).AnyAsync(e => e.Key == "Hidden"));
        Assert.Equal(1, Get<FrameContext>(provider).Set<ConfigEntity>().IgnoreQueryFilters().Count(e => e.Key == "Hidden"));
    }

    [Fact]
    public async Task AuditInterceptor_WritesOneRowPerChangeButNotForLogs()
    {
        using var provider = Reset();
        // Clearing the audit table first means the rows checked below come only from this test's
        // changes.
        Get<FrameContext>(provider).Set<AuditLogEntity>().ExecuteDelete();
        var config = new ConfigDto { Key = "Audited", Value = "1" };
        await Get<IConfigService>(provider).AddAsync(config);
        config.Value = "2";
        await Get<IConfigService>(provider).UpdateAsync(config);
        // Adding a user log writes no audit row, so only the add and the update of the config
        // appear.
        await Get<IUserLogService>(provider).AddAsync(new UserLogDto { Action = "NotAudited" });

        var audits = Get<FrameContext>(provider).Set<AuditLogEntity>().OrderBy(e => e.Create_At).ToList();
        Assert.Equal(new[] { "Added", "Modified" }, audits.Select(e => e.Entity_State));
        Assert.All(audits, e => Assert.Equal("frame_config", e.Table_Name));
        // Current_Value holds the row's values as JSON text after each change.
        Assert.Contains("\"Value\":\"1\"", audits[0].Current_Value);
        Assert.Contains("\"Value\":\"2\"", audits[1].Current_Value);
    }

    [Fact]
    public async Task UnitOfWork_RollbackLeavesNoRowAndCommitKeepsIt()
    {
        using var provider = Reset();
        var unitOfWork = Get<IUnitOfWork<FrameContext>>(provider);
        unitOfWork.Begin();
        // The add goes through the repository inside a transaction; after Rollback a fresh scope
        // must find no r1 row.
        unitOfWork.GetRepository<RoleEntity>().Add(new RoleEntity { Id = "r1", Name = "Rolled back" });
        unitOfWork.Rollback();
        Assert.False(Get<IRoleService>(provider).Any(e => e.Id == "r1"));

        unitOfWork = Get<IUnitOfWork<FrameContext>>(provider);
        unitOfWork.Begin();
        // Set<T>() is a second way into the same transaction, and Commit keeps r2.
        unitOfWork.Set<RoleEntity>().Add(new RoleEntity { Id = "r2", Name = "Committed" });
        unitOfWork.Commit();
        Assert.True(Get<IRoleService>(provider).Any(e => e.Id == "r2"));

        unitOfWork = Get<IUnitOfWork<FrameContext>>(provider);
        unitOfWork.Begin();
        // A token that is already cancelled makes RollbackAsync throw; ThrowsAny also accepts the
        // derived TaskCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => unitOfWork.RollbackAsync(new CancellationToken(true)));
    }

    [Fact]
    public void SqlHelperQuery_RunsThroughFromSqlRaw()
    {
        using var provider = Reset();
        // ParserWheres turns the Where list into SQL text over the raw table. The In filter on
        // "none" matches no parent_id, so the query returns nothing.
        var sql = SqlHelper.ParserWheres("SELECT * FROM account_permission", new List<Where>
        {
            new() { Field = "type", Operator = WhereOperator.Equal, Value = "Menu" },
            new() { Field = "parent_id", Operator = WhereOperator.In, Value = "none" , Logic = WhereLogic.And }
        });
        Assert.Empty(Get<IRepository<FrameContext, PermissionEntity>>(provider).FromSqlRaw(sql).ToList());

        // ParserOrders appends the ordering: the codes User, Role and Dict, sorted descending by
        // code, come back as User, Role, Dict.
        sql = SqlHelper.ParserOrders(SqlHelper.ParserWheres("SELECT * FROM account_permission", new List<Where>
        {
            new() { Field = "code", Operator = WhereOperator.In, Value = "User,Role,Dict" }
        }), new List<Order> { new() { Field = "code", Sequence = OrderSequence.DESC } });
        // Entity Framework applies the model's query filters on top of FromSqlRaw results unless
        // IgnoreQueryFilters is called.
        var codes = Get<IRepository<FrameContext, PermissionEntity>>(provider).FromSqlRaw(sql).IgnoreQueryFilters().ToList().Select(e => e.Code);
        Assert.Equal(new[] { "User", "Role", "Dict" }, codes);
    }
}
