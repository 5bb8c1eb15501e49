/*
 * Lets the user pick apps to stop on a group of cloud phones. Common apps come from a local SQLite
 * table of packages stopped before, and the other apps are asked from the first phone, either
 * through its media stream client callback or through a websocket hunt request answered in
 * MessageReceived. Ok merges the checked apps from both lists, saves them to SQLite so Loaded
 * lists them as common next time, and sends one group control call per app for all CloudPhones.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.SevenBytes;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class BatchStopViewModel : ViewModelBase
{
    [ObservableProperty] ObservableCollection<AppPackageViewModel> commonAppList = [];
    [ObservableProperty] ObservableCollection<AppPackageViewModel> noCommonAppList = [];
    public List<MachineMonitorItemViewModel>? CloudPhones { get; set; }
    /// <summary>
    /// Each read yields a new random number from 100000 to 999999, so two uses never share a value
    /// by design.
    /// </summary>
    string taskId => new Random().Next(100000, 100_0000).ToString();
    public void Loaded()
    {
        // The table is created before Select runs.
        VSQLite.CreateTable<AppPackageModel>();
        VSQLite.Select<AppPackageModel>().ForEach(x => CommonAppList.Add(new AppPackageViewModel(x)));
        GetAppList();
    }

    public void UnLoaded()
    {
    }
    public void Close()
    {
        VDialogPageView.Get(View)?.Close();
    }
    public void Ok()
    {
        if (CloudPhones == null)
        {
            return;
        }
        var window = VDialogPageView.Get(View);
        if (window == null)
        {
            return;
        }
        var commons = CommonAppList.Where(x => x.IsChecked).ToList();
        var noCommons = NoCommonAppList.Where(x => x.IsChecked).ToList();
        if (commons.Count == 0 && noCommons.Count == 0)
        {
            VMessageDialogViewModel.ShowDialog(window, "提示", "请选择需要停止的应用！");
            return;
        }
        // Union merges the two checked lists into one list of apps to stop.
        var all = commons.Union(noCommons).ToList();
        var list = all.Select(x => new dj<string, string>(x.AppPackage.PackageName, x.AppPackage.AppName)).ToList();
        new dk<string, string, List<dj<string, string>>>("closeAppWithPackage", taskId ?? "", list).Json();
        all.ForEach(x => VSQLite.InsertNew(x.AppPackage));
        // Called once per app with the whole phone list and action code 2.
        all.ForEach(x => MultiWinMonitorViewModel.Self?.OneGroupControl(CloudPhones, 2, x));

        VMessageDialogViewModel.ShowDialog(window, "提示", " 停止操作已提交,将在1-2分钟内完成,若未能正常停\n止,请进入设备内手动操作");
        window.Close();
    }

    async void GetAppList()
    {
        if (CloudPhones == null)
        {
            return;
        }
        // Only the first phone is asked; its app list stands for the whole group.
        if (CloudPhones[0].MediaStreamClient != null)
        {
            // The callback copies Label into AppName and PackageName2 into PackageName before
            // wrapping, then replaces NoCommonAppList; common apps are not filtered out on this
            // path.
            CloudPhones[0].MediaStreamClient.CloudPhoneAppInfoListResult = apps =>
            {
                apps.ForEach(x =>
                {
                    x.AppName = x.Label;
                    x.PackageName = x.PackageName2;
                });
                NoCommonAppList = apps.Select(x => new AppPackageViewModel(x)).AddRange();
            };
            CloudPhones[0].MediaStreamClient.GetAllAppList();
        }
        else
        {
            await CloudPhones[0].HuntAppList(taskId, MessageReceived);
        }
    }
    void MessageReceived(object sender, WatsonWebsocket.MessageReceivedEventArgs e)
    {
        // Marshals onto the dialog's UI thread; once the dialog is gone, Get returns null and the
        // message is dropped.
        VDialogPageView.Get(View)?.Dispatcher.Invoke(() =>
        {
            if (e.MessageType != System.Net.WebSockets.WebSocketMessageType.Text)
            {
                return;
            }
            var json = Encoding.UTF8.GetString(e.Data);
            // Text messages of any other type are ignored.
            if ("huntAppList" != json.As<string>("type"))
            {
                return;
            }
            var apps = json.As<List<AppPackageModel>>("data");
            // Walks backwards so RemoveAt does not shift entries not yet visited; with three apps
            // where index 1 is common, index 2 is checked, index 1 removed, then index 0 checked.
            for (int i = apps.Count - 1; i >= 0; i--)
            {
                var app = apps[i];
                if (CommonAppList.Any(x => x.AppPackage.PackageName == app.PackageName))
                {
                    apps.RemoveAt(i);
                }
            }
            NoCommonAppList = apps.Select(x => new AppPackageViewModel(x)).AddRange();
        });
    }
}
