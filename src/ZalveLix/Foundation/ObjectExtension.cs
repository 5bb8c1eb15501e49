using System.Linq.Expressions;
using System.Reflection;

namespace ZalveLix.Foundation
{
    /// <summary>Small helpers on any object: run an action on it (and return it), set one of its properties by expression.</summary>
    public static class ObjectExtension
    {
        public static T Also<T>(this T it, Action<T> block)
        {
            block(it);
            return it;
        }

        public static void Let<T>(this T obj, Action<T> action)
        {
            action(obj);
        }

        public static void SetValue<T, TValue>(this T obj, Expression<Func<T, TValue>> property, TValue value)
        {
            if (property.Body is MemberExpression { Member: PropertyInfo info })
            {
                info.SetValue(obj, value);
            }
        }
    }
}
