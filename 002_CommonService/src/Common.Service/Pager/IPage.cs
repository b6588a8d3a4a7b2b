/*
 * Read-only view of one result page; TotalCount is the only member settable through it.
 */
using System.Collections.Generic;

namespace Common.Service.Pager
{
    public interface IPage<out T>
    {
        IReadOnlyList<T> Data { get; }

        int Count { get; }

        int PageNumber { get; }

        int PageSize { get; }

        int TotalCount { get; set; }

        int PageCount { get; }
    }
}
