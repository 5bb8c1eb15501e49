/*
 * Attribute holding a native type name. Its Description and ToString both return that same name.
 */
using System.ComponentModel;

namespace ZalveLix.Foundation.Attributes
{
    internal class NativeTypeNameAttribute : DescriptionAttribute
    {
        public NativeTypeNameAttribute(string name) : base(name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string Description => Name;

        public override string ToString()
        {
            return Name;
        }
    }
}
