/*
 * Supports a multi-window phone monitor view model by rerunning the search whenever the search
 * text changes, holding per-connection websocket state and two command queues shared by every
 * instance, and saving the current phone group order as JSON in the user data directory.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ZalveLix.Services;
using ZalveLix.Views;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using Newtonsoft.Json;
using ZalveLix.Models;
using WatsonWebsocket;
using System;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using ZalveLix.Views.CloudPhone;
using ZalveLix.Controls;
using Serilog;
namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class MultiWinMonitorViewModel : ViewModelBase
    {
        partial void OnSearchTextChanged(string value)
        {
            Search(value);
        }


        /// <summary>
        /// Tracks one websocket client's link and connection progress, including its retry count
        /// and whether a connect is already underway.
        /// </summary>
        class ConnectionState
        {
            public WatsonWsClient? Client { get; set; }
            public bool IsConnected { get; set; }
            public int RetryCount { get; set; }
            public bool IsConnecting { get; set; }
            public string Link { get; set; } = "";
        }

        /// <summary>
        /// Being static, these queues are shared by every instance, and ConcurrentQueue lets
        /// different threads enqueue and dequeue without extra locking.
        /// </summary>
        static readonly ConcurrentQueue<string> Commands = new();
        static readonly ConcurrentQueue<(int op, int keyCode, string text, int action, int x, int y, int width, int height, int id)> PaasCommands = new();

        private async void SaveGroupOrder()
        {
            try
            {
                // Each group's list position becomes its saved index, so groups A, B, C are stored
                // as (A,0), (B,1), (C,2).
                var groupList = PhoneGroupList
                    .Select((group, index) => new GroupOrderData(group.GroupId, index))
                    .ToList();

                var json = JsonExtends.Json(groupList);
                // Replaces any earlier group_order.json with the full current order.
                await File.WriteAllTextAsync(
                    Path.Combine(V.UserDataDir, "group_order.json"),
                    json
                );
            }
            catch (Exception exc)
            {
                // The method is async void, so a failure is logged here rather than passed to the
                // caller.
                Log.Error(exc, "OnDropChanged");
            }
        }
    }
}
