/*
 * Handles the rename dialog for one cloud item, whose kind, set through Option, picks the text box
 * used. For a directory the whole name is edited in inputTextBox. For a file, inputTextBoxFile
 * holds only the part before the last dot, and ModifyFileName adds the last extension back. The
 * text-changed handler checks the active box, sets the hint label and clear icon, and decides
 * whether OK is enabled. ModifyFileName finds the entry in DocumentMentList whose location equals
 * Path, calls VLogic.RenameCloundFile, and on success rewrites that entry's name and location in
 * place. Path, FileName, Option and DocumentMentList must be set before the window loads or
 * renames.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZalveLix.Business;
using ZalveLix.Controls;
using ZalveLix.Foundation.Extensions;



namespace ZalveLix.WindowViews
{
    /// <summary>
    /// ModifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyWindow : Window
    {
        /// <summary>
        /// Chooses between the whole-name box (Directory) and the name-without-extension box
        /// (File).
        /// </summary>
        public enum ModifyOption
        {
            File,
            Directory
        }

        /// <summary>
        /// Full current location of the item, matched exactly against each entry's location.
        /// </summary>
        public string Path { get; set; } = "";
        /// <summary>
        /// Current name, used to fill the box on load and, for files, to recover the extension.
        /// </summary>
        public string FileName { get; set; } = "";

        public ModifyWindow()
        {
            InitializeComponent();
        }
        public List<DoucmentItem> DocumentMentList { get; set; }

        /// <summary>水印文字※PropertyChangedイベントが必要です</summary>
        private string _WaterMarkText = "";
        /// <summary>
        /// The setter raises PropertyChanged with this property's name on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public string WaterMarkText
        {
            get => _WaterMarkText;
            set
            {
                _WaterMarkText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WaterMarkText)));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public ModifyOption Option { get; set; }
        private void closeImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Builds the new name from the active box, then renames only an entry whose location
        /// equals Path. A failed rename does not stop the loop, so a later entry with the same
        /// location is tried too. A success stops the loop after that entry is updated.
        /// </summary>
        public async ValueTask<ApiResult> ModifyFileName()
        {
            var TextBoxStr = inputTextBox.Text;
            if (Option == ModifyOption.Directory)
            {
                TextBoxStr = inputTextBox.Text;
            }
            else
            {
                // Example: "report.v2.pdf" splits into three parts, so the box text gets ".pdf"
                // appended. A name with no dot splits into one part and is sent as typed.
                var fileNameArray = FileName.Split('.');
                TextBoxStr = fileNameArray.Length > 1
                    ? inputTextBoxFile.Text + '.' + (fileNameArray[fileNameArray.Length - 1])
                    : inputTextBoxFile.Text;
            }
            // Stays at status -1 when no entry's location matches Path, so no rename call is made.
            ApiResult response = new ApiResult { status = -1 };
            for (var i = 0; i < DocumentMentList.Count; i++)
            {
                if (Path == DocumentMentList[i].location)
                {

                    response = await VLogic.RenameCloundFile(Path, TextBoxStr);
                    if (response.IsSuccess)
                    {
                        DocumentMentList[i].FileName = TextBoxStr;
                        // Keeps everything up to and including the last '/': "/docs/a.txt" renamed
                        // to "b.txt" becomes "/docs/b.txt"; with no '/', the location becomes just
                        // the new name.
                        var parentPath = Path.Substring(0, Path.LastIndexOf("/") + 1);
                        DocumentMentList[i].location = parentPath + TextBoxStr;
                        break;
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// The clear icon follows whichever box Option selects. Every early return leaves OK
        /// disabled, because it was cleared on entry.
        /// </summary>
        private void inputTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            okBtn.IsEnabled = false;
            string inputText = inputTextBox.Text;
            if (Option == ModifyOption.Directory)
            {
                inputText = inputTextBox.Text;
            }
            else
            {
                inputText = inputTextBoxFile.Text;
            }
            if (inputText.Length > 0)
            {
                clearImage.Visibility = Visibility.Visible;
            }
            else
            {
                clearImage.Visibility = Visibility.Hidden;
            }
            if (Option == ModifyOption.Directory)
            {
                if (inputTextBox.Text == "")
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        lbModifyMark.Foreground = new System.Windows.Media.SolidColorBrush(
                       System.Windows.Media.Color.FromRgb(240, 70, 70));
                        lbModifyMark.Content = "文件夹名称不能为空";
                    });
                    return;
                }
                if (!Regex.IsMatch(inputTextBox.Text, @"^[\u4e00-\u9fa5a-zA-Z0-9_-]+$"))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        lbModifyMark.Foreground = new System.Windows.Media.SolidColorBrush(
                         System.Windows.Media.Color.FromRgb(240, 70, 70));
                        lbModifyMark.Content = "不支持标点符号和特殊字符";
                    });
                    return;
                }
                // Reaching 24 or more characters only turns the hint red; execution falls through
                // and OK still ends up enabled.
                if (inputTextBox.Text.Length >= 24)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        lbModifyMark.Foreground = new System.Windows.Media.SolidColorBrush(
                      System.Windows.Media.Color.FromRgb(240, 70, 70));
                        lbModifyMark.Content = "输入已满足24个字符";
                        inputTextBox.Focus();

                    });
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        lbModifyMark.Foreground = "#BBBBBB".Brush();
                        lbModifyMark.Content = "1-24字符,支持中文、字母、数字及“-”、“__”组合";
                    });

                }
            }
            if (Option == ModifyOption.File)
            {
                if (inputTextBoxFile.Text == "")
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        lbModifyMark.Foreground = new System.Windows.Media.SolidColorBrush(
                       System.Windows.Media.Color.FromRgb(240, 70, 70));
                        lbModifyMark.Content = "文件名称不能为空";
                    });
                    return;

                }
                // At 24 or more characters the character check below is skipped, so OK is enabled
                // after only the red length warning.
                if (inputTextBoxFile.Text.Length >= 24)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        lbModifyMark.Foreground = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(240, 70, 70));
                        lbModifyMark.Content = "输入已满足24个字符";
                        inputTextBoxFile.Focus();
                    });
                }
                else
                {
                    // Unlike the directory check, this pattern also allows '.'.
                    if (!Regex.IsMatch(inputTextBoxFile.Text, @"^[\u4e00-\u9fa5.a-zA-Z0-9_-]+$"))
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            lbModifyMark.Foreground = new System.Windows.Media.SolidColorBrush(
                            System.Windows.Media.Color.FromRgb(240, 70, 70));
                            lbModifyMark.Content = "不支持标点符号和特殊字符";
                        });
                        return;
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        lbModifyMark.Foreground = "#BBBBBB".Brush();
                        lbModifyMark.Content = "1-24字符,支持中文、字母、数字及“-”、“__”组合";
                    });

                }
            }
            // Reached only when the active box is non-empty and no return fired above.
            okBtn.IsEnabled = true;
        }

        /// <summary>
        /// Both boxes are cleared so the hidden one can't keep stale text.
        /// </summary>
        private void clearImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.inputTextBox.Clear();
            this.inputTextBoxFile.Clear();
        }

        private void inputTextBox_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Fills the box for the current Option with the existing name; for files the box gets
        /// everything before the last dot.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Option == ModifyOption.Directory)
            {
                titleText.Content = "重命名";
                inputTextBox.Visibility = Visibility.Visible;
                inputTextBoxFile.Visibility = Visibility.Collapsed;
                if (FileName != null)
                {
                    inputTextBox.Text = this.FileName;
                }

                inputTextBox.Focus();
                inputTextBox.SelectAll();
            }
            else
            {
                titleText.Content = "重命名";
                inputTextBox.Visibility = Visibility.Collapsed;
                inputTextBoxFile.Visibility = Visibility.Visible;
                if (FileName != null)
                {
                    // Example: "report.v2.pdf" shows "report.v2"; "README" has no dot and is shown
                    // unchanged.
                    var dotIndex = FileName.LastIndexOf(".");
                    inputTextBoxFile.Text = dotIndex >= 0 ? FileName.Substring(0, dotIndex) : FileName;
                }
            }
            // These two calls run for both options, after the directory branch's own focus and
            // select-all.
            inputTextBoxFile.Focus();
            inputTextBoxFile.SelectAll();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e) { this.DragMove(); }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Regex.IsMatch(e.Text, @"^[a-zA-Z0-9_\-\u4e00-\u9fa5]+$"))
            {
                lbModifyMark.Foreground = new System.Windows.Media.SolidColorBrush(
                       System.Windows.Media.Color.FromRgb(240, 70, 70));
                lbModifyMark.Content = "不支持标点符号和特殊字符";
                e.Handled = true;
                return;
            }
        }

        private void inputTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var reg = new Regex("^[\u4e00-\u9fa5a-zA-Z0-9_-]+$");
            e.Handled = !reg.IsMatch(e.Text); // e.Handled = false允许输入
        }

        /// <summary>
        /// The allowed set has no '.', so a dot can't be typed into the file-name box, while the
        /// text-changed check would accept one.
        /// </summary>
        private void inputTextBoxFile_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var reg = new Regex("^[\u4e00-\u9fa5a-zA-Z0-9_-]+$");
            e.Handled = !reg.IsMatch(e.Text); // e.Handled = false允许输入
        }

        private void Close_Click(object sender, RoutedEventArgs e) { this.Close(); }
    }
}
