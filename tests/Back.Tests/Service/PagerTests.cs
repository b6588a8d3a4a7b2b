/*
 * Tests a helper that filters, sorts and pages queries, both in LINQ over four in-memory items and
 * as SQL text. GetWhere turns conditions that name a field and carry a string value into
 * predicates typed by that field. GetOrder chains sorts, ToPage sorts, counts and slices one page,
 * and SqlHelper wraps a query in the same filters and sorts. The items mix an int, a string, a
 * nullable int and an enum, so each value conversion gets used.
 */
using Common.Service.Pager;
using Common.Service.Pager.Helper;
using Common.Service.Pager.Models;
using Xunit;

namespace Back.Tests.Service;

public class PagerTests
{
    public class Item
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? Score { get; set; }
        public OrderSequence Kind { get; set; }
    }

    /// <summary>
    /// Item 4 has no Score, so each Score comparison below leaves it out. Kind uses the helper's
    /// own enum, which gives the filter an enum-typed field.
    /// </summary>
    private static readonly IQueryable<Item> Items = new List<Item>
    {
        new() { Id = 1, Name = "apple", Score = 10, Kind = OrderSequence.ASC },
        new() { Id = 2, Name = "banana", Score = 20, Kind = OrderSequence.DESC },
        new() { Id = 3, Name = "cherry", Score = 20, Kind = OrderSequence.ASC },
        new() { Id = 4, Name = "date", Score = null, Kind = OrderSequence.DESC },
    }.AsQueryable();

    /// <summary>
    /// Values arrive as strings and are converted to the field's type: "10" becomes a nullable int
    /// and "desc" matches the DESC member whatever its case. A comma splits lists for NotIn and
    /// Between, and Between keeps both ends, so 15,20 keeps both scores of 20.
    /// </summary>
    [Theory]
    [InlineData("Name", WhereOperator.Equal, "banana", new[] { 2 })]
    [InlineData("Name", WhereOperator.NotEqual, "banana", new[] { 1, 3, 4 })]
    [InlineData("Score", WhereOperator.Greater, "10", new[] { 2, 3 })]
    [InlineData("Score", WhereOperator.GreaterEqual, "10", new[] { 1, 2, 3 })]
    [InlineData("Score", WhereOperator.Less, "20", new[] { 1 })]
    [InlineData("Id", WhereOperator.LessEqual, "2", new[] { 1, 2 })]
    [InlineData("Name", WhereOperator.Contains, "an", new[] { 2 })]
    [InlineData("Name", WhereOperator.StartsWith, "ch", new[] { 3 })]
    [InlineData("Name", WhereOperator.EndsWith, "e", new[] { 1, 4 })]
    [InlineData("Kind", WhereOperator.In, "desc", new[] { 2, 4 })]
    [InlineData("Id", WhereOperator.NotIn, "1,4", new[] { 2, 3 })]
    [InlineData("Score", WhereOperator.Between, "15,20", new[] { 2, 3 })]
    public void GetWhere_AppliesEachOperatorWithTheFieldsType(string field, WhereOperator op, string value, int[] expected)
    {
        var result = Items.GetWhere(new[] { new Where { Field = field, Operator = op, Value = value } });

        Assert.Equal(expected, result.Select(e => e.Id));
    }

    [Fact]
    public void GetWhere_JoinsConditionsWithAndOr()
    {
        // The first condition has no Logic. The expected ids 3 and 4 match (Score 20 AND Kind ASC)
        // OR Id 4; grouping the OR first would give only 3.
        var wheres = new List<Where>
        {
            new() { Field = "Score", Operator = WhereOperator.Equal, Value = "20" },
            new() { Field = "Kind", Operator = WhereOperator.Equal, Value = "ASC", Logic = WhereLogic.And },
            new() { Field = "Id", Operator = WhereOperator.Equal, Value = "4", Logic = WhereLogic.Or }
        };

        Assert.Equal(new[] { 3, 4 }, Items.GetWhere(wheres).Select(e => e.Id));
        // A null condition list filters nothing.
        Assert.Equal(4, Items.GetWhere(null).Count());
    }

    [Fact]
    public void GetWhere_BetweenNeedsTwoValues()
    {
        // Between with three values throws rather than using the first two.
        var where = new Where { Field = "Id", Operator = WhereOperator.Between, Value = "1,2,3" };

        Assert.Throws<NotImplementedException>(() => Items.GetWhere(new[] { where }));
    }

    [Fact]
    public void GetOrder_SortsAscDescThenBy()
    {
        // Traced: banana and cherry tie on score 20, and Name descending orders them 3 then 2.
        // Score 10 gives 1, and the null score of 4 comes last.
        var orders = new List<Order>
        {
            new() { Field = "Score", Sequence = OrderSequence.DESC },
            new() { Field = "Name", Sequence = OrderSequence.DESC }
        };

        Assert.Equal(new[] { 3, 2, 1, 4 }, Items.GetOrder(orders).Select(e => e.Id));
        // With no Sequence the sort is ascending and the null score comes first. The tie between 2
        // and 3 keeps their source order.
        Assert.Equal(new[] { 4, 1, 2, 3 }, Items.GetOrder(new[] { new Order { Field = "Score" } }).Select(e => e.Id));
    }

    [Fact]
    public void ToPage_PagesAndFallsBackForBadNumbers()
    {
        // Ids descending give 4, 3, 2, 1, so page 2 of size 3 holds only 1, and 4/3 rounds up to 2
        // pages.
        var page = Items.ToPage(new Page { Number = 2, Size = 3, Order = new List<Order> { new() { Field = "Id", Sequence = OrderSequence.DESC } } });
        Assert.Equal((2, 3, 4, 2), (page.PageNumber, page.PageSize, page.TotalCount, page.PageCount));
        Assert.Equal(new[] { 1 }, page.Data.Select(e => e.Id));

        // Page 0 and size -1 fall back to page 1 of 10, the same defaults a null Page gets.
        var fallback = Items.ToPage(0, -1);
        Assert.Equal((1, 10, 4, 1), (fallback.PageNumber, fallback.PageSize, fallback.TotalCount, fallback.PageCount));
        var none = Items.ToPage(null);
        Assert.Equal((1, 10, 4), (none.PageNumber, none.PageSize, none.Count));

        // An empty source gives zero pages, even when page 3 is asked for.
        var empty = Items.Where(e => e.Id > 9).ToPage(3, 5);
        Assert.Equal((0, 0, 0), (empty.TotalCount, empty.PageCount, empty.Count));
    }

    [Fact]
    public void SqlHelper_WrapsQueryWithWhereAndOrder()
    {
        // ParserWheres wraps the query as a subquery aliased t behind WHERE 1=1 and adds each
        // condition with its logic word, AND when none is set. ParserOrders wraps that again and
        // adds ORDER BY, ASC by default. Quotes inside text are doubled, numbers stay bare, and an
        // already quoted '2' is kept.
        var sql = SqlHelper.ParserOrders(SqlHelper.ParserWheres("SELECT * FROM items", new List<Where>
        {
            new() { Field = "name", Operator = WhereOperator.Contains, Value = "o'k" },
            new() { Field = "score", Operator = WhereOperator.Between, Value = "1,'2'", Logic = WhereLogic.Or },
            new() { Field = "kind", Operator = WhereOperator.NotIn, Value = "a,3" }
        }), new List<Order> { new() { Field = "t.\"id\"" }, new() { Field = "name", Sequence = OrderSequence.DESC } });

        Assert.Equal("SELECT * FROM (SELECT * FROM (SELECT * FROM items) AS t WHERE 1=1 AND name LIKE '%o''k%' OR score BETWEEN 1 AND '2'"
            + " AND kind NOT IN ('a',3)) AS t ORDER BY t.\"id\" ASC,name DESC", sql);
        // An empty condition list leaves the query as it is, unwrapped.
        Assert.Equal("SELECT 1", SqlHelper.ParserWheres("SELECT 1", new List<Where>()));
    }

    [Fact]
    public void SqlHelper_RefusesBadFieldsAndBetweenValues()
    {
        // A field with a semicolon or a space is refused, even an order field that carries its own
        // direction. A Where with no Operator renders as equality.
        Assert.Throws<ArgumentException>(() => SqlHelper.ParseWhereOperator(new Where { Field = "id; DROP TABLE x", Value = "1" }));
        Assert.Throws<ArgumentException>(() => SqlHelper.ParserOrder(new Order { Field = "id desc" }));
        Assert.Throws<NotImplementedException>(() => SqlHelper.ParseWhereOperator(new Where { Field = "id", Operator = WhereOperator.Between, Value = "1" }));
        Assert.Equal("name = 'x''y'", SqlHelper.ParseWhereOperator(new Where { Field = "name", Value = "x'y" }));
    }
}
