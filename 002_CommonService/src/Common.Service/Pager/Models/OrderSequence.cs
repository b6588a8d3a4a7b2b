/*
 * Sort direction read by both ordering builders; ASC is the default value.
 */
namespace Common.Service.Pager.Models
{
    public enum OrderSequence
    {
        ASC,
        DESC
    }
}
