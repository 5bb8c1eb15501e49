/*
 * WPF helpers for resource lookup and visual-tree search. FindVisualChild follows only the first
 * child at each level. FindVisualChildren walks every descendant depth-first, lazily through
 * yield.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ZalveLix.Foundation.Extensions
{
    public static class UIExtension
    {
        /// <summary>
        /// Wraps the string returned by UI.GetUrl(sender) in a relative Uri.
        /// </summary>
        public static Uri GetRelativeUri(this DependencyObject sender) => new(UI.GetUrl(sender), UriKind.Relative);

        /// <summary>
        /// FindResource searches from this element up through its ancestors and the application
        /// resources, and throws if the key is missing. A resource of a different type makes the
        /// cast throw.
        /// </summary>
        public static Style StyleResource(this FrameworkElement element, string name) => (Style)element.FindResource(name);
        public static T ResourceValue<T>(this FrameworkElement element, string name) => (T)element.FindResource(name);

        public static T FindVisualChild<T>(this DependencyObject element) where T : class
        {
            // Starting with the element itself, the search descends along child 0 only, so a match
            // in any sibling branch is never found. Reaching a leaf without a match returns null.
            while (element != null)
            {
                if (element is T tElement)
                {
                    return tElement;
                }
                if (VisualTreeHelper.GetChildrenCount(element) == 0)
                {
                    return default;
                }

                element = VisualTreeHelper.GetChild(element, 0);
            }
            return default;
        }

        /// <summary>
        /// 递归获取视觉树元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <returns></returns>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            // Not an extension method; call it as UIExtension.FindVisualChildren<T>(root). The
            // root itself is excluded, each child is yielded before its own descendants, and a
            // null root yields nothing.
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }
}
