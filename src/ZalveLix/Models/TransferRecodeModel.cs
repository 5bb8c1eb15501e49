namespace ZalveLix.Models
{
    /// <summary>A record of phones transferred to another account.</summary>
    public class TransferRecodeModel
    {
        public long id { get; set; }

        public string phone { get; set; }

        public string diskNames { get; set; }

        public int count { get; set; }

        public int isClear { get; set; }

        public string createTime { get; set; }
    }
}
