/*
 * Initializes a WPF WebView2 control on demand and navigates it to a URL or an HTML string.
 * Navigate and NavigateToHtml first check V.IsWebView2Install(), call Ensure when the core is
 * still null, and then go through CoreWebView2. Both are async void, so callers can neither await
 * them nor catch their exceptions.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ZalveLix.Foundation.Extensions
{
    public static class WebView2Extension
    {
        public static async Task Ensure(this WebView2 webView, [CallerMemberName] string memberName = "none")
        {
            if (webView.CoreWebView2 == null)
            {
                // Creation properties are read when the core is created, so they have to be set
                // before EnsureCoreWebView2Async. The user data folder sits under V.AppDataDir,
                // and the scale factor is pinned to 1.0.
                webView.CreationProperties = new CoreWebView2CreationProperties()
                {
                    UserDataFolder = Path.Combine(V.AppDataDir, "WV2UserData"),
                    AdditionalBrowserArguments = "--force-device-scale-factor=1.0"
                };
                await webView.EnsureCoreWebView2Async();
                // The status bar, default context menus and dev tools are turned off on the new
                // core. The blank page is then loaded through the Navigate extension below.
                webView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
                webView.Navigate("about:blank");
            }
        }

        public static async void Navigate(this WebView2 webView, string url, [CallerMemberName] string memberName = "none")
        {
            if (V.IsWebView2Install() == false)
            {
                return;
            }
            if (webView.CoreWebView2 == null)
            {
                await webView.Ensure();
            }
            // The ?. skips navigation if initialization still left the core null.
            webView.CoreWebView2?.Navigate(url);
        }

        public static async void NavigateToHtml(this WebView2 webView, string html, [CallerMemberName] string memberName = "none")
        {
            if (V.IsWebView2Install() == false)
            {
                return;
            }
            if (webView.CoreWebView2 == null)
            {
                await webView.Ensure();
            }
            webView.CoreWebView2?.NavigateToString(html);
        }
    }
}
