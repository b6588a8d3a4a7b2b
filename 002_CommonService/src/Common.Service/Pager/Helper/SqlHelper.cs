/*
 * Builds SQL text from Where and Order lists for raw queries. Each non-empty list wraps the given
 * query as a subquery aliased t and appends a WHERE or ORDER BY clause, with conditions folded
 * onto 1=1 in list order. Field names pass through CheckField, and values become literals through
 * ToLiteral or EscapeQuotes. Everything therefore ends up inline in the statement text rather than
 * as parameters.
 */
using Common.Service.Pager.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;


namespace Common.Service.Pager.Helper
{
    public static class SqlHelper
    {
        /// <summary>
        /// Allows only word characters, dots and double quotes, so names like t."Name" pass. A
        /// space, comma or semicolon makes CheckField throw, and an empty name also matches.
        /// </summary>
        private static readonly Regex FieldPattern = new Regex(@"^[\w.""]*$");

        public static string ParserWheres(string query, IEnumerable<Where> wheres)
        {
            if (wheres == null || wheres.Count() == 0)
            {
                return query;
            }

            string whereSql = ParserWheres(wheres);

            // Wrapping lets the caller's query be any SELECT. Applying where and then order nests
            // it twice, with the filtered query becoming the inner t of the ordered one.
            query = $@"SELECT * FROM ({query}) AS t {whereSql}";

            return query;
        }

        public static string ParserWheres(IEnumerable<Where> wheres)
        {
            string result = ParseWhereLogic(wheres);

            string whereSql = "WHERE " + result;

            return whereSql;
        }

        public static string ParseWhereLogic(IEnumerable<Where> wheres)
        {
            // 1=1 is always true, so conditions can be appended uniformly:
            // [{And,age,Greater,"18"}] gives WHERE 1=1 AND age > 18.
            string result = "1=1";

            foreach (Where where in wheres)
            {
                switch (where.Logic)
                {
                    case WhereLogic.And:
                        result += $" AND {ParseWhereOperator(where)}";
                        break;
                    case WhereLogic.Or:
                        result += $" OR {ParseWhereOperator(where)}";
                        break;
                }
            }

            return result;
        }

        public static string ParseWhereOperator(Where where)
        {
            string field = CheckField(where.Field);

            switch (where.Operator)
            {
                case WhereOperator.Equal:
                    return $"{field} = {ToLiteral(where.Value)}";
                case WhereOperator.NotEqual:
                    return $"{field} != {ToLiteral(where.Value)}";
                case WhereOperator.Greater:
                    return $"{field} > {ToLiteral(where.Value)}";
                case WhereOperator.GreaterEqual:
                    return $"{field} >= {ToLiteral(where.Value)}";
                case WhereOperator.Less:
                    return $"{field} < {ToLiteral(where.Value)}";
                case WhereOperator.LessEqual:
                    return $"{field} <= {ToLiteral(where.Value)}";
                case WhereOperator.Contains:
                    // LIKE patterns only double single quotes and skip ToLiteral, so numbers are
                    // matched as text inside the quotes.
                    return $"{field} LIKE '%{EscapeQuotes(where.Value)}%'";
                case WhereOperator.StartsWith:
                    return $"{field} LIKE '{EscapeQuotes(where.Value)}%'";
                case WhereOperator.EndsWith:
                    return $"{field} LIKE '%{EscapeQuotes(where.Value)}'";
                case WhereOperator.In:
                    return $"{field} IN ({ToLiterals(where.Value)})";
                case WhereOperator.NotIn:
                    return $"{field} NOT IN ({ToLiterals(where.Value)})";
                case WhereOperator.Between:
                    // Between splits on the comma and needs exactly two parts, so "1,10" gives age
                    // BETWEEN 1 AND 10. Other counts throw NotImplementedException.
                    var values = where.Value.Split(',');

                    if (values.Length != 2)
                    {
                        throw new NotImplementedException("Between参数错误");
                    }

                    return $"{field} BETWEEN {ToLiteral(values[0])} AND {ToLiteral(values[1])}";
                default:
                    throw new NotImplementedException("不支持此操作");
            }
        }

        public static string ParserOrders(string query, IEnumerable<Order> orders)
        {
            if (orders == null || orders.Count() == 0)
            {
                return query;
            }

            string orderSql = ParserOrders(orders);

            query = $@"SELECT * FROM ({query}) AS t {orderSql}";

            return query;
        }

        public static string ParserOrders(IEnumerable<Order> orders)
        {
            // Orders are joined with commas in list order, for example ORDER BY name ASC,age DESC.
            string orderSql = string.Join(',', orders.Select(e => ParserOrder(e)));

            string order = "ORDER BY " + orderSql;

            return order;
        }

        public static string ParserOrder(Order order)
        {
            string field = CheckField(order.Field);

            switch (order.Sequence)
            {
                case OrderSequence.ASC:
                    return $"{field} ASC";
                case OrderSequence.DESC:
                    return $"{field} DESC";
                default:
                    throw new NotImplementedException("不支持此操作");
            }
        }

        private static string CheckField(string field)
        {
            // A null name skips the check and is returned as null.
            if (field != null && !FieldPattern.IsMatch(field))
            {
                throw new ArgumentException("Invalid field name", nameof(field));
            }

            return field;
        }

        private static string EscapeQuotes(string value)
        {
            return value?.Replace("'", "''");
        }

        private static string ToLiteral(string value)
        {
            if (value == null)
            {
                return value;
            }

            string text = value.Trim();

            // Text that parses as an invariant decimal, such as "12.5", "-3" or "1e3", is emitted
            // bare without quotes.
            if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                return text;
            }

            // Otherwise one pair of surrounding quotes is removed and inner quotes are doubled:
            // 'abc' stays 'abc', and O'Brien becomes 'O''Brien'.
            if (text.Length >= 2 && text.StartsWith("'") && text.EndsWith("'"))
            {
                text = text.Substring(1, text.Length - 2);
            }

            return "'" + text.Replace("'", "''") + "'";
        }

        private static string ToLiterals(string value)
        {
            // Each comma part is converted on its own and trimmed by ToLiteral, so "1, x" gives
            // 1,'x'.
            return value == null ? value : string.Join(",", value.Split(',').Select(ToLiteral));
        }
    }
}
