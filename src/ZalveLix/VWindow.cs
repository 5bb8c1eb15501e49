/*
 * Finds open windows of a given type in Application.Current.Windows, in that collection's order,
 * and casts the main frame's content to a type. Get and GetLast return null when there is no
 * application or no match. CloseWindows copies the matches to a list first, because closing a
 * window removes it from the collection being walked.
 */
using System.Linq;
using System.Windows;

namespace ZalveLix
{
    /// <summary>查找程序已打开的窗口和主窗口中显示的页面</summary>
    public static class VWindow
    {
        public static T Get<T>() where T : Window
        {
            return Application.Current?.Windows.OfType<T>().FirstOrDefault();
        }

        public static T GetLast<T>() where T : Window
        {
            return Application.Current?.Windows.OfType<T>().LastOrDefault();
        }

        public static T GetCurrentUserControl<T>() where T : FrameworkElement
        {
            return V.MainWindow?.xMainFrame.Content as T;
        }

        public static void CloseWindows<T>() where T : Window
        {
            foreach (var window in Application.Current.Windows.OfType<T>().ToList())
            {
                window.Close();
            }
        }
    }
}
