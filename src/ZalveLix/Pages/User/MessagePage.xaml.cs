/*
 * Shows a small confirmation page with the currently bound value and two buttons: Cancel only
 * closes the host window, while Edit closes it and then opens a follow-up dialog chosen by
 * bindType. The host window is read from the page's tag when the page loads, so before Loaded
 * fires the closing calls do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZalveLix.Controls;
using ZalveLix.Models;
using ZalveLix.WindowViews;
using ZalveLix;

namespace ZalveLix.Pages.User
{
    /// <summary>
    /// MessagePage.xaml 的交互逻辑
    /// </summary>
    public partial class MessagePage : System.Windows.Controls.Page
    {
        System.Windows.Window window;
        int bindType = 0;
        public MessagePage()
        {
            InitializeComponent();
            this.Loaded += MessagePage_Loaded;
        }

        private void MessagePage_Loaded(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null when the tag is not a Window, and the null-conditional Close
            // calls below then have no effect.
            window = UI.GetTag(this) as System.Windows.Window;
        }
        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent has created xTitle, txt1,
        /// txt2 and btnOk before they are written; bindType is kept for btnEdit_Click.
        /// </summary>
        public MessagePage(string message, string btn, int bindType) : this()
        {
            if(bindType==0)
            {
                xTitle.Text = "绑定邮箱";
                txt1.Text = "当前绑定邮箱：";
            }
            else if (bindType == 1)
            {
                xTitle.Text = "绑定邮箱";
                txt1.Text = "当前绑定邮箱：";
            }
            txt2.Text = message;
            btnOk.Content = btn;
            this.bindType = bindType;
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            window?.Close();
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes the host window first, then opens the dialog for bindType 0 or 1; any other
            // value only closes.
            window?.Close();
            if(bindType==0)
            {
                VDialogPage.ShowDialog(new UpdatePhone2(), "绑定邮箱");
            }
            if (bindType == 1)
            {
                VDialogPage.ShowDialog(new UpdateEmail(), "绑定邮箱");
            }
        }
    }
}
