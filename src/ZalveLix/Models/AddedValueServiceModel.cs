namespace ZalveLix.Models
{
    /// <summary>A value-added service's remaining use.</summary>
    public class AddedValueServiceModel
    {
        public string code { get; set; }

        public int chargeType { get; set; }

        public int dayCount { get; set; }

        public int count { get; set; }
    }
}
