/*
 * Represents one cloud disk entry in the list. Text values go straight into child controls, the
 * icon and button visibility are decided once when the control loads, and the checkbox drives the
 * row highlight. The remaining lower-case properties only store the entry's server fields.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalveLix.Controls
{
    /// <summary>
    /// 云盘列表中的一个文件或文件夹
    /// </summary>
    public partial class DoucmentItem : UserControl
    {
        public DoucmentItem()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// 有云盘空间时显示移动等操作
        /// </summary>
        public bool isShowBtn { get; set; }

        public string FileName
        {
            // FileName and CreateTime are stored in the child controls themselves, so they work
            // only after InitializeComponent.
            get => txtFileName.Text;
            set => txtFileName.Text = value;
        }

        public string CreateTime
        {
            get => lbCreateTime.Content?.ToString();
            set => lbCreateTime.Content = value;
        }

        private string bgDocumentItem;
        public string BgDocumentItem
        {
            get => bgDocumentItem;
            set
            {
                bgDocumentItem = value;
                // Null or whitespace gives a transparent background. Any other value must be a
                // color that BrushConverter can parse, such as "#F0F4FF" or a named color, or the
                // conversion throws.
                Background = string.IsNullOrWhiteSpace(value) ? Brushes.Transparent : (Brush)new BrushConverter().ConvertFromString(value);
            }
        }

        public bool m_isSelected
        {
            // An indeterminate (null) checkbox counts as not selected.
            get => ckbox.IsChecked == true;
            set => ckbox.IsChecked = value;
        }

        public int mimetype { get; set; }
        public string href { get; set; }
        public string father_href { get; set; }
        public string getetag { get; set; }
        public string getlastmodified { get; set; }
        public long quota_available_bytes { get; set; }
        public int nodeid { get; set; }
        public int parentid { get; set; }

        /// <summary>
        /// 1 文件夹，0 文件
        /// </summary>
        public int type { get; set; }

        public string location { get; set; }
        public string quota_used_bytes { get; set; }
        public string getcontentlength { get; set; }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // type and isShowBtn are read only here, so they must be set before the control loads;
            // later changes do not update the icon or the buttons.
            imgFileType.Source = type == (int)DoucmentType.dir
                ? V.GetResourceImage("/Resource/Images/wenjianjia_icon.png")
                : V.GetResourceImage(V.GetImageSource(Path.GetExtension(FileName ?? "")));
            // Folders get no download button.
            if (type == (int)DoucmentType.dir)
            {
                imgDown.Visibility = Visibility.Collapsed;
            }
            if (!isShowBtn)
            {
                imgMove.Visibility = Visibility.Collapsed;
                imgEdit.Visibility = Visibility.Collapsed;
            }
        }

        private void Ckbox_Click(object sender, RoutedEventArgs e)
        {
            // Runs after the checkbox has toggled, so m_isSelected already holds the new state.
            BgDocumentItem = m_isSelected ? "#F0F4FF" : "Transparent";
        }
    }

    /// <summary>
    /// 云盘条目类型
    /// </summary>
    public enum DoucmentType
    {
        file = 0,
        dir = 1
    }
}
