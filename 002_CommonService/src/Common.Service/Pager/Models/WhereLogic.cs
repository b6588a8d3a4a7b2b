/*
 * How a condition joins the ones before it; And is the default value.
 */
namespace Common.Service.Pager.Models
{
    public enum WhereLogic
    {
        And,
        Or
    }
}
