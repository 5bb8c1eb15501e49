/*
 * Lets the user pick a destination folder in a lazily loaded tree, then moves either one chosen
 * item or every selected item of a shared list there. Window_Loaded creates fileList and fetches
 * the root listing. Expanding a node fetches that folder's listing into the same fileList and
 * turns it into child nodes whose Tag holds the folder location. Selecting a node copies that Tag
 * into currentPath, which okBtn_Click reads as the destination. OK calls MoveFile when ChooseItem
 * is set and MoveFileBatch otherwise, and items that move successfully are removed from
 * DocumentMentList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Business;
using ZalveLix.Controls;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.WindowViews
{
    public partial class MoveFileWindow
    {
        private List<VTreeViewItem> dpRoot = new();

        /// <summary>
        /// Scratch buffer shared by GetFileList and GetDirItems, overwritten on every fetch; it is
        /// null until Window_Loaded runs, so neither method may run before then.
        /// </summary>
        ObservableCollection<Models.CloundDiskFileModel> fileList;
        ObservableCollection<VTreeViewItem> data;
        /// <summary>
        /// Stays "/" until a tree node is selected, so pressing OK without a selection targets the
        /// root.
        /// </summary>
        private string currentPath = "/";

        public MoveFileWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// When set, only this item is moved; when null, every selected entry of DocumentMentList
        /// is moved instead.
        /// </summary>
        public DoucmentItem ChooseItem { get; set; }

        /// <summary>
        /// Edited in place: moved items are removed from it, so the caller sees the change.
        /// </summary>
        public List<DoucmentItem> DocumentMentList { get; set; }

        #region 方法
        private void GoForward(VTreeViewItem v)
        {
            GetFileList(v.Tag.ToString(), 0,v);
        }

        #endregion

        #region 事件

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            fileList = new ObservableCollection<Models.CloundDiskFileModel>();

            GetFileList("/", 0);
        }

        /// <summary>
        /// Wraps every entry now in fileList in a tree node, numbered 1..n in listing order and
        /// linked to parent v, with ItemParent 0 when v is null. For example, three folders under a
        /// node with ItemId 4 become ids 1, 2 and 3, each with ItemParent 4.
        /// </summary>
        public List<VTreeViewItem> GetDirItems(VTreeViewItem v = null)
        {
            List<VTreeViewItem> items = new();
            for (int i = 0; i < fileList.Count; i++)
            {
                VTreeViewItem treeItem = new()
                {
                    ItemId = i + 1,
                    ItemName = fileList[i].name,
                    ItemParent = v == null ? 0 : v.ItemId,
                    Parent = v,
                    Tag = fileList[i].location,
                };

                items.Add(treeItem);
            }

            return items;
        }

        /// <summary>
        /// Turns a flat list into a hierarchy: nodes whose ItemParent equals parentid form this
        /// level, and each takes its own children recursively from the remaining nodes. For
        /// example, nodes {1 parent 0, 2 parent 1} with parentid 0 give node 1, whose Children hold
        /// node 2.
        /// </summary>
        public ObservableCollection<VTreeViewItem> getTrees(int parentid, VTreeViewItem parent, IEnumerable<VTreeViewItem> nodes)
        {
            IEnumerable<VTreeViewItem> childs = nodes.Where(x => x.ItemParent == parentid);
            IEnumerable<VTreeViewItem> other = nodes.Where(x => x.ItemParent != parentid);
            foreach (var item in childs)
            {
                item.Parent = parent;
                item.Children = getTrees(item.ItemId, item, other);
            }

            return new ObservableCollection<VTreeViewItem>(childs);
        }

        /// <summary>
        /// Keeps only entries whose type is 1. With no vitem the root collection is rebuilt, and
        /// with a vitem only its Children are replaced. An empty listing clears fileList but leaves
        /// the tree untouched, so the node keeps whatever children it had.
        /// </summary>
        private async void GetFileList(string path, int mediaTypes,VTreeViewItem vitem=null)
        {
            //获取数据
            var pagelists = await VLogic.GetCloundFileList(path, mediaTypes);
            fileList.Clear();
            if (pagelists.Count > 0)
            {
                foreach (var item in pagelists)
                {
                    if(item.type==1)
                    {
                        fileList.Add(item);
                    }
                }

                //构建树节点

                if (vitem == null)
                {
                    data = GetDirItems(null).ToObservableCollection();
                }
                else
                {
                    vitem.Children = GetDirItems(vitem).ToObservableCollection();
                }

                treeView.ItemsSource = data;
            }
        }


        /// <summary>
        /// 批量移动文件
        /// </summary>
        /// <param name="destPath"></param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task MoveFileBatch(string destPath)
        {
            // Each selected item is checked before any server call. A folder is skipped when the
            // destination is itself or its current parent, and a file is skipped when the
            // destination is its parent; each skip shows its own toast and sets unchanged. Any
            // exception, including Substring on a location without "/", ends in one failure toast.
            try
            {
                bool ok = false;
                bool unchanged = false;

                // Removal waits until after the loop, because removing from DocumentMentList while
                // foreach enumerates it throws InvalidOperationException.
                List<DoucmentItem> removeList = new();

                foreach (var item in DocumentMentList)
                {
                    if (item.m_isSelected)
                    {
                        if (item.type == (int)DoucmentType.dir)
                        {
                            // Parent folder, e.g. "/docs/work/a" gives "/docs/work".
                            string parentPath = item.location.Substring(0, item.location.LastIndexOf("/"));

                            if (item.location == destPath)
                            {
                                VLoding2.Loading(false);
                                VToastBox.ShowInvalid("文件位置无更改");
                                unchanged = true;
                                continue;
                            }
                            else
                            {
                                if (parentPath != destPath)
                                {
                                    // This fixed path is skipped silently, so it counts as neither
                                    // moved nor unchanged.
                                    if (item.location == "/我的云盘")
                                    {
                                        continue;
                                    }

                                    ok = await VLogic.MoveCloundFile(item.location, destPath);
                                    if (ok)
                                    {
                                        removeList.Add(item);
                                        continue;
                                    }
                                }
                                else
                                {
                                    VLoding2.Loading(false);
                                    VToastBox.ShowInvalid("文件夹位置无更改");
                                    unchanged = true;
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            if (item.location.Substring(0, item.location.LastIndexOf("/")) != destPath)
                            {
                                ok = await VLogic.MoveCloundFile(item.location, destPath);
                                if (ok)
                                {
                                    removeList.Add(item);
                                }
                            }
                            else
                            {
                                VLoding2.Loading(false);
                                VToastBox.ShowInvalid("文件位置无更改");
                                unchanged = true;
                                continue;
                            }
                        }
                    }
                }

                // If any item moved, one success toast is shown even when others failed. With no
                // moves and no skips, a failure toast is shown. If the only outcome was skips,
                // their own toasts already explained it.
                if (removeList.Count > 0)
                {
                    foreach (var item in removeList)
                    {
                        DocumentMentList.Remove(item);
                    }

                    VLoding2.Loading(false);
                    VToastBox.ShowSuccess("移动操作成功");
                }
                else if (!unchanged)
                {
                    VLoding2.Loading(false);
                    VToastBox.ShowError("移动操作失败");
                }
            }
            catch
            {
                VLoding2.Loading(false);
                VToastBox.ShowError("移动失败");
            }
        }

        /// <summary>
        /// 移动单个文件
        /// </summary>
        /// <param name="destPath"></param>
        /// <returns></returns>
        private async System.Threading.Tasks.ValueTask<bool> MoveFile(string destPath)
        {
            // Runs the batch checks on ChooseItem alone: a move onto itself or into its current
            // parent shows a toast and returns false with no server call, and /我的云盘 returns false
            // silently.
            bool result = false;


            string parentPath = ChooseItem.location.Substring(0, ChooseItem.location.LastIndexOf("/"));

            if (ChooseItem.location == destPath)
            {
                VToastBox.ShowInvalid("文件位置无更改");
                result = false;
            }
            else
            {
                if (parentPath != destPath)
                {
                    if (ChooseItem.location == "/我的云盘")
                    {
                        return false;
                    }

                    result = await VLogic.MoveCloundFile(ChooseItem.location, destPath);
                    if (!result)
                    {
                        VToastBox.ShowError("移动操作失败");
                    }
                }
                else
                {
                    VToastBox.ShowInvalid("文件位置无更改");
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 确认事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void okBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Disabled before the first await so repeated clicks start no second move. It is
            // re-enabled only by TreeView_SelectedItemChanged, so after a failed single move the
            // user must select a node again.
            okBtn.IsEnabled = false;
            // Captured before the delay, so a selection made while the overlay shows doesn't
            // change this move's destination.
            string destPath = this.currentPath;
            if (treeView.SelectedItem != null)
            {
                ((VTreeViewItem)treeView.SelectedItem).IsChecked = true;
            }

            VLoding2.Loading(true, "正在移动中...");
            await System.Threading.Tasks.Task.Delay(1000);

            try
            {
                // MoveFileBatch shows its own toasts and hides the overlay, and the window closes
                // whatever the outcome.
                if (ChooseItem == null)
                {
                    await MoveFileBatch(destPath);
                    this.Close();
                    return;
                }

                bool result = await MoveFile(destPath);

                // On false, MoveFile has already shown its toast, and the window stays open so the
                // user can pick another folder.
                VLoding2.Loading(false);
                if (result)
                { 
                    DocumentMentList.Remove(ChooseItem);
                    VToastBox.ShowSuccess("移动操作成功");
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Covers exceptions from MoveFile such as a failing server call; the window stays
                // open.
                VToastBox.ShowError("移动操作失败");
                VLoding2.Loading(false);
                Serilog.Log.Error(ex, "移动操作失败");
            }
        }

        private void closeBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void closeImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void TreeView_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            okBtn.IsEnabled = true;
            // The Background-priority callback reads SelectedItem after the current selection
            // change has finished processing, rather than taking it from the event arguments.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (NoArgDelegate)delegate
            {
                VTreeViewItem vitem = (VTreeViewItem)this.treeView.SelectedItem;
                if (vitem != null)
                {
                    currentPath = vitem.Tag;
                }
            });
        }


        //拖动
        private void Title_Move(Object sender, MouseButtonEventArgs e)
        {
            //拖动窗口
            this.DragMove();
        }
        #endregion

        private void treeViewItem_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void Expander_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The expander's DataContext is its node; every click fetches that folder from the
            // server again and replaces its children.
            VTreeViewItem vitem = ((System.Windows.Controls.Primitives.ToggleButton)sender).DataContext as VTreeViewItem;
            if (vitem != null)
                GoForward(vitem);
        }

        /// <summary>
        /// A concrete delegate type is needed because Dispatcher.BeginInvoke takes a Delegate, and
        /// an anonymous method can't be passed as a bare Delegate.
        /// </summary>
        private delegate void NoArgDelegate();


        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //关闭窗体
            this.Close();
        }
    }
}
