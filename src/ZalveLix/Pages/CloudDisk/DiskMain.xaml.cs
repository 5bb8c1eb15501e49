/*
 * Runs a cloud-disk file browser page. It loads disk capacity and per-category unread counts, then
 * fetches a folder listing, search results or an activity feed through VLogic and shows the
 * entries as DoucmentItem rows. Every listing passes through ShowPhoneList, which replaces the
 * Documents backing list; AddObservableCollection then moves entries into the bound MyDocuments
 * collection, 50 rows at a time, as the list is scrolled to its bottom. currentPath, isSearchFlag
 * and Filter record what is on screen, so that delete, rename, move and create-folder actions know
 * which listing to reload afterwards. Selection lives in each row's m_isSelected. The row
 * checkboxes and the select-all box keep the toolbar buttons in step with that selection and with
 * the remaining capacity held in cloudDiskTotal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Controls;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudDisk
{

    /// <summary>
    /// Interaction logic for DiskMain.xaml
    /// </summary>
    public partial class DiskMain : UserControl
    {

        /// <summary>
        /// Set from capacity.surplusB in LoadDiskCapacity. While it is zero, rows built afterwards
        /// hide their buttons and the selection handlers limit the toolbar to download and delete.
        /// </summary>
        private long cloudDiskTotal = default;

        /// <summary>
        /// Folder to open on load instead of the root. ShowDiskInfo consumes it once and sets it
        /// back to null. While it is non-null, GoFoward loads through UpdateListFormChuanShu.
        /// </summary>
        public string dir;
        //搜索标记
        public bool isSearchFlag = false;
        /// <summary>
        /// Number of Documents entries already handed out by GetDoucmentInfos. ShowPhoneList resets
        /// it to 0 for each new listing.
        /// </summary>
        private int count = 0;

        /// <summary>
        /// Category chosen by the type radio buttons, read from their Tag. Zero reloads the root;
        /// any value is passed to GetCloundFileList and to the red-dot clear request.
        /// </summary>
        public int Filter { get; set; }
        /// <summary>
        /// Path of the listing last loaded by UpdateList or UpdateListFormChuanShu. It is reused to
        /// reload after changes and serves as the target for new folders and uploads.
        /// </summary>
        private string currentPath = "";
        /// <summary>
        /// Navigation stack. Search_Click reads its top entry so that a second search marker is not
        /// pushed.
        /// </summary>
        private Stack<string> urlStack = new Stack<string>();

        /// <summary>
        /// Rows actually shown. Page_Loaded binds it as the ItemsSource of listMydocList, and it is
        /// filled page by page from Documents.
        /// </summary>
        private ObservableCollection<DoucmentItem> MyDocuments = new ObservableCollection<DoucmentItem>();

        /// <summary>
        /// When true, a successful delete also reloads capacity and the listing through
        /// ShowDiskInfo. Double-clicking a row and starting a search both set it to false.
        /// </summary>
        public bool reFlag = true;

        /// <summary>
        /// Full result of the latest listing. Only the slice before count has been turned into
        /// rows.
        /// </summary>
        private List<CloundDiskFileModel> Documents = new List<CloundDiskFileModel>();

        /// <summary>
        /// Counter that gives each row a distinct name, "Doc1", "Doc2" and so on. ShowPhoneList
        /// resets it to 1 per listing.
        /// </summary>
        private int docinx = 1;

        /// <summary>
        /// True while the activity feed is shown. Rows built in that state hide their checkbox and
        /// action icons.
        /// </summary>
        private bool bDiskHistory = false;

        /// <summary>
        /// Tag of the activity radio button last checked, passed on to GetDiskActivityList.
        /// </summary>
        private string bDiskHistoryTag = "0";
        public DiskMain()
        {
            InitializeComponent();
            // Turns the loading overlay off when the page leaves, so it does not stay visible if a
            // request was still running.
            Unloaded += DiskMain_Unloaded;
        }

        private void DiskMain_Unloaded(object sender, RoutedEventArgs e)
        {
            VLoding.Loading(false);
        }

        /// <summary>
        /// Shows the wdxx transfer indicator while any upload or download is running and hides it
        /// otherwise.
        /// </summary>
        public void SetChuanShuImg()
        {
            if (HttpFileTransfer.Current.IsUpload() || HttpFileTransfer.Current.IsDownload())
            {
                wdxx.Visibility = Visibility.Visible;
            }
            else
            {
                wdxx.Visibility = Visibility.Hidden;
            }
        }
        private void ShowDiskInfo()
        {
            // LoadDiskCapacity is async void and is not awaited. The capacity request and the
            // listing request below therefore run at the same time, and either may finish first.
            LoadDiskCapacity();
            // A folder handed in through dir is opened once; without it the root listing is
            // loaded.
            if (dir != null)
            {
                urlStack.Push(dir);
                GoFoward(dir);
                dir = null;
            }
            else
            {
                UpdateList("/");
            }
        }

        /// <summary>
        /// Fetches unread counts per category and writes them into the badge labels. A count above
        /// 99 shows as "...": 100 gives "...", 99 gives "99". An unsuccessful or unparsable result
        /// leaves the labels unchanged.
        /// </summary>
        async void GetRedbotlist()
        {
            var json = await Http.GetAsync(ApiUri.Redbotlist, V.CloundAuthorizationHeader);
            var result = json.Json<ApiResult<DiskRedDotModel>>();
            if (result != null && result.IsSuccess)
            {
                var redDot = result.As();
                lbimageNum.Content = redDot.image > 99 ? "..." : redDot.image.ToString();
                lbaudioNum.Content = redDot.audio > 99 ? "..." : redDot.audio.ToString();
                lbvideoNum.Content = redDot.video > 99 ? "..." : redDot.video.ToString();
                lbtextNum.Content = redDot.text > 99 ? "..." : redDot.text.ToString();
                lbapkNum.Content = redDot.apk > 99 ? "..." : redDot.apk.ToString();
                lbpackageNum.Content = redDot.package > 99 ? "..." : redDot.package.ToString();
                lbotherNum.Content = redDot.other > 99 ? "..." : redDot.other.ToString();
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The binding is set before any listing loads, so rows added later appear in the list.
            listMydocList.ItemsSource = MyDocuments;
            ShowDiskInfo();
            GetRedbotlist();
            // ScrollViewer1 searches the visual tree on each access. If no ScrollViewer is found,
            // paging by scroll is never hooked up and only the first page of rows is built.
            if (ScrollViewer1 != null)
            {
                ScrollViewer1.ScrollChanged += ScrollViewer_ScrollChanged;

            }
            SetChuanShuImg();
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Each time the view reaches its bottom, the next page of up to 50 rows is appended.
            if (isBootomScrollView((ScrollViewer)sender))
            {
                AddObservableCollection(MyDocuments);
            }
        }


        /// <summary>
        /// Takes the next slice from GetDoucmentInfos and builds one DoucmentItem control per
        /// entry. It copies the model fields, wires the double-click, checkbox and action-icon
        /// handlers, and appends the control to docs.
        /// </summary>
        private void AddObservableCollection(ObservableCollection<DoucmentItem> docs)
        {
            var dbitem = GetDoucmentInfos();
            if (dbitem != null)
            {
                foreach (var item in dbitem)
                {
                    DoucmentItem documentMyObj;
                    documentMyObj = new DoucmentItem
                    {
                        isShowBtn = cloudDiskTotal != 0
                    };
                    documentMyObj.Name = "Doc" + (docinx++).ToString();
                    documentMyObj.FileName = item.name;
                    // Drops everything from the last ':' onward, so "12:30:45" becomes "12:30". A
                    // value without ':' makes LastIndexOf return -1, and Substring then throws.
                    documentMyObj.CreateTime = item.getlastmodified.Substring(0, item.getlastmodified.LastIndexOf(":"));
                    documentMyObj.BgDocumentItem = item.bdbackground;
                    documentMyObj.m_isSelected = false;
                    documentMyObj.mimetype = item.mimetype;
                    documentMyObj.href = item.href;
                    documentMyObj.father_href = item.father_href;
                    documentMyObj.getetag = item.getetag;
                    documentMyObj.getlastmodified = item.getlastmodified;
                    documentMyObj.quota_available_bytes = item.quota_available_bytes;
                    documentMyObj.nodeid = item.nodeid;
                    documentMyObj.parentid = item.parentid;
                    documentMyObj.type = item.type;
                    documentMyObj.location = item.location;
                    documentMyObj.quota_used_bytes = $"{item.quota_used_bytes}";
                    documentMyObj.getcontentlength = $"{item.getcontentlength}";
                    // Activity rows have no checkbox or actions. Their icon and time label get
                    // margins that suit that layout.
                    if (bDiskHistory)
                    {
                        documentMyObj.spFullCheck.Visibility = Visibility.Hidden;
                        documentMyObj.spOperation.Visibility = Visibility.Hidden;
                        documentMyObj.imgFileType.Margin = new Thickness(30, 0, 0, 0);
                        documentMyObj.lbCreateTime.Margin = new Thickness(30, 0, 0, 0);
                    }
                    else
                    {
                        documentMyObj.spFullCheck.Visibility = Visibility.Visible;
                        documentMyObj.spOperation.Visibility = Visibility.Visible;
                        documentMyObj.imgFileType.Margin = new Thickness(30, 0, 0, 0);
                        documentMyObj.lbCreateTime.Margin = new Thickness(20, 0, 0, 0);
                    }
                    documentMyObj.HorizontalAlignment = HorizontalAlignment.Left;
                    documentMyObj.Padding = new Thickness(0);
                    documentMyObj.MouseDoubleClick += MyDocumentObj_MouseDoubleClick;
                    documentMyObj.ckbox.Click += Ckbox_Checked;
                    documentMyObj.imgDown.MouseLeftButtonUp += ImgDown_MouseLeftButtonUp;
                    documentMyObj.imgMove.MouseLeftButtonUp += ImgMove_MouseLeftButtonUp;
                    documentMyObj.imgEdit.MouseLeftButtonUp += ImgEdit_MouseLeftButtonUp;
                    documentMyObj.imgDel.MouseLeftButtonUp += ImgDel_MouseLeftButtonUp;
                    // While select-all is checked, newly loaded pages start selected so they match
                    // the header box. An indeterminate (null) box leaves them unselected.
                    if (this.fullCheck.IsChecked != null)
                    {
                        if ((bool)this.fullCheck.IsChecked)
                        {
                            documentMyObj.m_isSelected = true;
                        }
                    }
                    docs.Add(documentMyObj);
                }
            }
        }

        /// <summary>
        /// Page size used for lazy loading.
        /// </summary>
        private int row
        {
            get
            {
                return 50;
            }
        }


        /// <summary>
        /// Returns the next slice of Documents and advances count. With 120 entries, successive
        /// calls return 50 (count 50), then 50 (count 100), then 20, because 20 &lt; 50 and 120
        /// &gt; 50 (count 120), then nothing, because count equals Documents.Count. With 30
        /// entries, the first call gets all 30 through Take but sets count to 50. Later calls then
        /// skip past the end and return an empty slice.
        /// </summary>
        private IEnumerable<CloundDiskFileModel> GetDoucmentInfos()
        {
            IEnumerable<CloundDiskFileModel> Items = new List<CloundDiskFileModel>();
            // Nothing is returned when the listing is empty or has been fully handed out.
            if (count == Documents.Count || Documents.Count == 0)
            {
                return Items;
            }
            if (Documents.Count - count < row && Documents.Count > row)
            {
                Items = Documents.Skip(count).Take(Documents.Count - count);
                count = Documents.Count;
            }
            else
            {
                Items = Documents.Skip(count).Take(row);
                count = count + row;
            }
            return Items;
        }

        //判断是否滑动到底部  
        private bool isBootomScrollView(ScrollViewer view)
        {
            double verticalOffset = view.VerticalOffset;//滚动条Y轴上的位置
            double ViewHeight = view.ViewportHeight;//滚动条的Height
            double ExtentHeight = view.ExtentHeight;//ListBox控件中的子元素的高度
            // An offset of 0 is excluded, so an unscrolled view is never reported as being at the
            // bottom. Example: offset 400 + viewport 600 = extent 1000 returns true.
            if (verticalOffset != 0 && verticalOffset + ViewHeight == ExtentHeight)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private ScrollViewer ScrollViewer1
        {
            get { return this.listMydocList.FindVisualChild<ScrollViewer>(); }
        }

        /// <summary>
        /// Replaces the current listing with List. The reset is queued to the dispatcher at
        /// Background priority from a thread-pool task, so it runs on the UI thread after the
        /// calling handler returns. Callers that set currentPath and the breadcrumb after this call
        /// do so before the rows are rebuilt.
        /// </summary>
        private void ShowPhoneList(List<CloundDiskFileModel> List)
        {

            Task task = new Task(() =>
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {

                    MyDocuments.Clear();
                    Documents.Clear();
                    fullCheck.IsChecked = false;
                    docinx = 1;
                    // The passed list itself becomes the backing list.
                    Documents = List;
                    //把单页数量置为0
                    count = 0;
                    // Only the first page of up to 50 rows is built here; the rest follows on
                    // scrolling.
                    AddObservableCollection(MyDocuments);
                }));
            });
            task.Start();
        }

        /// <summary>
        /// Pushes path and loads it. While dir is still set, the ChuanShu variant is used, which
        /// also collapses the header and menu rows.
        /// </summary>
        public void GoFoward(string path)
        {
            urlStack.Push(path);
            if (dir != null)
            {
                UpdateListFormChuanShu(path);
            }
            else
            {
                UpdateList(path);
            }
        }

        private async void SearchFile(string fileName)
        {
            // The search button stays disabled until the request returns.
            btnSearch.IsEnabled = false;
            VLoding.Loading(true);
            var list = await VLogic.SearchCloundFile(fileName);
            VLoding.Loading(false);
            btnSearch.IsEnabled = true;
            // A null result leaves the current listing and the breadcrumb untouched. An empty
            // result shows the no-results panel and hides the list and bdmenu; otherwise the count
            // goes into lbSearchResult.
            if (list != null)
            {
                // Opens the result-count row. txtNameStr_TextChanged collapses it again once the
                // box is emptied.
                spSearchResult.Height = new GridLength(30);
                if (list.Count <= 0)
                {
                    SpSearchNull.Visibility = Visibility.Visible;
                    SpFileNull.Visibility = Visibility.Hidden;
                    listMydocList.Visibility = Visibility.Hidden;
                    bdmenu.Visibility = Visibility.Hidden;
                    lbSearchResult.Content = 0;
                }
                else
                {
                    SpSearchNull.Visibility = Visibility.Hidden;
                    SpFileNull.Visibility = Visibility.Hidden;
                    bdmenu.Visibility = Visibility.Visible;
                    listMydocList.Visibility = Visibility.Visible;
                    lbSearchResult.Content = list.Count;
                }
                // Called even for an empty result, so the previous rows are cleared.
                ShowPhoneList(list);
                SetCurrentUriPath("搜索结果");
            }
        }

        public async void UpdateList(string path)
        {
            // Leaves search mode, then disables the whole page and shows the overlay while
            // GetCloundFileList runs. An exception is logged, and finally re-enables the page with
            // the old rows still shown.
            isSearchFlag = false;
            try
            {
                IsEnabled = false;
                VLoding.Loading(true);
                var list = await VLogic.GetCloundFileList(path, Filter);
                // An empty folder keeps the list visible and shows the empty-folder panel.
                if (list.Count <= 0)
                {
                    SpSearchNull.Visibility = Visibility.Hidden;
                    SpFileNull.Visibility = Visibility.Visible;
                    listMydocList.Visibility = Visibility.Visible;
                }
                else
                {
                    SpSearchNull.Visibility = Visibility.Hidden;
                    SpFileNull.Visibility = Visibility.Hidden;
                    listMydocList.Visibility = Visibility.Visible;
                }
                ShowPhoneList(list);
                // currentPath changes only after the fetch has returned.
                currentPath = path;
                SetCurrentUriPath(currentPath);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ZalveLix");
            }
            finally
            {
                // createDirBtn is re-enabled on every exit, even if a selection handler had
                // disabled it.
                createDirBtn.IsEnabled = true;
                IsEnabled = true;
                VLoding.Loading(false);
            }
        }

        /// <summary>
        /// Works like UpdateList, with two differences: it leaves isSearchFlag unchanged, and it
        /// collapses the spHead and spMenu rows when the folder has entries.
        /// </summary>
        public async void UpdateListFormChuanShu(string path)
        {
            try
            {
                IsEnabled = false;
                VLoding.Loading(true);
                var list = await VLogic.GetCloundFileList(path, Filter);
                if (list.Count <= 0)
                {
                    SpSearchNull.Visibility = Visibility.Hidden;
                    SpFileNull.Visibility = Visibility.Visible;
                    listMydocList.Visibility = Visibility.Visible;
                }
                else
                {
                    spHead.Height = new GridLength(0);
                    spMenu.Height = new GridLength(0);
                    SpSearchNull.Visibility = Visibility.Hidden;
                    SpFileNull.Visibility = Visibility.Hidden;
                    listMydocList.Visibility = Visibility.Visible;
                }
                ShowPhoneList(list);
                currentPath = path;
                SetCurrentUriPath(currentPath);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ZalveLix");
            }
            finally
            {
                createDirBtn.IsEnabled = true;
                IsEnabled = true;
                VLoding.Loading(false);
            }
        }

        private void SetCurrentUriPath(string path)
        {
            // Rebuilds the breadcrumb. The first run, "云盘", restores the header and menu heights,
            // clears the search box and reloads the root. For "/a/b" the items are "a" and "b":
            // "a" reloads "/a", and "b" is the current level with no action. For "/" only the root
            // run is added. A value without slashes, such as "搜索结果", becomes a single inactive
            // run.
            var items = path.Trim('/').Split('/');
            string tmppath = "";
            List<Run> runs = new List<Run>();
            runs.Add(UINav.RunText("云盘", () =>
            {


                txtNameStr.Text = "";
                spHead.Height = new GridLength(72);
                spMenu.Height = new GridLength(32);
                listMydocList.Visibility = Visibility.Visible;
                UpdateList("/");
            }));
            if (path != "/")
            {
                for (int i = 0; i < items.Length; i++)
                {
                    tmppath += "/" + items[i];
                    if (i == items.Length - 1)
                    {
                        runs.Add(UINav.RunText(items[i], null));
                    }
                    else
                    {
                        // Copies tmppath into a per-iteration local. Without it, every lambda
                        // would capture the single tmppath variable and open the deepest path.
                        string s = null;
                        s = tmppath;
                        runs.Add(UINav.RunText(items[i], () =>
                        {
                            UpdateList(s);
                        }));
                    }
                }
            }

            UINav.ResetTitles(runs);

        }

        /// <summary>
        /// After confirmation, deletes either the selected rows of list (ChooseItem null, from the
        /// toolbar) or only ChooseItem (from its row icon). The prompt text depends on whether
        /// list[0] or ChooseItem is a folder: dtype is 1 for a folder and 0 otherwise, and it is
        /// compared with the DoucmentType values.
        /// </summary>
        private async void DeleteFile(List<DoucmentItem>? list, DoucmentItem? ChooseItem = null)
        {
            int dtype = 0;
            if (ChooseItem == null)
            {
                dtype = list[0].type == (int)DoucmentType.dir ? 1 : 0;
            }
            else
            {
                dtype = ChooseItem!.type == (int)DoucmentType.dir ? 1 : 0;
            }

            string dtitle = "";
            if (dtype == (int)DoucmentType.dir)
            {
                // dtitle stays empty when list is null or empty, or when dtype matches neither
                // value.
                if (list?.Count > 0)
                {
                    dtitle = "确定删除所选文件夹，包含文件夹里存储的文件？删除后将不可恢复！";
                }
            }
            if (dtype == (int)DoucmentType.file)
            {
                if (list?.Count > 0)
                {
                    dtitle = "确定删除所选文件？删除后将不可恢复！";
                }
            }

            try
            {

                if (VDialogBox.Show(this, dtitle, "删除", MessageBoxButton.OKCancel))
                {
                    VLoding.Loading(true);
                    if (ChooseItem == null)
                    {
                        // Counts as success when at least one selected item was deleted. For
                        // example, 2 of 3 succeeding still shows the success toast.
                        var datas = await RemuveCloundDiskitem(list);
                        VLoding.Loading(false);
                        if (datas.Count > 0)
                        {
                            VToastBox.ShowSuccess("删除成功");
                            // With reFlag set, ShowDiskInfo also reloads capacity and the root or
                            // dir listing. Then the search is rerun with the box's text in search
                            // mode, or the current folder is reloaded otherwise.
                            if (reFlag)
                            {
                                ShowDiskInfo();
                            }
                            if (isSearchFlag)
                            {
                                SearchFile(this.txtNameStr.Text);
                            }
                            else
                            {
                                UpdateList(currentPath);
                            }

                        }
                        else
                        {
                            VToastBox.ShowError("删除失败");
                        }
                    }
                    else
                    {
                        var deleteResult = await DeleteOne(ChooseItem.location);
                        VLoding.Loading(false);
                        if (deleteResult.IsSuccess)
                        {
                            VToastBox.ShowSuccess("删除成功");
                            if (reFlag)
                            {
                                ShowDiskInfo();
                            }

                            if (isSearchFlag)
                            {
                                SearchFile(this.txtNameStr.Text);
                            }
                            else
                            {
                                UpdateList(currentPath);
                            }
                        }
                        else
                        {
                            VToastBox.ShowError("删除失败");
                        }
                    }

                }


            }
            catch (Exception ex)
            {
                // Any exception shows the failure toast and clears the overlay. The other paths
                // clear it right after their awaited call.
                Log.Error(ex, "ZalveLix");
                VToastBox.ShowError("删除失败");
                VLoding.Loading(false);
                return;
            }
        }

        /// <summary>
        /// Deletes one item by its location through VLogic.
        /// </summary>
        internal static async ValueTask<ApiResult> DeleteOne(string fileName)
        {
            return await VLogic.DeleteCloundFile(fileName);
        }

        /// <summary>
        /// Deletes selected entries one after another, skipping unselected rows and the "/我的云盘"
        /// folder. Only the entries whose delete call reported success are returned; failures are
        /// dropped without an error.
        /// </summary>
        internal static async ValueTask<List<DoucmentItem>> RemuveCloundDiskitem(List<DoucmentItem>? DocumentMentList)
        {
            List<DoucmentItem> documents = new List<DoucmentItem>();

            foreach (var item in DocumentMentList)
            {
                if (item.m_isSelected && item.location != "/我的云盘")
                {
                    var deleteResult = await VLogic.DeleteCloundFile(item.location);
                    if (deleteResult.IsSuccess)
                    {
                        documents.Add(item);
                    }
                }
            }
            return documents;
        }

        private void CreateDir(string path)
        {
            // The dialog receives every displayed row through GetSelectItem, not only the selected
            // ones.
            CreateDirWindow window = new CreateDirWindow
            {
                Path = path,
                DocumentMentList = GetSelectItem(),
                Owner = V.MainWindow
            };
            // ShowDialog blocks until the dialog closes. On success in search mode, the main frame
            // gets a fresh DiskMain, and this instance still reloads path.
            window.ShowDialog();
            if (window.IsSuccess == true)
            {
                if (isSearchFlag == true)
                {
                    V.MainWindow.xMainFrame.Content = new DiskMain();
                }
                UpdateList(path);
            }
        }

        private void ModifyFile(DoucmentItem doucmentItem)
        {
            // Rename dialog for one row. Option picks the folder or file input box that the OK
            // handler validates.
            ModifyWindow modifyWindow = new ModifyWindow();
            modifyWindow.Owner = V.MainWindow;
            modifyWindow.Path = doucmentItem.location;
            modifyWindow.DocumentMentList = GetSelectItem();
            modifyWindow.FileName = doucmentItem.FileName;
            modifyWindow.Option = doucmentItem.type == (int)DoucmentType.dir ? ModifyWindow.ModifyOption.Directory : ModifyWindow.ModifyOption.File;
            // Attached before ShowDialog, which blocks until the dialog closes. An empty or
            // unchanged name gets a red message in lbModifyMark and returns without closing.
            // Otherwise ModifyFileName runs; success shows a toast and reloads currentPath,
            // failure shows the server's msg, and the dialog then closes.
            modifyWindow.okBtn.Click += async (sender, e) =>
            {
                modifyWindow.okBtn.IsEnabled = false;
                if (modifyWindow.Option == ModifyWindow.ModifyOption.Directory)
                {
                    if (modifyWindow.inputTextBox.Text == "")
                    {
                        modifyWindow.lbModifyMark.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                        modifyWindow.lbModifyMark.Content = "文件夹名称不能为空";
                        return;
                    }
                    else
                    {
                        if (modifyWindow.inputTextBox.Text == modifyWindow.FileName)
                        {
                            modifyWindow.lbModifyMark.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                            modifyWindow.lbModifyMark.Content = "输入名称有重复";
                            return;
                        }
                    }

                }

                if (modifyWindow.Option == ModifyWindow.ModifyOption.File)
                {
                    if (modifyWindow.inputTextBoxFile.Text == "")
                    {
                        modifyWindow.lbModifyMark.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                        modifyWindow.lbModifyMark.Content = "文件名称不能为空";
                        return;
                    }
                    else
                    {
                        if (modifyWindow.inputTextBoxFile.Text == modifyWindow.FileName)
                        {
                            modifyWindow.lbModifyMark.Foreground = new SolidColorBrush(Color.FromRgb(240, 70, 70));
                            modifyWindow.lbModifyMark.Content = "输入名称有重复";
                            return;
                        }

                    }

                }
                var result = await modifyWindow.ModifyFileName();
                if (result.IsSuccess)
                {
                    VToastBox.ShowSuccess("重命名成功");
                    UpdateList(currentPath);


                }
                else
                {
                    VToastBox.ShowError(result.msg);
                }
                modifyWindow.Close();

            };
            modifyWindow.ShowDialog();
            // Gives focus back to the main window after the modal dialog.
            modifyWindow.Owner.Activate();
        }

        /// <summary>
        /// Opens the move dialog with the row list and, when called from a row icon, the clicked
        /// item as ChooseItem. The listing is reloaded after the dialog closes, whatever the dialog
        /// did.
        /// </summary>
        private void MoveFile(List<DoucmentItem>? pathList, DoucmentItem? ChooseItem = null)
        {
            MoveFileWindow moveFileWindow = new MoveFileWindow
            {
                DocumentMentList = pathList,
                Owner = V.MainWindow,
                ChooseItem = ChooseItem,
            };
            moveFileWindow.ShowDialog();
            moveFileWindow.Owner.Activate();
            UpdateList(currentPath);
        }

        private void MyDocumentObj_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Folders open in place with the header and menu collapsed. Files of mimetype 0 or 10,
            // or larger than 20971520 bytes (20 × 1024 × 1024), are refused with a warning. Other
            // files are opened by URL or previewed after a temporary download.
            reFlag = false;
            DoucmentItem mydoc = (DoucmentItem)sender;
            //文件夹操作
            if (mydoc.type == (int)DoucmentType.dir)
            {
                spHead.Height = new GridLength(0);
                spMenu.Height = new GridLength(0);
                GoFoward(mydoc.location);
                return;
            }

            if (mydoc.mimetype == 0 || mydoc.mimetype == 10)
            {
                VToastBox.Show("暂不支持该格式文件在线浏览，请下载后查看", VToastState.Warning);
                return;
            }

            if (mydoc.getcontentlength.ToDouble() > 20971520)
            {
                VToastBox.Show("文件太大，暂不支持在线浏览，请下载后查看", VToastState.Warning);
                return;
            }


            // PreviewFile is async void, so its failures never reach this catch. The catch covers
            // WindowsShell.Start and the argument conversions.
            try
            {
                //视频文件特殊处理
                if (mydoc.mimetype == 3 || mydoc.mimetype == 4)
                {
                    // Builds the download address from the base URI, the user name and the
                    // location, and hands it to the shell instead of downloading first.
                    WindowsShell.Start(ApiUri.DownCloundFile + "/" + V.User.username + mydoc.location);
                }
                else
                {
                    //预下载文件预览
                    PreviewFile(mydoc.location, mydoc.FileName, mydoc.getcontentlength.ToInt64(), mydoc.nodeid);
                }
            }
            catch (Exception)
            {
                VToastBox.ShowWarning("文件预览异常");
            }
        }

        private void ImgDown_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The row is taken from the clicked icon's DataContext. The download is refused while
            // another one is running.
            var icon = (VIconFont)sender;
            var doc = (DoucmentItem)icon.DataContext;
            if (HttpFileTransfer.Current.IsDownload())
            {
                VToastBox.Show(this, "当前有文件正在下载，暂不能下载其它文件", 60, 170, 2000, VToastState.Warning);
                return;
            }
            FileDownloadSelector fileDownloadSelector = new FileDownloadSelector();
            fileDownloadSelector.Owner = V.MainWindow;
            fileDownloadSelector.Files.Clear();
            fileDownloadSelector.Files.Add(doc);
            fileDownloadSelector.ShowDialog();
        }

        private void ImgMove_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var icon = (VIconFont)sender;
            var doc = (DoucmentItem)icon.DataContext;
            // Passes every row plus the clicked one; MoveFileWindow receives the clicked row as
            // ChooseItem.
            MoveFile(MyDocuments.ToList(), doc);
        }

        private void ImgEdit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var icon = (VIconFont)sender;
            var doc = (DoucmentItem)icon.DataContext;
            ModifyFile(doc);
        }

        private void ImgDel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var icon = (VIconFont)sender;
            var doc = (DoucmentItem)icon.DataContext;
            // With ChooseItem set, only that row is deleted. The list only decides whether the
            // prompt text gets set.
            DeleteFile(MyDocuments.ToList(), doc);
        }

        private void Ckbox_Checked(object sender, RoutedEventArgs e)
        {
            // Recomputes the header box and toolbar after a row checkbox click. Some rows selected
            // and some not gives the indeterminate state (null), all selected gives true, and none
            // gives false with download, move and delete disabled.
            var lst = MyDocuments.ToList();
            if (lst.Exists(x => x.m_isSelected))
            {
                if (lst.Exists(x => !x.m_isSelected))
                {
                    fullCheck.IsChecked = null;
                }
                else
                {
                    fullCheck.IsChecked = true;
                }

                // With cloudDiskTotal at zero, only download and delete stay available.
                if (cloudDiskTotal == 0)
                {
                    createDirBtn.IsEnabled = false;
                    upBtn.IsEnabled = false;
                    downBtn.IsEnabled = true;
                    moveBtn.IsEnabled = false;
                    delBtn.IsEnabled = true;
                }
                else
                {
                    // Any selected folder disables the download button.
                    if (lst.Exists(x => x.type == (int)DoucmentType.dir && x.m_isSelected))
                    {
                        downBtn.IsEnabled = false;
                    }
                    else
                    {
                        downBtn.IsEnabled = true;
                    }
                    upBtn.IsEnabled = true;
                    moveBtn.IsEnabled = true;
                    delBtn.IsEnabled = true;
                }

                var docs = MyDocuments.ToList().Where(i => i.m_isSelected == true).ToList();
                // When "/我的云盘" is the only selection, it cannot be downloaded, moved or deleted.
                if (docs.Count == 1 && docs[0].location == "/我的云盘")
                {
                    downBtn.IsEnabled = false;
                    moveBtn.IsEnabled = false;
                    delBtn.IsEnabled = false;
                }

            }
            else
            {
                this.fullCheck.IsChecked = false;
                this.downBtn.IsEnabled = false;
                this.moveBtn.IsEnabled = false;
                this.delBtn.IsEnabled = false;
                this.createDirBtn.IsEnabled = true;
            }
        }

        //File预览预下载
        public async void PreviewFile(string path, string fileName, long fileSize, int fileid)
        {
            // Records the opening with CreateDiskRecord, downloads the file into a CloudPhone
            // folder under the temp path, and opens it with the shell.
            try
            {
                await VLogic.CreateDiskRecord(fileid);
                string savePath = Path.Combine(Path.GetTempPath() ?? string.Empty, "CloudPhone");
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }

                string baseDir = Path.GetFullPath(savePath);
                // Resolves the target path and refuses names that end up outside baseDir. "a.txt"
                // resolves inside the folder and passes; a rooted name, or one whose ".." segments
                // climb out, does not. The separator is appended so that a sibling folder whose
                // name only starts with the same text fails the prefix test.
                savePath = Path.GetFullPath(Path.Combine(baseDir, fileName));
                if (!savePath.StartsWith(baseDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    VToastBox.ShowWarning("文件预览失败，请稍后重试");
                    return;
                }
                VLoding.Loading(true);
                var downbool = await VLogic.DownLoadClondFile(path, savePath);
                if (!downbool)
                {
                    VLoding.Loading(false);

                    VToastBox.ShowWarning("文件预览失败，请稍后重试");
                    return;
                }
                WindowsShell.Start(savePath);
            }
            catch (Exception e)
            {
                VToastBox.Show("文件预览失败，请稍后重试", 60, 170, 2000, VToastState.None);
                Log.Error(e, "ZalveLix");

            }
            // Clears the overlay after success and after an exception. The early return at the
            // path check happens before the overlay was turned on.
            VLoding.Loading(false);

        }


        //搜索按钮
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // Enters search mode, collapses the header and menu, and turns off reFlag so deletes
            // in the results do not reload the root.
            isSearchFlag = true;
            reFlag = false;
            spHead.Height = new GridLength(0);
            spMenu.Height = new GridLength(0);

            #region 出入栈操作
            if (urlStack.Count == 0)
            {
                urlStack.Push(currentPath + "搜索结果");
            }
            else
            {
                // Stack.First returns the top entry, so a marker is pushed only when the last
                // pushed entry is not already one. For currentPath "/a" this pushes "/a/搜索结果".
                if (!urlStack.First().Contains("搜索结果"))
                {
                    urlStack.Push(currentPath + "/搜索结果");
                }
            }
            #endregion

            SearchFile(this.txtNameStr.Text);
        }

        private List<DoucmentItem>? GetSelectItem()
        {
            // Returns every displayed row, selected or not; callers filter on m_isSelected
            // themselves.
            return MyDocuments.ToList();
        }

        private void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            var docs = GetSelectItem().Where(x => x.m_isSelected == true);
            if (docs == null || docs.Count() == 0)
            {
                VToastBox.Show(this, "请选择文件!", 60, 170, 2000, VToastState.Warning);
                return;

            }

            // Passes all rows. RemuveCloundDiskitem then deletes only the selected ones.
            var ls = GetSelectItem();
            if (ls?.Count > 0)
            {
                DeleteFile(ls);
            }
        }

        private void MoveBtn_Click(object sender, RoutedEventArgs e)
        {
            var docs = GetSelectItem().Where(x => x.m_isSelected == true);
            if (docs == null || docs.Count() == 0)
            {
                VToastBox.Show(this, "请选择文件!", 60, 170, 2000, VToastState.Warning);
                return;

            }

            // Passes all rows; which of them get moved is decided by MoveFileWindow.
            var ls = GetSelectItem();
            if (ls?.Count > 0)
            {
                MoveFile(ls);
            }
        }

        private void CreateDirBtn_Click(object sender, RoutedEventArgs e)
        {
            CreateDir(currentPath);
        }

        private async void AppRadioType_Checked(object sender, RoutedEventArgs e)
        {
            // Leaves activity mode and restores the op row and titles if they had been collapsed.
            bDiskHistory = false;
            if (spOp.Height.Value == 0)
            {
                spOp.Height = new GridLength(52);
                spDocument.Margin = new Thickness(10, 0, 10, 10);
                spTitle.Visibility = Visibility.Visible;
                spTitle1.Visibility = Visibility.Hidden;
            }

            // Guards the case where the event fires before listMydocList is set.
            if (listMydocList != null)
            {
                var tag = ((RadioButton)sender).Tag.ToString();
                Filter = tag.ToInt32();

                if (Filter == 0)
                {
                    UpdateList("/");
                }
                else
                {
                    UpdateList(currentPath);
                }

                // Hides the badge of the chosen category, then asks the server to clear its count.
                // The response is ignored.
                switch (Filter)
                {
                    case 1:
                        lbimageNum.Visibility = Visibility.Hidden;
                        break;
                    case 2:
                        lbaudioNum.Visibility = Visibility.Hidden;
                        break;
                    case 3:
                        lbvideoNum.Visibility = Visibility.Hidden;
                        break;
                    case 4:
                        lbtextNum.Visibility = Visibility.Hidden;
                        break;
                    case 5:
                        lbapkNum.Visibility = Visibility.Hidden;
                        break;
                    case 6:
                        lbpackageNum.Visibility = Visibility.Hidden;
                        break;
                    case 7:
                        lbotherNum.Visibility = Visibility.Hidden;
                        break;
                }
                await Http.GetAsync(ApiUri.Redbotclear + $"?mediatypes={Filter}", V.CloundAuthorizationHeader);
            }
        }

        private void txtNameStr_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtNameStr.Text.Length == 0)
            {
                // Collapses the result-count row once the search box is emptied.
                spSearchResult.Height = new GridLength(0);
            }
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // Only selected files count; selected folders are ignored. At most 20 files are taken
            // at once, and the download is refused while another one is running.
            var docs = GetSelectItem().Where(x => x.m_isSelected == true && x.type == (int)DoucmentType.file);
            if (docs == null || docs.Count() == 0)
            {
                VToastBox.Show(this, "请选择要下载的文件!", 60, 170, 2000, VToastState.Warning);
                return;

            }

            if (HttpFileTransfer.Current.IsDownload())
            {
                VToastBox.Show(this, "当前有文件正在下载，暂不能下载其它文件", 60, 170, 2000, VToastState.Warning);
                return;
            }
            //线程数
            if (docs.Count() > 20)
            {
                VToastBox.Show(this, "只支持同时下载20个文件!", 60, 170, 2000, VToastState.Warning);
                return;

            }
            FileDownloadSelector downSe = new FileDownloadSelector();
            downSe.Owner = V.MainWindow;
            downSe.Files.Clear();
            foreach (var item in docs)
            {
                downSe.Files.Add(item);
            }

            downSe.ShowDialog();

        }

        //创建上传任务
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            // Refused while another upload runs. The root "/" is mapped to "/我的云盘" as the upload
            // target.
            if (HttpFileTransfer.Current.IsUpload())
            {
                VToastBox.Show(this, "当前有文件正在上传，暂不能上传其它文件", 60, 170, 2000, VToastState.Warning);
                return;
            }
            new FileUploadSelector { LocationPath = currentPath == "/" ? "/我的云盘" : currentPath, Owner = V.MainWindow }.ShowDialog();
        }







        /// <summary>
        /// Handles the select-all box. Checking it selects every loaded row, and later pages follow
        /// through AddObservableCollection. Unchecking or the null state deselects all rows and
        /// resets their background to "Transparent".
        /// </summary>
        private void fullCheck_Click(object sender, RoutedEventArgs e)
        {
            if (fullCheck.IsChecked != null)
            {
                if ((bool)fullCheck.IsChecked)
                {
                    if (cloudDiskTotal == 0)
                    {
                        createDirBtn.IsEnabled = false;
                        upBtn.IsEnabled = false;
                        downBtn.IsEnabled = true;
                        moveBtn.IsEnabled = false;
                        delBtn.IsEnabled = true;
                    }

                    foreach (var item in MyDocuments)
                    {
                        item.m_isSelected = true;
                    }

                    // A folder among the rows disables download and create-folder.
                    if (MyDocuments.ToList().Exists(x => x.type == (int)DoucmentType.dir))
                    {
                        downBtn.IsEnabled = false;
                        createDirBtn.IsEnabled = false;
                    }
                    else
                    {
                        downBtn.IsEnabled = true;
                    }
                    upBtn.IsEnabled = true;
                    moveBtn.IsEnabled = true;
                    delBtn.IsEnabled = true;
                }
                else
                {
                    this.fullCheck.IsChecked = false;
                    this.downBtn.IsEnabled = false;
                    this.moveBtn.IsEnabled = false;
                    this.delBtn.IsEnabled = false;
                    this.createDirBtn.IsEnabled = true;
                    foreach (var item in MyDocuments)
                    {
                        item.m_isSelected = false;
                        item.BgDocumentItem = "Transparent";
                    }
                }
            }
            else
            {
                this.fullCheck.IsChecked = false;
                this.downBtn.IsEnabled = false;
                this.moveBtn.IsEnabled = false;
                this.delBtn.IsEnabled = false;
                this.createDirBtn.IsEnabled = true;
                foreach (var item in MyDocuments)
                {
                    item.m_isSelected = false;
                    item.BgDocumentItem = "Transparent";
                }
            }
        }

        private void FullCheck_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void FullCheck_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void ListMydocList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }



        //云盘动态
        public async void GetDiskActivity(int page, int limit, string tag)
        {

            // Loads one page of the activity feed. A null response or empty data shows the empty
            // panel and hides the list without clearing MyDocuments.
            VLoding.Loading(true);
            var records = await VLogic.GetDiskActivityList(page, limit, tag);
            if (records != null)
            {
                var list = records.As().data ?? new List<CloundDiskFileModel>();
                if (list.Count <= 0)
                {
                    SpSearchNull.Visibility = Visibility.Hidden;
                    SpFileNull.Visibility = Visibility.Visible;
                    listMydocList.Visibility = Visibility.Hidden;
                }
                else
                {
                    listMydocList.Visibility = Visibility.Visible;
                    SpSearchNull.Visibility = Visibility.Hidden;
                    SpFileNull.Visibility = Visibility.Hidden;
                    ShowPhoneList(list);
                }
            }
            else
            {
                SpSearchNull.Visibility = Visibility.Hidden;
                SpFileNull.Visibility = Visibility.Visible;
                listMydocList.Visibility = Visibility.Hidden;
            }
            VLoding.Loading(false);

        }
        //动态
        private void DiskActivity_Checked(object sender, RoutedEventArgs e)
        {
            // Switches to activity mode before loading so rows are built without checkboxes. The
            // feed is always requested as page 1 with 30 entries.
            bDiskHistory = true;
            bDiskHistoryTag = ((RadioButton)sender).Tag.ToString();

            spOp.Height = new GridLength(0);
            spDocument.Margin = new Thickness(10, 10, 10, 10);
            spTitle.Visibility = Visibility.Hidden;
            spTitle1.Visibility = Visibility.Visible;
            GetDiskActivity(1, 30, bDiskHistoryTag);
        }


        private void bdSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // Highlights the search border while the box has focus.
            bdSearch.BorderBrush = "#3666F2".Brush();
        }

        private void bdSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            bdSearch.BorderBrush = "#E9E9E9".Brush();
        }

        private void ImgKuoRong_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The "云盘" breadcrumb run links back to this same instance.
            UINav.Navigate(new BuyDisk { DiskFilter = 0 }, new List<Run> { UINav.RunText("云盘", this), UINav.RunText("云盘扩容", null) });

        }

        private void imgDiskDetails_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UINav.Navigate(new DiskSpaceDetails { DiskSpacefilter = 1 }, new List<Run> { UINav.RunText("云盘", this), UINav.RunText("存储空间详情", null) });

        }

        private void imgUpList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            UINav.Navigate(new ChuanShuPage { ChuanShufilter = 2 }, new List<Run> { UINav.RunText("云盘", this), UINav.RunText("传输列表", null) });

        }
        //buydisk
        private void btnBuyDisk_Click(object sender, RoutedEventArgs e)
        {
            UINav.Navigate(new BuyDisk { DiskFilter = 0 }, new List<Run> { UINav.RunText("云盘", this), UINav.RunText("云盘扩容", null) });
        }



        //顶部盘容量加载
        private async void LoadDiskCapacity()
        {
            // Disables the page while fetching. A total of "0MB" swaps the main panel for the
            // purchase panel.
            double relative = 0;
            VLoding.Loading(true);
            this.IsEnabled = false;
            var capacity = await VLogic.GetCapacityDetails();
            this.IsEnabled = true;
            VLoding.Loading(false);
            if (capacity != null)
            {
                if (capacity.inTotal == "0MB")
                {
                    spMain.Visibility = Visibility.Hidden;
                    spbuyDisk.Visibility = Visibility.Visible;
                }
                else
                {
                    spMain.Visibility = Visibility.Visible;
                    spbuyDisk.Visibility = Visibility.Hidden;

                }
                cloudDiskTotal = capacity.surplusB;
                relative = capacity.relative.ToDouble();
                lbTotal.Content = "/共" + capacity.inTotal;
                lbIsLeft.Content = "剩" + capacity.surplus;
                //解决diskmain 相对容量弹跳问题
                if (relative > 50)
                {
                    bdRelativeNum.HorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    bdRelativeNum.HorizontalAlignment = HorizontalAlignment.Right;
                }
                // The marker moves 3 units per percent, so 40% puts it at 120.
                bdRelative.Margin = new Thickness(relative * 3, -20, 0, 0);
                lbRelative.Content = relative.ToString() + "%";
                // Bar width scales bdTotal by the rounded-up percentage. With a width of 300 and
                // 42.3%, the ceiling is 43 and the bar is 129; at 2% the result of 6 is raised to
                // the minimum of 15.
                var wid = bdTotal.Width * (Math.Ceiling(relative) / 100);
                bdUsed.Width = wid < 15 ? 15 : wid;
                // With no remaining capacity, select-all is cleared and create, upload and move
                // are disabled.
                if (cloudDiskTotal == 0)
                {
                    this.fullCheck.IsChecked = false;
                    this.createDirBtn.IsEnabled = false;
                    this.upBtn.IsEnabled = false;
                    this.moveBtn.IsEnabled = false;
                }

            }
        }
    }
}
