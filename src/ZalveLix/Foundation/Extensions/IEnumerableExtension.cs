/*
 * Helpers over any sequence. One runs an action on each item, and the others copy the items into a
 * new ObservableCollection, optionally calling an action with each item's zero-based index. Null
 * or empty input yields either nothing or an empty collection, never null.
 */
using System.Collections.ObjectModel;

namespace ZalveLix.Foundation.Extensions
{
    public static class IEnumerableExtension
    {
        /// <summary>
        /// 添加多个元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="action"></param>
        public static void AddRange<T>(this IEnumerable<T> collection, Action<T> action)
        {
            // Count() enumerates the sequence once before the loop enumerates it again, so a lazy
            // query runs twice. A null action is simply skipped for every item.
            if (collection == null || collection.Count() == 0)
            {
                return;
            }

            foreach (var item in collection)
            {
                action?.Invoke(item);
            }
        }

        /// <summary>
        /// 添加多个元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="action"></param>
        public static ObservableCollection<T> AddRange<T>(this IEnumerable<T> collection, Action<T, int> action = null)
        {
            // The lambda picks the overload: an Action<T> goes to the method above, while an
            // (item, index) lambda or no argument comes here.
            if (collection == null || collection.Count() == 0)
            {
                return new ObservableCollection<T>();
            }

            var lst = new ObservableCollection<T>();
            int index = 0;

            foreach (var item in collection)
            {
                // The action sees each item before it is added, so for items a and b it gets (a,
                // 0) and then (b, 1).
                action?.Invoke(item, index);
                lst.Add(item);
                index++;
            }

            return lst;
        }

        /// <summary>
        /// IEnumerable转ObservableCollection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> collection)
        {
            if (collection == null || collection.Count() == 0)
            {
                return new ObservableCollection<T>();
            }
            var lst = new ObservableCollection<T>();

            foreach (var item in collection)
            {
                lst.Add(item);
            }

            return lst;
        }
    }
}
