namespace ZalveLix.Models
{
    /// <summary>A page of a list as the server returns it (the list under the name each service uses).</summary>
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
