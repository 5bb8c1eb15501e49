/*
 * Also runs an action and returns the same object for chaining, Let runs an action and returns
 * nothing, and SetValue sets a property picked by a lambda.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace ZalveLix.Foundation
{
    /// <summary>对象扩展：执行操作（并返回自身）、按表达式设置属性</summary>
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
            // Only a direct property access such as x => x.Name is handled; any other expression
            // does nothing.
            if (property.Body is MemberExpression { Member: PropertyInfo info })
            {
                info.SetValue(obj, value);
            }
        }
    }
}
