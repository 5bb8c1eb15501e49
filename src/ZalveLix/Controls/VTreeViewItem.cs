/*
 * A directory tree node. The toolkit generator turns children and isChecked into Children and
 * IsChecked properties that raise change notifications, while the other properties notify nothing
 * when set.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.Controls
{
    /// <summary>
    /// 云盘目录树节点（Tag 为目录位置，子目录展开时加载）
    /// </summary>
    public partial class VTreeViewItem : ObservableObject
    {
        public int ItemId { get; set; }

        public string ItemName { get; set; }

        public int ItemParent { get; set; }

        public VTreeViewItem Parent { get; set; }

        public string Tag { get; set; }

        [ObservableProperty]
        private ObservableCollection<VTreeViewItem> children;

        [ObservableProperty]
        private bool isChecked;
    }
}
