/*
 * Profile fields for a user. identityVerification is a separate flag from the identity code and
 * name strings.
 */
namespace ZalveLix.Models
{
    /// <summary>用户资料</summary>
    public class PersonalInfoModel
    {
        public string surfaceName { get; set; }

        public string sex { get; set; }

        public string workAddr { get; set; }

        public string education { get; set; }

        public string job { get; set; }

        public bool identityVerification { get; set; }

        public string IdentityCode { get; set; }

        public string IdentityName { get; set; }
    }
}
