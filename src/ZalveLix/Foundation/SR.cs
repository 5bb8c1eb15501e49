/*
 * Lazily creates one shared T per closed type, and creates it only once even under concurrent
 * first access.
 */
namespace ZalveLix.Foundation
{
    /// <summary>T 的单例（延迟创建）</summary>
    public static class SR<T> where T : new()
    {
        private static readonly Lazy<T> instance = new(() => new T());

        public static T Instance => instance.Value;
    }
}
