namespace ZalveLix.Models
{
    /// <summary>What an activation code gives: its type and value, and the phones it may renew.</summary>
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
