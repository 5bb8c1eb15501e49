/*
 * A captcha dialog: it generates an image and its answer, checks the typed text, and closes its
 * window with true on a match or false on cancel. Each wrong answer and each Refresh replaces both
 * the image and the expected code.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Windows;
using System.Windows.Media;
using ZalveLix.Modules.DataEntry;
using ZalveLix.Views;

namespace ZalveLix.ViewModels
{
    /// <summary>激活码当日次数用完时的图形验证码，输入一致返回 true</summary>
    public partial class VCaptchaDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// The expected answer that VerifyCodeImage returns along with the image.
        /// </summary>
        private string code;

        [ObservableProperty]
        private ImageSource captchaImage;

        [ObservableProperty]
        private string inputCode = "";

        [ObservableProperty]
        private string errorText = "";

        public VCaptchaDialogViewModel()
        {
            // The constructor builds the first image so the dialog opens with a captcha ready.
            Refresh();
        }

        [RelayCommand]
        public void Refresh()
        {
            CaptchaImage = VerifyCodeImage.GetImage(out code);
            // Input is cleared whenever the image changes, so an old answer is never checked
            // against a new code.
            InputCode = "";
        }

        [RelayCommand]
        public void Ok()
        {
            if (string.IsNullOrWhiteSpace(InputCode))
            {
                ErrorText = "请输入验证码";
                return;
            }
            // The check trims input and ignores case, so " ab3k " matches "AB3K". A wrong answer
            // makes a new image, so the same captcha cannot be guessed again.
            if (!string.Equals(InputCode.Trim(), code, StringComparison.OrdinalIgnoreCase))
            {
                ErrorText = "验证码错误";
                Refresh();
                return;
            }
            // Setting DialogResult requires the window to have been opened with ShowDialog, as the
            // static ShowDialog does.
            if (View is Window window)
            {
                window.DialogResult = true;
                window.Close();
            }
        }

        [RelayCommand]
        public void Close()
        {
            if (View is Window window)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        /// <summary>
        /// Returns true on a match, false on Close, and null if the window is closed another way.
        /// </summary>
        public static bool? ShowDialog(Window owner)
        {
            var view = new VCaptchaDialogView(new VCaptchaDialogViewModel());
            view.Owner = owner;
            return view.ShowDialog();
        }
    }
}
