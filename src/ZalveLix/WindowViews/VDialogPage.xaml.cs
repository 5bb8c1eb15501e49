/*
 * Hosts any Page inside a framed window, either modeless through Show or modal through ShowDialog,
 * with an optional title and owner and a chosen visibility for xguanbi. Both paths navigate the
 * frame to the page and hook the page's Loaded event. Both also store the window on the page with
 * UI.SetTag, so the static Page_Loaded handler can get the window back and pass it to
 * V.CenterOwner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalveLix.WindowViews
{
    public partial class VDialogPage : Window
    {
        public VDialogPage()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 弹出窗
        /// </summary>
        /// <param name="page"></param>
        /// <param name="title"></param>
        /// <param name="owner"></param>
        /// <param name="isCloseVisible"></param>
        public static void Show(Page page, string title = null, Window owner = null, Visibility isCloseVisible = Visibility.Visible)
        {
            var win = new VDialogPage();
            win.xTitle.Content = title;
            if (owner != null)
                win.Owner = owner;

            win.xguanbi.Visibility = isCloseVisible;

            win.xFrame.Navigate(page);

            // Subscribed before win.Show, so the handler runs when the page loads inside the new
            // window.
            page.Loaded += Page_Loaded;//居中窗口
             
            UI.SetTag(page, win);//为了方便获取DialogWindow
            win.Show();
        }

        /// <summary>
        /// 弹窗
        /// </summary>
        /// <param name="page"></param>
        /// <param name="title"></param>
        /// <param name="owner"></param>
        /// <param name="isCloseVisible"></param>
        public static bool? ShowDialog(Page page, string title = null, Window owner = null, Visibility isCloseVisible = Visibility.Visible)
        {
            var win = new VDialogPage();
            win.xTitle.Content = title;
            if (owner != null)
                win.Owner = owner;

            win.xguanbi.Visibility = isCloseVisible;

            win.xFrame.Navigate(page);


            page.Loaded += Page_Loaded;//居中窗口


            UI.SetTag(page, win);//为了方便获取DialogWindow
            // Returns the window's DialogResult, which is null when the window is closed without
            // it being set, as Close_Click does.
            return win.ShowDialog();
        }
        static void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var win = (Window)UI.GetTag((Page)sender);
            // With no owner, V.MainWindow is passed in its place.
            V.CenterOwner(win.Owner == null ? V.MainWindow : win.Owner, win);
        }

        /// <summary>
        /// A left click here closes the window, just as Close_Click does.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void xFrame_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void xFrame_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
        }
    }
}
