/*
 * Comparison kinds: In, NotIn and Between take comma-separated values, and the three text
 * operators suit strings.
 */
namespace Common.Service.Pager.Models
{
    public enum WhereOperator
    {
        Equal,
        NotEqual,
        Greater,
        GreaterEqual,
        Less,
        LessEqual,
        Contains,
        StartsWith,
        EndsWith,
        In,
        NotIn,
        Between
    }
}
