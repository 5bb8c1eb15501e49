using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ZalveLix.Models.Org;
using ZalveLix.Services;
using ZalveLix.ViewModels.VCloudPhone;
using ZalveLix.Views;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DeviceStatus = ZalveLix.Models.DeviceStatus;
using GroupType = ZalveLix.Models.GroupType;
using IsNumeric = ZalveLix.Helper.IsNumeric;
using ZalveLix.ViewModels.Root;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using Newtonsoft.Json;
using ZalveLix.Models;
using ZalveLix.Services.BottomService;
using ZalveLix.ViewModels.CloudPhone.Player;
using ZalveLix.VMessage;
using WatsonWebsocket;
using System;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using ZalveLix.Helper;
using ZalveLix.Views.CloudPhone;
using Downloader;
using ZalveLix.Core.Common;
using ZalveLix.Helper.Webscoket;
using ZalveLix.Views.VMonitorCenter.VController;
using ZalveLix.Controls;
using ZalveLix.Models.Monitor;
using ZalveLix.Services.CloudPhone;
using ZalveLix.Helper.VDatabase;
using Serilog;
namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class MultiWinMonitorViewModel : ViewModelBase
    {
        [ObservableProperty] private double virItemHeight;


        [ObservableProperty] private ObservableCollection<PhoneItemViewModel> phoneList;

        [ObservableProperty] private ObservableCollection<MultiWinMonitorGroupViewModel> phoneGroupList;
        [ObservableProperty] private ObservableCollection<MachineMonitorItemViewModel> phoneItemList;
        [ObservableProperty] private ObservableCollection<PhoneItemViewModel> searchPhoneList;


        partial void OnSearchTextChanged(string value)
        {
            Search(value);
        }


        class ConnectionState
        {
            public WatsonWsClient? Client { get; set; }
            public bool IsConnected { get; set; }
            public int RetryCount { get; set; }
            public bool IsConnecting { get; set; }
            public string Link { get; set; } = "";
        }

        static readonly ConcurrentQueue<string> Commands = new();
        static readonly ConcurrentQueue<(int actionType, int isCallStatus, string phoneId, int rendCodecType, int streamType, int audioAttribute, int backpackForce, (int width, int height))> PaasCommands = new();

        private async void SaveGroupOrder()
        {
            try
            {
                var groupList = PhoneGroupList
                    .Select((group, index) => new GroupOrderData(group.GroupId, index))
                    .ToList();

                var json = JsonExtends.Json(groupList);
                await File.WriteAllTextAsync(
                    Path.Combine(V.UserDataDir, "group_order.json"),
                    json
                );
            }
            catch (Exception exc)
            {
                Log.Error(exc, "OnDropChanged");
            }
        }
    }
}
