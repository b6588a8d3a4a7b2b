// Stand-in for the NuGet package AutoMapper.Extensions.ExpressionMapping, which the package source here does not serve.
// It holds only the member that Common.Service's BaseService calls: IMapper.MapExpression<TDestDelegate>(LambdaExpression).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper.Internal;

namespace AutoMapper.Extensions.ExpressionMapping
{
    public static class MapperExtensions
    {
        /// <summary>
        /// Rewrites a lambda over the destination types of the mapper's type maps (the DTOs) into the same lambda
        /// over their source types (the entities), as named by TDestDelegate (Expression&lt;Func&lt;Entity, ...&gt;&gt;).
        /// </summary>
        public static TDestDelegate MapExpression<TDestDelegate>(this IMapper mapper, LambdaExpression expression)
            where TDestDelegate : LambdaExpression
        {
            Type delegateType = typeof(TDestDelegate).GetGenericArguments()[0];
            Type[] parameterTypes = delegateType.GetGenericArguments();
            var parameters = new Dictionary<ParameterExpression, ParameterExpression>();
            for (int i = 0; i < expression.Parameters.Count; i++)
            {
                parameters[expression.Parameters[i]] = Expression.Parameter(parameterTypes[i], expression.Parameters[i].Name);
            }

            Expression body = new MemberMapVisitor(mapper.ConfigurationProvider.Internal(), parameters).Visit(expression.Body);
            return (TDestDelegate)Expression.Lambda(delegateType, body, expression.Parameters.Select(e => parameters[e]));
        }
    }
}
