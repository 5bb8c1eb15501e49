namespace ZalveLix
{
    /// <summary>请求体：包装的值，写成 JSON</summary>
    public class cs<T>
    {
        public T Value { get; }

        public cs(T value)
        {
            Value = value;
        }

        public string Json() => JsonExtends.Json(Value);

        public string ToJson() => Json();
    }
}
