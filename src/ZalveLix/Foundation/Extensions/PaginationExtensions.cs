/*
 * Cuts one page out of a sequence and reports the totals and whether earlier or later pages exist.
 */
namespace ZalveLix.Foundation.Extensions
{
    public static class PaginationExtensions
    {
        /// <summary>
        /// 对集合进行分页处理
        /// </summary>
        /// <typeparam name="T">集合元素类型</typeparam>
        /// <param name="source">原始数据集合</param>
        /// <param name="page">当前页码(从1开始)</param>
        /// <param name="pageSize">每页数量</param>
        /// <returns>分页结果</returns>
        public static PaginationResult<T> Paginate<T>(this IEnumerable<T> source, int page = 1, int pageSize = 10)
        {
            // 参数校验
            if (page < 1) page = 1;
            // Out-of-range input is corrected rather than rejected: a page below 1 becomes 1, and
            // a pageSize below 1 becomes 10.
            if (pageSize < 1) pageSize = 10;

            // The source is enumerated twice, once here and again by Skip/Take.
            int total = source.Count();
            // For 23 items and size 10 there are 3 pages. Page 3 skips 20 items and takes the last
            // 3, with HasNext false and HasPrevious true. A page past the end gives empty Data.
            int totalPages = (int)Math.Ceiling(total / (double)pageSize);
            var data = source.Skip((page - 1) * pageSize).Take(pageSize).ToList();

            return new PaginationResult<T>
            {
                Data = data,
                Page = page,
                PageSize = pageSize,
                Total = total,
                TotalPages = totalPages,
                HasNext = page < totalPages,
                HasPrevious = page > 1
            };
        }
    }
}
