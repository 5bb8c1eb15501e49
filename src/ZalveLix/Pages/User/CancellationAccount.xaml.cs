/*
 * Holds the verification step of an account cancellation page. A generated code image is shown on
 * load and again whenever btnChange_Click runs. Every edit to txtCode re-runs CheckCode, which
 * enables btnBind only when the text is exactly four digits.
 */
using Microsoft.Web.WebView2.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.WindowViews;
using ZalveLix.Models;
using ZalveLix.Common;
using ZalveLix.Modules.DataEntry;
using ZalveLix.Foundation.Extensions;
using System.Net.Http;

namespace ZalveLix.Pages.User
{
    /// <summary>
    /// CancellationAccount.xaml 的交互逻辑
    /// </summary>
    public partial class CancellationAccount : Page
    {
        public CancellationAccount()
        {
            InitializeComponent();
            Loaded += CancellationAccount_Loaded;
        }
        private void CancellationAccount_Loaded(object sender, RoutedEventArgs e)
        {
            imgCode.Source = VerifyCodeImage.GetImage(out var code);
        }

        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }


        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CheckCode())
            {
                btnBind.IsEnabled = true;
            }
            else
            {
                btnBind.IsEnabled = false;
            }
        }

        private bool CheckCode()
        {
            // Anchored pattern: "1234" passes, while "123", "12345", "12a4" and an empty box all
            // fail. In .NET, \d also matches other Unicode decimal digits.
            var regex = new System.Text.RegularExpressions.Regex(@"^\d{4}$");
            return regex.IsMatch(txtCode.Text);
        }


        private void btnBind_Click(object sender, RoutedEventArgs e)
        {


        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the displayed image with a freshly generated one through the same call used
            // on load.
            imgCode.Source = VerifyCodeImage.GetImage(out var code);
        }

    }
}
