/*
 * Handles the dialog for creating a new cloud folder, from typing the name to submitting it. Three
 * filters guard the text box: the preview handlers block typed characters outside letters, digits,
 * '_', '-' and the CJK ideograph range. CheckDirName re-validates the whole text after each
 * change, updates the hint label and clear icon, and decides whether OK is enabled. On submit, the
 * name and target Path go to VLogic.CreateCloundDirectory, the window is hidden and IsSuccess
 * holds the outcome.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZalveLix.Business;
using ZalveLix.Controls;
using ZalveLix.Models;



namespace ZalveLix.WindowViews
{
    /// <summary>
    /// CreateDirWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateDirWindow : Window
    {
        /// <summary>
        /// Root-level listing ("/", page argument 0) fetched when the window loads.
        /// </summary>
        private List<CloundDiskFileModel> list;

        public CreateDirWindow()
        {
            InitializeComponent();
        }
        public List<DoucmentItem> DocumentMentList { get; set; }
        public bool IsSuccess { get; set; }
        /// <summary>
        /// Parent directory for the new folder; null or empty is sent as "/" when OK is clicked.
        /// </summary>
        public string Path { get; set; }
        private async void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // OK is disabled before the await so another click can't start a second create while
            // one is pending; it is not re-enabled here, since the window is hidden afterwards.
            okBtn.IsEnabled = false;
            var result = await VLogic.CreateCloundDirectory(Path == null || Path == "" ? "/" : Path, inputTextBox.Text);
            this.Visibility = Visibility.Hidden;

            if (result.IsSuccess)
            {
                IsSuccess = true;
                VToastBox.ShowSuccess("文件夹创建成功");
            }
            else
            {
                IsSuccess = false;
                VToastBox.ShowError(result.msg);
            }
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CloseImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void ClearImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { inputTextBox.Clear(); }

        private void InputTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

        }

        private void InputTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) { CheckDirName(); }

        /// <summary>
        /// The root listing is awaited first, so the default name, hint text, focus and select-all
        /// only happen once that call returns; SelectAll lets the first keystroke replace the
        /// default name.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            list = await VLogic.GetCloundFileList("/", 0);

            inputTextBox.Text = "新建文件夹";
            lbMark.Content = "1-24字符,支持中文、字母、数字及“-”、“__”组合";
            inputTextBox.Focus();
            inputTextBox.SelectAll();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e) { this.DragMove(); }

        /// <summary>
        /// 禁止输入特殊字符
        /// </summary>
        /// <param name="textBox"></param>
        /// <returns></returns>
        public bool ForbidSpechars(System.Windows.Controls.TextBox textBox)
        {
            if (Regex.IsMatch(textBox.Text.Trim(), @"((?=[\x21-\x7e]+)[^A-Za-z0-9])")
                || Regex.IsMatch(textBox.Text.Trim(), @"[\u3002|\uff1f|\uff01|\uff0c|\u3001|\uff1b|
                \uff1a|\u201c|\u201d|\u2018|\u2019|\uff08|\uff09|\u300a|\u300b|\u3008|\u3009|\u3010|
                \u3011|\u300e|\u300f|\u300c|\u300d|\ufe43|\ufe44|\u3014|\u3015|\u2026|\u2014|\uff5e|\ufe4f|\uffe5|\u00b7]"
                ))
            {
                //将最后输入的符号去除
                textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
                //将光标移至文本框最后
                textBox.SelectionStart = textBox.Text.Length;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rejects the typed text unless every character is a letter, digit, '_', '-' or CJK
        /// ideograph, and shows the red hint when it does.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Regex.IsMatch(e.Text, @"^[a-zA-Z0-9_\-\u4e00-\u9fa5]+$"))
            {
                lbMark.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                lbMark.Content = "不支持标点符号和特殊字符";
                e.Handled = true;
                return;
            }
        }

        private void inputTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same allowed set as OnPreviewTextInput, but without touching the hint; setting
            // Handled to true discards the typed text.
            var reg = new Regex("^[\u4e00-\u9fa5a-zA-Z0-9_-]+$");
            e.Handled = !reg.IsMatch(e.Text); // e.Handled = false允许输入
        }

        private void Close_Click(object sender, RoutedEventArgs e) { this.Close(); }

        /// <summary>
        /// 校验输入的文件夹名称并刷新提示
        /// </summary>
        private async void CheckDirName()
        {
            // The short delay lets the handler return first, so the checks below read whatever the
            // box holds once the delay ends.
            await Task.Delay(10);
            okBtn.IsEnabled = false;

            void RefreshClearImage()
            {
                clearImage.Visibility = inputTextBox.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            }

            void ShowMark(Color color, string message)
            {
                this.Dispatcher.Invoke(() =>
                {
                    lbMark.Foreground = new SolidColorBrush(color);
                    lbMark.Content = message;
                });
            }

            var errorColor = Color.FromRgb(240, 70, 70);
            var normalColor = Color.FromRgb(153, 153, 153);
            var normalMark = "1-24字符,支持中文、字母、数字及“-”、“__”组合";

            if (inputTextBox.Text == "")
            {
                ShowMark(errorColor, "文件夹名称不能为空");
                RefreshClearImage();
                return;
            }
            if (!Regex.IsMatch(inputTextBox.Text, @"^[\u4e00-\u9fa5a-zA-Z0-9_-]+$"))
            {
                ShowMark(errorColor, "不支持标点符号和特殊字符");
                RefreshClearImage();
                return;
            }
            // Worked cases: "abc" (3) gives the grey hint and enables OK; exactly 24 characters
            // shows the red "full" message yet still enables OK; 25 or more returns early with OK
            // left disabled.
            if (inputTextBox.Text.Length == 24)
            {
                ShowMark(errorColor, "输入已满足24个字符");
            }
            else if (inputTextBox.Text.Length > 24)
            {
                ShowMark(normalColor, normalMark);
                RefreshClearImage();
                return;
            }
            else
            {
                ShowMark(normalColor, normalMark);
            }

            okBtn.IsEnabled = inputTextBox.Text.Length > 0;
            RefreshClearImage();
            // Keeps the caret at the end of the trimmed text after each edit.
            inputTextBox.SelectionStart = inputTextBox.Text.Trim().Length;
        }
    }
}
