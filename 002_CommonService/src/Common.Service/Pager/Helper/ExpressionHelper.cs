/*
 * Turns Where and Order lists into LINQ expression trees over T so a provider such as Entity
 * Framework can translate the filters and sorting. ParserWheres folds the conditions left to right
 * into one boolean body through ParseWhereLogic and ParseWhereOperator, with In, NotIn and Between
 * handled by their own builders. It then binds that body to the shared Parameter as a lambda.
 * ParserOrders builds one object-returning key selector per Order and chains OrderBy or ThenBy
 * calls in list order. Field names must match properties of T, and string values are converted to
 * each property's type before comparison.
 */
using Common.Service.Pager.Models;
using Common.Utility.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;


namespace Common.Service.Pager.Helper
{
    /// <summary>
    /// Entity and Parameter exist once per closed T, and every fragment here is built on that same
    /// Parameter, which is why the fragments can be combined and wrapped in one lambda.
    /// </summary>
    public static class ExpressionHelper<T>
    {
        /// <summary>
        /// 表达式的实体
        /// </summary>
        public static Type Entity { get; } = typeof(T);

        /// <summary>
        /// 表达式的参数
        /// </summary>
        public static ParameterExpression Parameter { get; } = Expression.Parameter(Entity);

        /// <summary>
        /// 解析IEnumerable<Where>后查询
        /// </summary>
        /// <param name="query"></param>
        /// <param name="wheres"></param>
        /// <returns></returns>
        public static IQueryable<T> ParserWheres(IQueryable<T> query, IEnumerable<Where> wheres)
        {
            // A null or empty list leaves the query untouched, so no Where call is added.
            if (wheres == null || wheres.Count() == 0)
            {
                return query;
            }

            Expression<Func<T, bool>> exp = ParserWheres(wheres);

            return query.Where(exp);
        }

        /// <summary>
        /// 解析IEnumerable<Where>
        /// </summary>
        /// <param name="wheres"></param>
        /// <returns></returns>
        public static Expression<Func<T, bool>> ParserWheres(IEnumerable<Where> wheres)
        {
            Expression result = ParseWhereLogic(wheres);
            // The body references Parameter, so the lambda must declare that same instance as its
            // argument.
            var lambda = Expression.Lambda<Func<T, bool>>(result, Parameter);

            return lambda;
        }

        //解析Where的逻辑内置
        public static Expression ParseWhereLogic(IEnumerable<Where> wheres)
        {
            // The fold starts from true and adds each condition with its own Logic, with no
            // grouping: [{And,Age,Greater,"18"},{And,Name,Equal,"Tom"}] becomes true && Age > 18
            // && Name == "Tom".
            Expression result = Expression.Constant(true, typeof(bool));

            foreach (Where where in wheres)
            {
                switch (where.Logic)
                {
                    case WhereLogic.And:
                        result = Expression.AndAlso(result, ParseWhereOperator(where));
                        break;
                    case WhereLogic.Or:
                        result = Expression.OrElse(result, ParseWhereOperator(where));
                        break;
                }
            }

            return result;
        }

        //解析Where的条件
        public static Expression ParseWhereOperator(Where where)
        {
            Expression exp;

            if (where.Operator == WhereOperator.In)
            {
                exp = ParseWhereOperatorIn(where);
            }
            else if (where.Operator == WhereOperator.NotIn)
            {
                exp = ParseWhereOperatorNotIn(where);
            }
            else if (where.Operator == WhereOperator.Between)
            {
                exp = ParseWhereOperatorBetween(where);
            }
            else
            {
                //解析筛选的字段
                Expression property = Expression.Property(Parameter, where.Field);

                //格式化值的类型与字段一致
                Expression value = Expression.Constant(where.Value.ChangeType(property.Type));
                // Expression.Constant types a constant by the value's runtime type, which for a
                // nullable property is the underlying type. This Convert gives both sides of the
                // comparison the property's exact type, as the binary Expression methods require.
                value = Expression.Convert(value, property.Type);

                switch (where.Operator)
                {
                    case WhereOperator.Equal:
                        exp = Expression.Equal(property, value);
                        break;
                    case WhereOperator.NotEqual:
                        exp = Expression.NotEqual(property, value);
                        break;
                    case WhereOperator.Greater:
                        exp = Expression.GreaterThan(property, value);
                        break;
                    case WhereOperator.GreaterEqual:
                        exp = Expression.GreaterThanOrEqual(property, value); ;
                        break;
                    case WhereOperator.Less:
                        exp = Expression.LessThan(property, value);
                        break;
                    case WhereOperator.LessEqual:
                        exp = Expression.LessThanOrEqual(property, value);
                        break;
                    case WhereOperator.Contains:
                        // The three text operators call string methods on the property, so they
                        // only fit string properties.
                        exp = Expression.Call(property, typeof(string).GetMethod("Contains", new[] { typeof(string) }), value);
                        break;
                    case WhereOperator.StartsWith:
                        exp = Expression.Call(property, typeof(string).GetMethod("StartsWith", new[] { typeof(string) }), value);
                        break;
                    case WhereOperator.EndsWith:
                        exp = Expression.Call(property, typeof(string).GetMethod("EndsWith", new[] { typeof(string) }), value);
                        break;
                    default:
                        // Any other operator value, such as an undefined enum number read from
                        // input, ends in NotImplementedException.
                        throw new NotImplementedException("不支持此操作");
                }
            }

            return exp;
        }

        //解析Where的条件In
        public static Expression ParseWhereOperatorIn(Where where)
        {
            Expression property = Expression.Property(Parameter, where.Field);

            // The In chain starts from false and ORs one equality per value: "1,2,3" gives false
            // || p == 1 || p == 2 || p == 3.
            Expression result = Expression.Constant(false, typeof(bool));

            // Parts are not trimmed, and a null Value throws NullReferenceException here.
            var values = where.Value.Split(',');

            foreach (var v in values)
            {
                Expression value = Expression.Constant(v.ChangeType(property.Type));
                value = Expression.Convert(value, property.Type);

                Expression equal = Expression.Equal(property, value);

                result = Expression.OrElse(result, equal);
            }

            return result;
        }

        //解析Where条件NotIn
        public static Expression ParseWhereOperatorNotIn(Where where)
        {
            // NotIn negates the whole In chain, so "1,2" becomes !(false || p == 1 || p == 2).
            return Expression.Not(ParseWhereOperatorIn(where));
        }

        //解析Where条件Between
        public static Expression ParseWhereOperatorBetween(Where where)
        {
            Expression property = Expression.Property(Parameter, where.Field);

            var values = where.Value.Split(',');

            // Between needs exactly two comma parts and is inclusive at both ends, so "1,10" gives
            // p >= 1 && p <= 10. Any other count throws NotImplementedException.
            if (values.Length != 2)
            {
                throw new NotImplementedException("Between参数错误");
            }

            Expression value = Expression.Constant(values[0].ChangeType(property.Type));
            value = Expression.Convert(value, property.Type);

            Expression ge = Expression.GreaterThanOrEqual(property, value);

            Expression value2 = Expression.Constant(values[1].ChangeType(property.Type));
            value2 = Expression.Convert(value2, property.Type);

            Expression le = Expression.LessThanOrEqual(property, value2);

            return Expression.AndAlso(ge, le);
        }

        //解析IEnumerable<Order>
        public static IQueryable<T> ParserOrders(IQueryable<T> query, IEnumerable<Order> orders)
        {
            if (orders == null || orders.Count() == 0)
            {
                return query;
            }

            foreach (Order order in orders)
            {
                Expression<Func<T, object>> expression = ParserOrderField(order);

                if (order.Sequence == OrderSequence.ASC)
                {
                    // The second and later Orders, and any query that arrived already sorted, end
                    // in an ordering call typed IOrderedQueryable, so ThenBy keeps earlier keys
                    // instead of replacing them. For example, [{Name,ASC},{Age,DESC}] yields
                    // OrderBy(Name).ThenByDescending(Age).
                    if (query.Expression.NodeType == ExpressionType.Call && typeof(IOrderedQueryable<T>).IsAssignableFrom(query.Expression.Type))
                    {
                        query = (query as IOrderedQueryable<T>).ThenBy(expression);
                    }
                    else
                    {
                        query = query.OrderBy(expression);
                    }
                }
                else
                {
                    if (query.Expression.NodeType == ExpressionType.Call && typeof(IOrderedQueryable<T>).IsAssignableFrom(query.Expression.Type))
                    {
                        query = (query as IOrderedQueryable<T>).ThenByDescending(expression);
                    }
                    else
                    {
                        query = query.OrderByDescending(expression);
                    }
                }
            }

            return query;
        }

        //解析Order的条件
        public static Expression<Func<T, object>> ParserOrderField(Order order)
        {
            Expression property = Expression.Property(Parameter, order.Field);

            // Boxing to object lets one Func<T, object> selector type serve properties of any
            // type.
            Expression convert = Expression.Convert(property, typeof(object));

            return Expression.Lambda<Func<T, object>>(convert, Parameter);
        }
    }
}
