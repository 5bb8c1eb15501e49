/*
 * Shows customer-service contact details. When the control loads, it requests the customer info,
 * then fills an email text block, microblog and phone labels, and an optional QR image. Copy
 * handlers put the text of the chosen field on the clipboard and confirm it with a toast on the
 * main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalveLix.Business;
using ZalveLix.WindowViews;
namespace ZalveLix.Pages.CustomerNotice {
    /// <summary>
    /// CustomerDefault.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerDefault : UserControl {
        public CustomerDefault() {
            InitializeComponent();

            Loaded += CustomerDefault_Loaded;
            this.Unloaded += CustomerDefault_Unloaded;
        }

        private void CustomerDefault_Unloaded(object sender, RoutedEventArgs e) {
           
        }

        /// <summary>
        /// On a failed or null result, the server's message is shown (or a fallback) and the method
        /// returns before any field is touched, so the existing XAML content stays.
        /// </summary>
        private async void CustomerDefault_Loaded(object sender, RoutedEventArgs e) {
            var result = await VLogic.CustomerInfo();
            if (result?.IsSuccess!=true) {
                VToastBox.Show(this, result?.msg ?? "获取失败", 60, 170, 2000, VToastState.None);
                return;
            }

            var info=result.As();
            // The image file id is read from the result on its own, and the QR image is loaded
            // only when that id is not blank.
            var fileId = result.As<string>("fileId");
            if (!string.IsNullOrWhiteSpace(fileId)) {
                VRCode.ImageSource = new BitmapImage(new Uri(VLogic.FileCenterDirectUri(fileId)));
            }
           
            // xContent1 is filled through Text while the other two use Content, which matches the
            // copy handlers telling TextBlock and Label apart.
            xContent1.Text = info?.email;
            xContent2.Content = info?.microblog;
            xContent3.Content = info?.cusTel;
        }

        /// <summary>
        /// The border's Tag must hold a Button whose Tag holds the Label or TextBlock to copy. A
        /// Label is copied through Content.ToString(); any other Tag type fails the TextBlock cast.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var btn = (Button)((Border)sender).Tag;
            Clipboard.SetDataObject(((btn.Tag as Label) != null) ? ((Label)(btn.Tag)).Content.ToString() : ((TextBlock)(btn?.Tag)).Text);
            VToastBox.Show(V.MainWindow, "复制成功", 60, 170, 1000, VToastState.Success);
        }
        private void Border_MouseEnter(object sender, MouseEventArgs e) {
        }
        private void Border_MouseLeave(object sender, MouseEventArgs e) {
        }

        /// <summary>
        /// Same copy rule as the border handler, but the clicked button itself carries the target
        /// in its Tag.
        /// </summary>
        private void lblCopy1_Click(object sender, RoutedEventArgs e) {
            var btn = (Button)sender;
            Clipboard.SetDataObject(((btn.Tag as Label) != null) ? ((Label)(btn.Tag)).Content.ToString() : ((TextBlock)(btn?.Tag)).Text);
            VToastBox.Show(V.MainWindow, "复制成功", 60, 170, 1000, VToastState.Success);
        }

        private void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {

        }
    }
    /// <summary>
    /// Contact fields with string defaults. The first four start as empty strings, the rest as
    /// null.
    /// </summary>
    public class CustomerInfo {
        public string cusTel { get; set; } = "";
        public string email { get; set; } = "";
        public string microblog { get; set; } = "";
        public string qqUrl { get; set; } = "";
        public string image { get; set; }
        public string imageName { get; set; }
        public string forum { get; set; }
        public string qqKey { get; set; }
    }
}
