namespace ZalveLix.Foundation
{
    /// <summary>The single, lazily created instance of T.</summary>
    public static class SR<T> where T : new()
    {
        private static readonly Lazy<T> instance = new(() => new T());

        public static T Instance => instance.Value;
    }
}
