/*
 * Brings a window forward: a minimized window is first restored to Normal, then shown and
 * activated.
 */
using System.Windows;

namespace ZalveLix.Foundation.Extensions
{
    internal static class WindowExtension
    {
        public static void ShowAndActivate(this Window window)
        {
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Show();
            window.Activate();
        }
    }
}
