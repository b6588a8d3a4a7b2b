using System.Collections.Generic;


namespace Common.Service.Pager.Models
{
    /// <summary>
    /// Paging request. A Number or Size of zero or less falls back to page 1 and size 10 in ToPage;
    /// PageExtension never reads Search or Count.
    /// </summary>
    public class Page
    {
        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string Search { get; set; }

        /// <summary>
        /// 筛选条件
        /// </summary>
        public List<Where> Where { get; set; }

        /// <summary>
        /// 排序条件
        /// </summary>
        public List<Order> Order { get; set; }

        /// <summary>
        /// 当前页数
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 每页数量
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// 总条数
        /// </summary>
        public int Count { get; set; }
    }
}
