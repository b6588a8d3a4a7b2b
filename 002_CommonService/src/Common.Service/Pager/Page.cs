/*
 * Holds one page of results with guarded defaults. The setters ignore null data and non-positive
 * numbers, so the values stay at an empty array, page 1, size 10 and a total of 0. PageCount is
 * derived from TotalCount and PageSize.
 */
using System;
using System.Collections.Generic;

namespace Common.Service.Pager
{
    public class Page<T> : IPage<T>
    {
        private IReadOnlyList<T> _data = Array.Empty<T>();
        public IReadOnlyList<T> Data
        {
            get => _data;
            set
            {
                if (value != null)
                {
                    _data = value;
                }
            }
        }

        private int _pageNumber = 1;
        public int PageNumber
        {
            get => _pageNumber;
            set
            {
                if (value > 0)
                {
                    _pageNumber = value;
                }
            }
        }

        private int _pageSize = 10;
        public int PageSize
        {
            get => _pageSize;
            set
            {
                if (value > 0)
                {
                    _pageSize = value;
                }
            }
        }

        private int _totalCount = 0;
        public int TotalCount
        {
            get => _totalCount;
            set
            {
                if (value > 0)
                {
                    _totalCount = value;
                }
            }
        }

        /// <summary>
        /// Ceiling division: 25 items at size 10 gives (25 + 9) / 10 = 3 pages, and 0 items gives
        /// 0. PageSize is always positive, so there is no division by zero.
        /// </summary>
        public int PageCount => (this._totalCount + PageSize - 1) / PageSize;

        public T this[int index] => Data[index];

        public int Count => Data.Count;

        public Page() : base() { }


        /// <summary>
        /// One shared instance holding the defaults.
        /// </summary>
        public static readonly IPage<T> Empty = new Page<T>();
    }
}
