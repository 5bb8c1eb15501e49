namespace ZalveLix.Models
{
    /// <summary>A value-added service's remaining use.</summary>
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
