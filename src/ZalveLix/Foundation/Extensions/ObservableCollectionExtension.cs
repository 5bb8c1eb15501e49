/*
 * Adds many items to an ObservableCollection on the thread of the chosen dispatcher. AddRange
 * checks its arguments, copies the items to a list once, and runs AddRangeInternal directly when
 * that dispatcher owns the calling thread. Otherwise it runs it through a blocking
 * Dispatcher.Invoke, so the caller waits until every item is in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ZalveLix.Foundation.Extensions
{
    public static class ObservableCollectionExtension
    {
        /// <summary>
        /// 添加多个元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="items"></param>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            if (items == null)
                throw new ArgumentNullException(nameof(items));

            // Materializing first means a lazy sequence is read once, on the calling thread, and
            // an empty one returns without any dispatch.
            var itemsList = items.ToList();
            if (!itemsList.Any())
                return;

            // 获取当前应用程序的Dispatcher
            var dispatcher = Application.Current?.Dispatcher ??
                            System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // With no running Application, CurrentDispatcher belongs to the calling thread, so
            // CheckAccess is true and the items are added in place.
            if (dispatcher.CheckAccess())
            {
                AddRangeInternal(collection, itemsList);
            }
            else
            {
                // 使用正确的Dispatcher实例调用
                dispatcher.Invoke(() => AddRangeInternal(collection, itemsList));
            }
        }

        private static void AddRangeInternal<T>(ObservableCollection<T> collection, IList<T> items)
        {
            try
            {
                // 启用集合同步
                object syncObject = new object();
                // Each call registers a fresh lock object for the collection and holds it while
                // adding. Each Add still raises its own CollectionChanged event, one per item.
                BindingOperations.EnableCollectionSynchronization(collection, syncObject);

                lock (syncObject)
                {
                    foreach (var item in items)
                    {
                        collection.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by a CollectionChanged handler, reaches the
                // caller wrapped in InvalidOperationException, with the original exception as
                // InnerException.
                throw new InvalidOperationException("Failed to add items to collection.", ex);
            }
        }
    }
}
