/*
 * Extension methods that run the paging pipeline on an IQueryable. GetWhere and GetOrder hand a
 * Page's filters and sort keys to ExpressionHelper, and GetPage applies both. ToPage then counts
 * the filtered rows and fetches one slice into a Page<T>. The async variants call the synchronous
 * ToPage and wrap its finished result in a task, so the database work happens before they return.
 */
using Common.Service.Pager.Helper;
using Common.Service.Pager.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Common.Service.Pager
{
    public static class PageExtension
    {
        /// <summary>
        /// 对IQueryable进行Where条件筛选
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="whereConditions"></param>
        /// <returns></returns>
        public static IQueryable<T> GetWhere<T>(this IQueryable<T> source, IEnumerable<Where> whereConditions)
        {
            return ExpressionHelper<T>.ParserWheres(source, whereConditions);
        }

        /// <summary>
        /// 对IQueryable进行Order条件筛选
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="orderConditions"></param>
        /// <returns></returns>
        public static IQueryable<T> GetOrder<T>(this IQueryable<T> source, IEnumerable<Order> orderConditions)
        {
            return ExpressionHelper<T>.ParserOrders(source, orderConditions);
        }

        /// <summary>
        /// 对IQueryable进行分页
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public static IQueryable<T> GetPage<T>(this IQueryable<T> source, Page page)
        {
            // Filtering comes before sorting, and a null page passes null lists, which leave the
            // query unchanged. No rows are skipped or taken here.
            return source.GetWhere(page?.Where).GetOrder(page?.Order);
        }

        /// <summary>
        /// 转换为IPage<T>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public static IPage<T> ToPage<T>(this IQueryable<T> source, Page page)
        {
            // A missing page sends 0 for number and size, which ToPage turns into 1 and 10.
            return source.GetPage(page).ToPage(page?.Number ?? 0, page?.Size ?? 0);
        }

        /// <summary>
        /// 异步转换为IPage<T>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public static async Task<IPage<T>> ToPageAsync<T>(this IQueryable<T> source, Page page)
        {
            return await source.GetPage(page).ToPageAsync(page?.Number ?? 0, page?.Size ?? 0);
        }

        /// <summary>
        /// 分页
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="pageNumber">当前页数</param>
        /// <param name="pageSize">每页数量</param>
        /// <returns>IPage<T></returns>
        public static IPage<T> ToPage<T>(this IQueryable<T> source, int pageNumber, int pageSize)
        {
            // Non-positive inputs fall back to page 1 and size 10.
            if (pageNumber <= 0)
            {
                pageNumber = 1;
            }

            if (pageSize <= 0)
            {
                pageSize = 10;
            }

            // The count runs as its own query over the filtered, sorted source before any rows are
            // fetched.
            int totalCount = source.Count();
            // With no rows, the result keeps an empty Data array and skips the second query.
            if (totalCount == 0)
            {
                return new Page<T>()
                {
                    PageNumber = pageNumber,
                    PageSize = pageSize,
                    TotalCount = 0
                };
            }

            if (pageNumber > 1)
            {
                // Page 3 at size 10 skips (3 - 1) * 10 = 20 rows. A page past the end yields empty
                // Data while TotalCount still holds the full count.
                source = source.Skip((pageNumber - 1) * pageSize);
            }

            // ToArray runs the query, so the page holds materialised items rather than a deferred
            // query.
            T[] items = source.Take(pageSize).ToArray();
            Page<T> page = new Page<T>()
            {
                PageNumber = pageNumber,
                PageSize = pageSize,
                TotalCount = totalCount,
                Data = items
            };

            return page;
        }

        /// <summary>
        /// 异步分页
        /// </summary>
        /// <param name="source"></param>
        /// <param name="pageNumber">当前页数</param>
        /// <param name="pageSize">每页数量</param>
        /// <returns>IPage<T></returns>
        public static async Task<IPage<T>> ToPageAsync<T>(this IQueryable<T> source, int pageNumber, int pageSize) 
            => await Task.FromResult(source.ToPage(pageNumber, pageSize));
    }
}
