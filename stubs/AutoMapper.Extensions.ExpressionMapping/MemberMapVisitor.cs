// Part of the stand-in for AutoMapper.Extensions.ExpressionMapping (see MapperExtensions.cs).
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper.Internal;

namespace AutoMapper.Extensions.ExpressionMapping
{
    /// <summary>
    /// Replaces parameters, and each member read on a replaced parameter of another type by the source member
    /// (or the MapFrom expression) that the type map from the new parameter's type to the old one uses for it.
    /// </summary>
    internal class MemberMapVisitor : ExpressionVisitor
    {
        private readonly IGlobalConfiguration _configuration;
        private readonly IDictionary<ParameterExpression, ParameterExpression> _parameters;

        public MemberMapVisitor(IGlobalConfiguration configuration, IDictionary<ParameterExpression, ParameterExpression> parameters)
        {
            _configuration = configuration;
            _parameters = parameters;
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            return _parameters.TryGetValue(node, out ParameterExpression parameter) ? parameter : node;
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            if (node.Expression is not ParameterExpression source
                || !_parameters.TryGetValue(source, out ParameterExpression parameter)
                || parameter.Type == source.Type)
            {
                return base.VisitMember(node);
            }

            TypeMap typeMap = _configuration.FindTypeMapFor(parameter.Type, source.Type);
            PropertyMap propertyMap = typeMap.PropertyMaps.First(e => e.DestinationName == node.Member.Name);

            Expression mapped;
            if (propertyMap.CustomMapExpression != null)
            {
                var custom = new Dictionary<ParameterExpression, ParameterExpression> { [propertyMap.CustomMapExpression.Parameters[0]] = parameter };
                mapped = new MemberMapVisitor(_configuration, custom).Visit(propertyMap.CustomMapExpression.Body);
            }
            else
            {
                mapped = propertyMap.SourceMembers.Aggregate((Expression)parameter, Expression.MakeMemberAccess);
            }

            return mapped.Type == node.Type ? mapped : Expression.Convert(mapped, node.Type);
        }
    }
}
