namespace ZalveLix.Models
{
    /// <summary>A group of phones on the wall.</summary>
    public class PhoneGroupModel
    {
        public int id { get; set; }

        public string groupName { get; set; }

        public int DisplayOrder { get; set; }
    }
}
