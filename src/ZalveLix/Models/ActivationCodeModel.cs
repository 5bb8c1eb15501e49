/*
 * Server reply for an activation code; T is the element type of phoneList, and codeValue stays
 * null when the reply leaves it out.
 */
namespace ZalveLix.Models
{
    /// <summary>激活码的内容：类型、面值及可续费的手机</summary>
    public class ActivationCodeModel<T>
    {
        public int status { get; set; }

        public int codeType { get; set; }

        public int? codeValue { get; set; }

        public string timeUnit { get; set; }

        public string mealTypeName { get; set; }

        public string resultData { get; set; }

        public T[] phoneList { get; set; }
    }
}
