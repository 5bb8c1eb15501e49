/*
 * Holds one page of results plus paging metadata; the class only stores TotalPages, HasNext and
 * HasPrevious and computes none of them.
 */
namespace ZalveLix.Foundation.Extensions
{
    /// <summary>分页结果</summary>
    public class PaginationResult<T>
    {
        public List<T> Data { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        public int Total { get; set; }
        public int TotalPages { get; set; }
        public bool HasNext { get; set; }
        public bool HasPrevious { get; set; }
    }
}
