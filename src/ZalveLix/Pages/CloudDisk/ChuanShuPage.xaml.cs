/*
 * Shows the cloud disk transfer list and switches between upload and download tasks held by
 * HttpFileTransfer.Current. RdoChecked rebuilds the list from the engine's snapshot, wrapping each
 * task in a Row that computes its percent, state text and button visibility. Refresh reruns
 * RdoChecked for whichever tab is checked and updates DiskMain's transfer icon. The per-task
 * buttons act on the HttpFileInfo in their Tag and then refresh. Between rebuilds, a one-second
 * timer, running from Loaded to Unloaded, makes each Row re-raise its bindings so progress keeps
 * moving.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Common;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudDisk
{
    /// <summary>
    /// 传输列表：云盘上传与下载任务
    /// </summary>
    public partial class ChuanShuPage : UserControl
    {
        /// <summary>
        /// 2 打开下载页，其他打开上传页
        /// </summary>
        public int ChuanShufilter { get; set; }

        /// <summary>
        /// 传输中每秒刷新进度（传输引擎只在开始、暂停、结束时回调）
        /// </summary>
        private readonly DispatcherTimer progressTimer = new() { Interval = TimeSpan.FromSeconds(1) };

        public ChuanShuPage()
        {
            InitializeComponent();
            // Reads the rows currently in xList. A rebuild replaces ItemsSource, and the next tick
            // picks up the new rows.
            progressTimer.Tick += (_, _) => xList.Items.OfType<Row>().ToList().ForEach(x => x.Update());
            // Stopping on Unloaded keeps ticks away from a page that is no longer shown. Loaded
            // starts the timer again if the page returns.
            Unloaded += (_, _) => progressTimer.Stop();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ChuanShufilter 2 opens the download tab; any other value, including the default 0,
            // opens upload.
            RdoChecked(ChuanShufilter == 2 ? rdoDownload : rdoUpload);
            progressTimer.Start();
        }

        /// <summary>
        /// 选中上传或下载页并刷新列表
        /// </summary>
        public void RdoChecked(RadioButton rdo)
        {
            // Transfer callbacks may arrive on other threads, so the call is re-run synchronously
            // on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => RdoChecked(rdo));
                return;
            }
            // A button that is not yet checked is only checked here, with no rebuild. The list is
            // rebuilt when this runs with an already checked button, for example from Rdo_Checked
            // with its sender.
            if (rdo.IsChecked != true)
            {
                rdo.IsChecked = true;
                return;
            }
            var type = rdo == rdoUpload ? HttpFileTransferType.Upload : HttpFileTransferType.Download;
            // A null list from the engine becomes an empty one, so the count and placeholder below
            // still work.
            var list = HttpFileTransfer.Current.ToList(type)?.Select(x => new Row(x)).ToList() ?? new();
            xList.ItemsSource = list;
            // Hidden, not Collapsed, so the placeholder keeps its layout space.
            tbNone.Visibility = list.Count == 0 ? Visibility.Visible : Visibility.Hidden;
            // For example, 2 running tasks of 5 listed gives "进行中 2 / 共 5". The first number is
            // the engine's own count of Processing tasks of this type.
            lbCount.Text = $"进行中 {HttpFileTransfer.Current.Count(type, HttpFileState.Processing)} / 共 {list.Count}";
        }

        private void Rdo_Checked(object sender, RoutedEventArgs e)
        {
            // Skips calls made before xList exists, which can happen while the page is still being
            // built.
            if (xList != null)
            {
                RdoChecked((RadioButton)sender);
            }
        }

        /// <summary>
        /// The parameter is ignored. It lets Refresh serve as the per-task callback passed to
        /// Restart.
        /// </summary>
        private void Refresh(HttpFileInfo _ = null)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => Refresh());
                return;
            }
            RdoChecked(rdoUpload.IsChecked == true ? rdoUpload : rdoDownload);
            // Updates the transfer icon only when DiskMain is the current control; otherwise the
            // call returns null and nothing happens.
            VWindow.GetCurrentUserControl<DiskMain>()?.SetChuanShuImg();
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            HttpFileTransfer.Current.Stop(((HttpFileInfo)((Button)sender).Tag).Id);
            Refresh();
        }

        private void Restart_Click(object sender, RoutedEventArgs e)
        {
            // Refresh runs once now to show the state change, and again whenever the engine
            // invokes it for this task.
            HttpFileTransfer.Current.Restart(((HttpFileInfo)((Button)sender).Tag).Id, Refresh);
            Refresh();
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            var info = (HttpFileInfo)((Button)sender).Tag;
            // A running task must be paused before it can be removed.
            if (info.State == HttpFileState.Processing)
            {
                VToastBox.ShowWarning("请先暂停该任务");
                return;
            }
            HttpFileTransfer.Current.Clear(info);
            Refresh();
        }

        private void StopAll_Click(object sender, RoutedEventArgs e)
        {
            HttpFileTransfer.Current.StopAll();
            Refresh();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the tab being shown, and refuses while any task of that type is still
            // running.
            if (rdoUpload.IsChecked == true ? HttpFileTransfer.Current.IsUpload() : HttpFileTransfer.Current.IsDownload())
            {
                VToastBox.ShowWarning("有任务正在进行，请稍后再清空");
                return;
            }
            if (rdoUpload.IsChecked == true)
            {
                HttpFileTransfer.Current.ClearUpload();
            }
            else
            {
                HttpFileTransfer.Current.ClearDownload();
            }
            Refresh();
        }

        /// <summary>
        /// 列表中的一行
        /// </summary>
        private class Row : ObservableObject
        {
            public Row(HttpFileInfo info)
            {
                Info = info;
            }

            /// <summary>
            /// 进度与状态随传输变化，通知界面重读
            /// </summary>
            public void Update() => OnPropertyChanged(string.Empty);

            public HttpFileInfo Info { get; }

            public string Name => Info.Name;

            public string Size => V.GetFileSizeString(Info.Size);

            /// <summary>
            /// Completed always shows 100. Uploads use uploadSize / Size, so 512 of 2048 bytes
            /// gives 25. Downloads use Form / Lenght, so 300 of 1200 gives 25. The &gt; 0 checks
            /// avoid dividing by zero, and any other case shows 0.
            /// </summary>
            public double Percent => Info.State == HttpFileState.Completed ? 100 : Info switch
            {
                LocalFileInfo l when l.Size > 0 && l.CurrentUplaodInfo != null => l.CurrentUplaodInfo.uploadSize * 100.0 / l.Size,
                DownloadFileInfo d when d.Lenght > 0 => d.Form * 100.0 / d.Lenght,
                _ => 0
            };

            /// <summary>
            /// Processing shows Percent with no decimals, so 24.6 becomes "25%". Every state not
            /// listed, including any added later, shows "失败".
            /// </summary>
            public string StateText => Info.State switch
            {
                HttpFileState.Waiting or HttpFileState.Started => "等待中",
                HttpFileState.Processing => $"{Percent:0}%",
                HttpFileState.Stopping => "已暂停",
                HttpFileState.Completed => "已完成",
                _ => "失败"
            };

            /// <summary>
            /// The pause button shows only while a task runs, and the restart button only while it
            /// is paused; they are never shown together.
            /// </summary>
            public Visibility StopVisible => Info.State == HttpFileState.Processing ? Visibility.Visible : Visibility.Collapsed;

            public Visibility RestartVisible => Info.State == HttpFileState.Stopping ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
