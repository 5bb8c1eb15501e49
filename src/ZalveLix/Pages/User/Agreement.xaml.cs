/*
 * Shows one of four agreement documents in its own window. On load it waits for Wv2.Ensure, then
 * picks a title and an agreement code from the index given to the constructor. It fetches that
 * agreement's content with Http.GetAsync, and ApiMark adds scrollbar CSS to it before handing the
 * HTML to Wv2.NavigateToHtml. The title-bar handlers drag, minimize and close the window.
 * WebJavascript is COM-visible and sets IsScrollToValueChanged; xScrollBar_ValueChanged consumes
 * that flag once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Common;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User
{
    /// <summary>
    /// Agreement.xaml 的交互逻辑
    /// </summary>
    public partial class Agreement : Window
    {
        /// <summary>
        /// Selects the agreement: "1", "2" and "3" each have their own branch, and any other value,
        /// including null, falls through to the disclaimer branch.
        /// </summary>
        private string index;
        /// <summary>
        /// Holds the most recently loaded content after the CSS has been added; it starts empty and
        /// stays empty if a request fails.
        /// </summary>
        private string html = "";

        /// <summary>
        /// Set by WebJavascript.scrollTo and cleared by the next xScrollBar_ValueChanged, so
        /// exactly one value-change event after a script call is swallowed.
        /// </summary>
        public bool IsScrollToValueChanged = false;

        public Agreement(string index)
        {
            InitializeComponent();

            Loaded += Agreement_Loaded;

            this.index = index;
        }

        /// <summary>
        /// WebKit-prefixed scrollbar rules (6px wide, transparent track, grey rounded thumb) that
        /// ApiMark splices into the fetched page's own style block.
        /// </summary>
        const string sc = @"body::-webkit-scrollbar{
    width: 6px;
    height: 100px;
    background-color: transparent;
} 
body::-webkit-scrollbar-track{
    /*-webkit-box-shadow: inset 0 0 6px rgba(0,0,0,.3);*/
    /*border-radius: 10px;*/
    background-color: transparent;
} 
body::-webkit-scrollbar-thumb{
    /*width: 10px;*/
    height: 100px;
    border-radius: 5px;
    -webkit-box-shadow: inset 0 0 6px rgba(0,0,0,.3);
    background-color: #D8D8D8;} ";

        private async void Agreement_Loaded(object sender, RoutedEventArgs e)
        {
            // Awaited before any request is made, so ApiMark's later Wv2.NavigateToHtml call
            // always runs after Ensure completes.
            await Wv2.Ensure();

            // Each branch sets the title label and requests the matching agreementCoding; the
            // shared ApiMark call handles both success and failure.
            if (index == "1")
            {
                lbTitle.Content = "用户使用协议";
                var api = await Http.GetAsync<ApiResult>($"{ApiUri.Agreement}?agreementCoding=XYPZYHXY2002");
                ApiMark(api);
            }
            else if (index == "2")
            {
                lbTitle.Content = "隐私协议";
                var api = await Http.GetAsync<ApiResult>($"{ApiUri.Agreement}?agreementCoding=XYPZYSXY2001");
                ApiMark(api);
            }
            else if (index == "3")
            {
                lbTitle.Content = "MelviRo服务协议";
                var api = await Http.GetAsync<ApiResult>($"{ApiUri.Agreement}?agreementCoding=GMDDXYBKT111");
                ApiMark(api);
            }
            else
            {
                lbTitle.Content = "免责声明";
                var api = await Http.GetAsync<ApiResult>($"{ApiUri.Agreement}?agreementCoding=MZSMXY100001");
                ApiMark(api);
            }
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove may only be called while the left button is down; otherwise WPF throws
            // InvalidOperationException.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // OnSourceInitialized is the first point at which the window handle exists, so the
            // 6-pixel glass frame is extended here rather than in the constructor.
            GlassHelper.ExtendGlassFrame(this, new Thickness(6));
        }

        private void ApiMark(ApiResult api)
        {
            if (api.IsSuccess)
            {
                // A missing or null "content" value becomes an empty string, which then navigates
                // to an empty page.
                html = api.As<string>("content") ?? "";
                var index = html.IndexOf("</style>");

                // Inserting at the first "</style>" puts sc inside the page's existing style
                // element, for example "<style>a{}</style>" becomes "<style>a{}" + sc +
                // "</style>". Content without "</style>" is passed on unchanged.
                html = index < 0 ? html : html.Insert(html.IndexOf("</style>"), sc);
                Wv2.NavigateToHtml(html, "Agreement_Loaded");
            }
            else
            {
                // A failed request leaves the window showing only its title and displays a warning
                // toast.
                VToastBox.Show(this, "网络异常", 60, 170, 2000, VToastState.Warning);
            }
        }

        private void xScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsScrollToValueChanged)
            {
                IsScrollToValueChanged = false;
                return;
            }
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebJavascript
    {
        private Agreement Window;

        public WebJavascript(Agreement window)
        {
            this.Window = window;
        }

        public void scrollTo(int val)
        {
            Window.IsScrollToValueChanged = true;
        }
    }

}
