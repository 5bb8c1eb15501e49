/*
 * Remaining-use record as sent by the server; counts are strings, which the lenient converter also
 * fills from JSON numbers.
 */
namespace ZalveLix.Models
{
    /// <summary>增值服务剩余次数</summary>
    public class AddedValueServiceModel
    {
        public string code { get; set; }

        public string chargeType { get; set; }

        public string dayCount { get; set; }

        public string count { get; set; }

        public string id { get; set; }

        public string name { get; set; }
    }
}
