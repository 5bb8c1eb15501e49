/*
 * One record of phones transferred to another account: target phone, disk names, count, clear flag
 * and time.
 */
namespace ZalveLix.Models
{
    /// <summary>转给其他账号的手机记录</summary>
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
