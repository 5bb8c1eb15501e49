/*
 * Keeps the xMainFrame content and a clickable breadcrumb in step. Navigate pushes the current
 * page and its title runs onto a stack before showing the new page, and GoBack pops them. Both
 * then rebuild the breadcrumb in TitleHost through ResetTitles. Breadcrumb runs made by RunText
 * either call an Action or navigate to their target with the titles up to and including
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace ZalveLix.Common
{
    /// <summary>主窗口内容区导航及面包屑标题（可点击返回）</summary>
    public static class UINav
    {
        /// <summary>主窗口的面包屑，由主窗口赋值</summary>
        public static TextBlock TitleHost { get; set; }

        /// <summary>
        /// Each entry keeps the exact Run objects shown for that page, so going back restores the
        /// same clickable breadcrumb.
        /// </summary>
        private static readonly Stack<(object page, List<Run> titles)> history = new();
        private static object currentPage;
        private static List<Run> currentTitles = new();

        /// <summary>面包屑项：target 为返回的页面、要执行的 Action，或 null（当前项）</summary>
        public static Run RunText(string text, object target = null)
        {
            var run = new Run(text) { Tag = target };
            if (target != null)
            {
                run.Cursor = Cursors.Hand;
                run.MouseLeftButtonDown += (s, e) =>
                {
                    if (target is Action action)
                    {
                        action();
                        return;
                    }
                    var index = currentTitles.IndexOf(run);
                    // For titles [Home, Folder, File], clicking Folder (index 1) navigates with
                    // [Home, Folder]. This counts as a new navigation, so the page being left is
                    // also pushed onto history.
                    Navigate(target, index >= 0 ? currentTitles.Take(index + 1).ToList() : new List<Run> { run });
                };
            }
            return run;
        }

        public static Run RunText(string text, Action action) => RunText(text, (object)action);

        public static void Navigate(object page, string title)
        {
            Navigate(page, new List<Run> { RunText(title) });
        }

        public static void Navigate(object page, List<Run> titles)
        {
            // A string page is treated as a relative URI and loaded as a component.
            if (page is string uri)
                page = Application.LoadComponent(new Uri(uri, UriKind.Relative));
            // Returning here leaves history, the current page and the titles unchanged.
            if (V.MainWindow == null || page == null) return;
            if (currentPage != null)
                history.Push((currentPage, currentTitles));
            currentPage = page;
            V.MainWindow.xMainFrame.Content = page;
            ResetTitles(titles);
        }

        public static void GoBack()
        {
            if (history.Count == 0 || V.MainWindow == null) return;
            var (page, titles) = history.Pop();
            currentPage = page;
            V.MainWindow.xMainFrame.Content = page;
            ResetTitles(titles);
        }

        public static void ResetTitles(List<Run> runs)
        {
            currentTitles = runs ?? new List<Run>();
            if (TitleHost == null) return;
            TitleHost.Inlines.Clear();
            for (int i = 0; i < currentTitles.Count; i++)
            {
                // Separators go only between items. Each Run is first removed from any TextBlock
                // still holding it, because an inline can have only one parent, and is then added
                // here.
                if (i > 0)
                    TitleHost.Inlines.Add(new Run(" > "));
                (currentTitles[i].Parent as TextBlock)?.Inlines.Remove(currentTitles[i]);
                TitleHost.Inlines.Add(currentTitles[i]);
            }
        }
    }
}
