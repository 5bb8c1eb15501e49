/*
 * Lists the apps installed on the first of the selected cloud phones, lets the user filter and
 * tick them, and sends an uninstall or start command to all selected phones. The list arrives
 * either through that phone's media stream callback or as a websocket reply. Both paths fill the
 * raw apps list, and Search filters it to rebuild AppList. Suffix chooses the operation and has to
 * match the text literals that Cmd tests.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using WatsonWebsocket;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class CloudPhoneAppOperateViewModel : ViewModelBase
{
    [ObservableProperty]
    private bool? allChecked = false;

    [ObservableProperty]
    private string searchText;

    [ObservableProperty]
    private ObservableCollection<AppPackageViewModel> appList = new();

    [ObservableProperty]
    private Visibility isNoneVisibility;

    /// <summary>
    /// Every constructor call sets this, so it refers to the most recently created instance.
    /// </summary>
    public static CloudPhoneAppOperateViewModel Self { get; private set; }

    public string Suffix { get; set; } //要执行的操作

    public List<MachineMonitorItemViewModel> CloudPhones { get; set; }


    /// <summary>
    /// Holds the unfiltered list from the last reply. Each path rebuilds AppList from it as new
    /// item view models, so ticks are lost on every search or refresh.
    /// </summary>
    List<AppPackageModel> apps = new();

    // 获取应用列表的任务id
    string taskId => $"{new Random().Next(100000, 1000000)}";

    private Window Window => VDialogPageView.Get(View);


    public CloudPhoneAppOperateViewModel()
    {
        Self = this;
    }

    public async void Loaded()
    {
        await Task.Delay(1000);
        GetAppList();
    }

    public void UnLoaded()
    {

    }

    public void Close()
    {
        Window.Close();
    }

    public void Move()
    {
        if (Mouse.LeftButton == MouseButtonState.Pressed)
            Window.DragMove();
    }

    public void ClearText()
    {
        SearchText = "";
    }

    public void Search(RoutedEventArgs args)
    {
        // Key events other than Enter are ignored, and any other routed event, such as a button
        // click, runs the filter.
        if (args is KeyEventArgs e)
            if (e.Key != Key.Enter)
                return;

        if (string.IsNullOrWhiteSpace(SearchText))
            AppList = apps.Select(x => new AppPackageViewModel(x)).AddRange();
        else
            AppList = apps.Where(x => x.AppName.Contains(SearchText)).Select(x => new AppPackageViewModel(x)).AddRange();

        if (AppList.Count == 0)
            IsNoneVisibility = Visibility.Visible;
        else
            IsNoneVisibility = Visibility.Collapsed;
    }

    public void AllCheckBox()
    {
        // A three-state box clicked while checked reports null. That is treated as unticked, so
        // every item is cleared.
        AllChecked ??= false;

        AppList.ForEach(x => x.IsChecked = AllChecked.GetValueOrDefault());
    }

    public void ItemCheckBox()
    {
        // With 2 of 5 ticked the header becomes indeterminate (null), while an empty list gives 0
        // == 0 and marks it checked.
        var count = AppList.Count(x => x.IsChecked);

        if (count == AppList.Count)
        {
            AllChecked = true;
        }
        else if (count > 0)
        {
            AllChecked = null;
        }
        else
        {
            AllChecked = false;
        }
    }

    public void Cmd()
    {
        if (CloudPhones == null)
            return;

        var checkedItems = AppList.Where(x => x.IsChecked).ToList();

        if (checkedItems.Count() == 0)
        {
            VToastBox.Show(Window, "请选择要" + Suffix + "的应用", 60, 170);
            return;
        }
        else if (checkedItems.Count() > 1 && Suffix == "启动")
        {
            VToastBox.Show(Window, "只能选择一个要" + Suffix + "的应用", 60, 170);
            return;
        }

        VLoding.Loading(Window, true);

        // Uninstall sends operation code 0 once per app and start sends 1 once. Any other Suffix
        // sends nothing, but the dialog below still appears.
        if (Suffix == "卸载")
        {
            //云机群控/全选并卸载
            checkedItems.ForEach(x => MultiWinMonitorViewModel.Self?.OneGroupControl(CloudPhones, 0, x));
        }
        else if (Suffix == "启动")
        {
            //云机群控/全选并启动
            MultiWinMonitorViewModel.Self?.OneGroupControl(CloudPhones, 1, checkedItems[0]);
        }

        VLoding.Loading(Window, false);

        //提示框
        VDialogBox.Show(Window, new Run[]
        {
            new Run(Suffix + "应用指令已发送" + Environment.NewLine) { Foreground = "#333333".Brush(), FontSize = 13 },
            new Run("若" + Suffix + "失败可重试") { Foreground = "#333333".Brush(), FontSize = 12 }
        });

        //刷新应用列表
        GetAppList();
    }



    #region 网络请求

    void MessageReceived(object sender, MessageReceivedEventArgs e)
    {
        // Only text frames whose type is huntAppList are handled, and other messages on the socket
        // are ignored.
        if (e.MessageType == WebSocketMessageType.Text)
        {
            var msg_text = Encoding.UTF8.GetString(e.Data);
            if ("huntAppList" != msg_text.As<string>("type"))
                return;

            apps = msg_text.As<List<AppPackageModel>>("data");
            AppList = apps.Select(x => new AppPackageViewModel(x)).AddRange();
            if (AppList.Count == 0)
                IsNoneVisibility = Visibility.Visible;
            else
                IsNoneVisibility = Visibility.Collapsed;
        }
    }

    async void GetAppList()
    {
        // A null or empty CloudPhones stops here, and only the first phone's apps are ever listed.
        if (CloudPhones?.Count is not > 0)
            return;

        if (CloudPhones[0].MediaStreamClient != null)
        {
            // Assigning here replaces any earlier callback. It copies Label and PackageName2 into
            // the fields the list and search read, then rebuilds the view the same way the
            // websocket path does.
            CloudPhones[0].MediaStreamClient.CloudPhoneAppInfoListResult = apps =>
            {
                apps.ForEach(x =>
                {
                    x.AppName = x.Label;
                    x.PackageName = x.PackageName2;
                });

                this.apps = apps;

                AppList = apps.Select(x => new AppPackageViewModel(x)).AddRange();
                if (AppList.Count == 0)
                    IsNoneVisibility = Visibility.Visible;
                else
                    IsNoneVisibility = Visibility.Collapsed;
            };

            CloudPhones[0].MediaStreamClient.GetAllAppList();
        }
        else
        {
            //获取其中一个云机的应用列表
            await CloudPhones[0].HuntAppList(taskId, MessageReceived);
        }
    }

    #endregion

}
