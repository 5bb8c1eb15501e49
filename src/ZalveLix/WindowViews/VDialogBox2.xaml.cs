/*
 * Shows a simpler modal message box that sets the text, title and owner, adapts the buttons to the
 * requested MessageBoxButton, and returns true only when OK closed it. The Page, UserControl and
 * owner-less overloads resolve a window and forward to the Window overload. Unlike VDialogBox,
 * nothing here is caught, so exceptions from assigning Owner or from showing the window reach the
 * caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ZalveLix.WindowViews
{
    public partial class VDialogBox2 : Window
    {
        private VDialogBox2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stays false unless btnOK_Click ran, so dismissing the window any other way returns
        /// false.
        /// </summary>
        private bool VDialogResult { get; set; }

        private System.Windows.MessageBoxButton VMessageBoxButton { get; set; }

        /// <summary>
        /// 显示信息窗
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="msg"></param>
        /// <param name="title"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public static bool Show(Window owner, string msg, string title = "系统消息", System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OKCancel)
        {
            VDialogBox2 win = new VDialogBox2();

            win.lblContent.Text = msg;
            win.lblTitle.Content = title;

            // May be null, e.g. when Window.GetWindow found no window for a Page or UserControl;
            // the dialog then opens unowned.
            win.Owner = owner;
            win.VMessageBoxButton = button;
            switch (button)
            {
                case System.Windows.MessageBoxButton.OK:
                    // Hidden rather than Collapsed, so Cancel keeps its layout space.
                    win.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                    break;
                // YesNo always relabels both buttons, since this class takes no custom button
                // texts.
                case System.Windows.MessageBoxButton.YesNo:
                    win.btnCancel.Content = "否";
                    win.btnOK.Content = "是";
                    break;
            }


            // Blocks until the dialog closes, then the recorded result is returned.
            win.ShowDialog();

            return win.VDialogResult;
        }

        #region 引用Page
        /// <summary>
        /// 弹出窗体
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="msg"></param>
        /// <param name="title"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public static bool Show(System.Windows.Controls.Page owner, string msg, string title = "系统消息", System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OKCancel)
        {
            return Show(Window.GetWindow(owner), msg, title, button);
        }

        /// <summary>
        /// 引用UserControl
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="msg"></param>
        /// <param name="title"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public static bool Show(System.Windows.Controls.UserControl owner, string msg, string title = "系统消息", System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OKCancel)
        {
            return Show(Window.GetWindow(owner), msg, title, button);
        }

        /// <summary>
        /// 显示弹窗
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="title"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public static bool Show(string msg, string title = "系统消息", System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OKCancel)
        {
            return Show(System.Windows.Application.Current.MainWindow, msg, title, button);
        }

        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            VDialogResult = false;
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            VDialogResult = true;
            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
