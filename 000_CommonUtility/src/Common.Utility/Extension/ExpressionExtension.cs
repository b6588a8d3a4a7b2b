/*
 * Reads the member name from a lambda body such as e => e.Name, first unwrapping one Convert node
 * so that boxed value-type selectors like e => (object)e.Age also work.
 */
using System.Linq.Expressions;

namespace Common.Utility.Extension
{
    public static class ExpressionExtension
    {
        /// <summary>
        /// 获取属性表达式的成员名称（如 e => e.Name 或 e => (object)e.Age）
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static string GetMemberName(this LambdaExpression expression)
        {
            Expression body = expression.Body;

            if (body is UnaryExpression unary && body.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }

            // Any other body, such as a method call, fails here with an InvalidCastException.
            return ((MemberExpression)body).Member.Name;
        }
    }
}
