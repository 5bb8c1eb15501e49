namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// The compiler matches this attribute by full name, so declaring it here suffices.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property
                           | AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    internal sealed class UnscopedRefAttribute : Attribute
    {
        public UnscopedRefAttribute()
        {
        }
    }
}
