/*
 * Splits a sequence's items by whether a key taken from each item appears in a given set of
 * values, running one callback on matching items and another on the rest. The extension method
 * forwards to VPropertyUpdater.Process, which builds the lookup set once. When the source is an
 * ObservableCollection, the pass runs inside CollectionNotificationSuspender. The suspender
 * detaches the collection's change handlers by reflection, then reattaches them on disposal and
 * raises one Reset instead of one event per change.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace ZalveLix.Foundation
{
    /// <summary>
    /// 集合批量更新扩展
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// 遍历集合，基于属性值集合的匹配性批量更新
        /// </summary>
        public static void ProcessItems<TItem, TValue>(
            this IEnumerable<TItem> source,
            IEnumerable<TValue> values,
            Func<TItem, TValue> propertySelector,
            Action<TItem> matchAction,
            Action<TItem> nonMatchAction)
        {
            VPropertyUpdater.Process(source, values, propertySelector, matchAction, nonMatchAction);
        }
    }

    /// <summary>
    /// 属性值匹配更新工具
    /// </summary>
    public static class VPropertyUpdater
    {
        public static void Process<TItem, TValue>(
            IEnumerable<TItem> source,
            IEnumerable<TValue> values,
            Func<TItem, TValue> propertySelector,
            Action<TItem> matchAction,
            Action<TItem> nonMatchAction)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            // Building the set once turns each lookup into a hash check rather than a scan of
            // values. Duplicate values collapse, and a null values argument makes the HashSet
            // constructor throw.
            var valueSet = new HashSet<TValue>(values);

            if (source is ObservableCollection<TItem> observableCollection)
            {
                // The using block restores the handlers and raises the Reset even if a callback
                // throws.
                using (new CollectionNotificationSuspender<TItem>(observableCollection))
                {
                    ProcessItems(source, valueSet, propertySelector, matchAction, nonMatchAction);
                }
            }
            else
            {
                ProcessItems(source, valueSet, propertySelector, matchAction, nonMatchAction);
            }
        }

        private static void ProcessItems<TItem, TValue>(
            IEnumerable<TItem> source,
            HashSet<TValue> valueSet,
            Func<TItem, TValue> propertySelector,
            Action<TItem> matchAction,
            Action<TItem> nonMatchAction)
        {
            foreach (var item in source)
            {
                var key = propertySelector(item);
                // Keys are compared with TValue's default equality comparer. Example: with values
                // {1, 2} and items whose keys are 2, 3, 2, the calls are matchAction,
                // nonMatchAction, matchAction.
                if (valueSet.Contains(key))
                {
                    matchAction(item);
                }
                else
                {
                    nonMatchAction(item);
                }
            }
        }
    }

    /// <summary>
    /// ObservableCollection 通知挂起器
    /// </summary>
    internal sealed class CollectionNotificationSuspender<T> : IDisposable
    {
        private readonly ObservableCollection<T> _collection;
        private readonly System.Collections.Specialized.NotifyCollectionChangedEventHandler? _handler;

        public CollectionNotificationSuspender(ObservableCollection<T> collection)
        {
            _collection = collection;
            // 暂存事件处理器
            var field = typeof(ObservableCollection<T>).GetField("CollectionChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            // If the backing field is not found, nothing is detached, _handler stays null and
            // Dispose does nothing.
            if (field != null)
            {
                // This delegate combines every current subscriber, so all of them are restored
                // together.
                _handler = field.GetValue(_collection) as System.Collections.Specialized.NotifyCollectionChangedEventHandler;

                // 彻底断开事件订阅
                field.SetValue(_collection, null);
            }
        }

        public void Dispose()
        {
            // 恢复事件订阅
            if (_handler != null)
            {
                var field = typeof(ObservableCollection<T>).GetField("CollectionChanged", BindingFlags.Instance | BindingFlags.NonPublic);
                // When no handler was subscribed at construction, both the restore and the Reset
                // are skipped.
                field?.SetValue(_collection, _handler);

                // 仅发送一次重置通知
                _handler(_collection, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
