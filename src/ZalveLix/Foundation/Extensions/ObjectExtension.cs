namespace ZalveLix.Foundation.Extensions
{
    /// <summary>Runs a block on an object and returns the object (for initialisers inside expressions).</summary>
    public static class ObjectExtension
    {
        public static T Also<T>(this T it, Action<T> block)
        {
            block(it);
            return it;
        }
    }
}
