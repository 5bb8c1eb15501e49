/*
 * Paged reply whose items arrive under one of four keys. list starts as an empty list, while
 * records, diskInfo and data stay null when absent, so those three need null checks.
 */
namespace ZalveLix.Models
{
    /// <summary>服务器返回的分页列表（列表字段名因服务而异）</summary>
    public class DataEx<T>
    {
        public List<T> list { get; set; } = [];

        public List<T> records { get; set; }

        public List<T> diskInfo { get; set; }

        public List<T> data { get; set; }

        public int total { get; set; }

        public int pages { get; set; }

        public int pageNum { get; set; }

        public bool hasNextPage { get; set; }
    }
}
