namespace ZalveLix
{
    /// <summary>A request body: the wrapped value, written as JSON.</summary>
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
