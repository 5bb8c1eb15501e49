/*
 * Runs synchronized control of several cloud phones: devices are added to or removed from a
 * server-side multi-control session, one WebSocket is opened per link the session returns, and
 * queued commands are fanned out. LoopSendWsCommandAsync stores the session model and a fresh
 * per-link ConnectionState dictionary in fields. SyncAddDevice and GroupControlSendListOrderText
 * later reuse those fields. Two polling loops run while SyncOperateSelected is true: one forwards
 * strings from Commands to every connected socket, the other forwards PaasCommands to each
 * selected phone's MediaStreamClient. When the WebSocket loop ends it disposes every client and
 * stops the server session.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.WebSockets;
using System.Text.Json;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;
using ZalveLix.WindowViews;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class MultiWinMonitorViewModel : ViewModelBase
    {
        #region 同步操控

        /// <summary>
        ///  添加设备
        /// </summary>
        /// <param name="vm"></param>
        /// <returns></returns>
        public async Task<bool> SyncAddDevice(MachineMonitorItemViewModel vm)
        {
            // Acts only after LoopSendWsCommandAsync has stored a model with a non-empty sessionId
            // while sync mode is on; otherwise it returns false without calling the server.
            if (!SyncOperateSelected || multiControlModel == null || string.IsNullOrEmpty(multiControlModel.sessionId))
            {
                return false;
            }

            try
            {
                var result =
                    await VLogic.MultiControlAdd(new List<long>() { vm.PhoneVM.Phone.userCardId },
                        multiControlModel.sessionId);
                // Matches both a null result and an unsuccessful one; with a null result the toast
                // falls back to the default text.
                if (result is not { IsSuccess: true })
                {
                    VToastBox.ShowWarning(result?.msg ?? "添加设备失败");
                    return false;
                }

                var response = result.As();

                // 处理返回的links（无论是否全部成功）
                if (response != null)
                {
                    // 处理成功添加的links
                    if (response.links?.Count > 0)
                    {
                        // Skips links already in the session list or already tracked in
                        // newConnectionStates, so a repeated link never gets a second socket or a
                        // reset state. Example: session links [A, B] and response links [B, C]
                        // give newLinks [C].
                        var newLinks = response.links.Where(link =>
                            !multiControlModel.links.Contains(link) &&
                            !newConnectionStates.ContainsKey(link)).ToList();

                        foreach (var link in newLinks)
                        {
                            // While multiControlModel still refers to the model passed to the
                            // running loop, this is the same list that loop hands to
                            // TryRecoverDisconnectedClients, so the new links also become eligible
                            // for reconnect retries.
                            multiControlModel.links.Add(link);
                        }

                        // 启动新连接
                        if (newLinks.Count > 0)
                        {
                            // This call is not awaited for connection: it only seeds states and
                            // starts the background connect tasks, so the method returns before
                            // the sockets are open.
                            StartAllConnectionsAsync(newLinks, newConnectionStates);
                        }
                    }

                    // 记录失败信息
                    if (response.failList?.Count > 0)
                    {
                        // Partial failures are only logged; the device is still marked
                        // synchronized and the method still returns true.
                        Log.Warning("添加设备部分失败: {0}", string.Join(",", response.failList));
                    }
                }

                vm.IsSynchronize = true;
                vm.IsEnabled = true;
                vm.Selected = true;
                // TryAdd keyed by vm.Id leaves an existing entry untouched, so adding the same
                // device twice does not change SelectedItemCount.
                PhoneSelectedList.TryAdd(vm.Id, vm);
                SelectedItemCount = PhoneSelectedList.Count;
                return true;
            }
            catch (Exception ex)
            {
                // An exception thrown before the flags are set leaves the device unselected,
                // because the UI state is only changed after the response is handled.
                Log.Error(ex, nameof(SyncAddDevice));
                VToastBox.ShowWarning("添加设备异常");
                return false;
            }
        }

        /// <summary>
        ///  移除设备
        /// </summary>
        /// <param name="vm"></param>
        /// <returns></returns>
        public async Task<bool> SyncRemoveDevice(MachineMonitorItemViewModel vm)
        {
            // Same precondition as SyncAddDevice: a live session with a sessionId and sync mode
            // switched on.
            if (!SyncOperateSelected || multiControlModel == null || string.IsNullOrEmpty(multiControlModel.sessionId))
            {
                return false;
            }

            // With exactly two devices selected, removing one would leave a single device in the
            // session.
            if (PhoneSelectedList.Count == 2)
            {
                VToastBox.ShowWarning("同步操作最少需要两台设备，无法再减少");
                return false;
            }

            // Reference comparison with the main device; that device stays in the session for as
            // long as it is the main one.
            if (MainMonitorSyncVM == vm)
            {
                VToastBox.ShowWarning("不能移除主控设备");
                return false;
            }

            // The toast says a streaming device cannot be cancelled; the phone id is used as the
            // key.
            if (V.OpenedWindows.ContainsKey(vm.PhoneVM.Phone.id))
            {
                VToastBox.ShowWarning("不能取消正在推流的设备");
                return false;
            }

            try
            {
                var result =
                    await VLogic.MultiControlReduce(new List<long>() { vm.PhoneVM.Phone.userCardId },
                        multiControlModel.sessionId);
                if (result is not { IsSuccess: true })
                {
                    VToastBox.ShowWarning(result?.msg ?? "移除设备失败");
                    return false;
                }

                // Local state is reset only after the server confirms the reduction: the sync
                // flag, selection and master reference are cleared, and the preview image
                // restarts.
                vm.IsSynchronize = false;
                vm.Selected = false;
                vm.SetMaster(null);
                vm.StartPreviewImage();
                PhoneSelectedList.TryRemove(vm.Id, out var _);
                SelectedItemCount = PhoneSelectedList.Count;


                // The earlier check refused ids that were already present, so a window is found
                // here only if one appeared during the awaited server call.
                if (V.OpenedWindows.TryGetValue(vm.PhoneVM.Phone.id, out var window))
                {
                    // Dispatcher.Invoke runs Close on the window's own thread and blocks until it
                    // finishes, as WPF requires for window calls made from another thread.
                    window.Dispatcher.Invoke(window.Close);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(SyncRemoveDevice));
                VToastBox.ShowWarning("移除设备异常");
                return false;
            }
        }


        /// <summary>
        /// 循环给所有终端队列 发送ws命令 （双控模式）
        /// </summary>
        public async void LoopSendWsCommandAsync(MultiControlModel model)
        {
            // The model and a new state dictionary are stored in fields so that SyncAddDevice,
            // SyncRemoveDevice and GroupControlSendListOrderText act on this same session and
            // these same sockets.
            multiControlModel = model;
            newConnectionStates = new ConcurrentDictionary<string, ConnectionState>();
            bool shuttingDown = false;

            try
            {
                var sw = System.Diagnostics.Stopwatch.StartNew();
                // 初始化并启动所有连接
                StartAllConnectionsAsync(model.links, newConnectionStates);
                // The time logged covers only starting the background connect tasks, because
                // StartAllConnectionsAsync does not wait for any socket to open.
                Log.Warning("开始连接过程，耗时: {0}s", sw.Elapsed.TotalSeconds);
                // Starts the second loop without awaiting it; both loops poll SyncOperateSelected
                // and end when it turns false.
                LoopSendPaasCommandAsync();
                // 主要命令处理循环
                while (SyncOperateSelected && !shuttingDown)
                {
                    // Each dequeued command is awaited until every connected socket has finished
                    // sending it, so commands go out in queue order.
                    if (Commands.TryDequeue(out var command))
                    {
                        await SendCommandToActiveClientsAsync(command, newConnectionStates);
                    }
                    else
                    {
                        // 尝试恢复断开的连接
                        TryRecoverDisconnectedClients(model.links, newConnectionStates);
                        // Idle pass: recovery is attempted only when the queue is empty, then the
                        // loop polls again after 50 ms.
                        await Task.Delay(50);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "LoopSendWsCommand出错");
            }
            finally
            {
                // Runs on a normal exit and after an exception: clients in the current field
                // dictionary are disposed, then the session named by this model's sessionId is
                // stopped.
                await CleanupResourcesAsync(newConnectionStates, model.sessionId);
            }
        }

        public async void LoopSendPaasCommandAsync()
        {
            try
            {
                // Mounts are fetched one by one in list order before any command is forwarded; an
                // exception here goes to the catch block, and this loop then never starts.
                foreach (var phone in OrderPhoneSelectedList())
                {
                    await phone.GetCloudPhoneMount();
                }

                while (SyncOperateSelected)
                {
                    // Each command is sent to every selected follower; phones without a
                    // MediaStreamClient are skipped for that command only.
                    if (PaasCommands.TryDequeue(out var command))
                    {
                        foreach (var sub in OrderPhoneSelectedList())
                        {
                            if (sub.MediaStreamClient is null)
                            {
                                continue;
                            }

                            // The main device is excluded, so only the other selected phones
                            // receive the command.
                            if (sub == Self?.MainMonitorSyncVM)
                            {
                                continue;
                            }

                            // Op codes 0 to 10 select the client call; any other value falls
                            // through to default and is dropped.
                            switch (command.op)
                            {
                                //Home
                                case 0:
                                    sub.MediaStreamClient.SendKeyGroupControl((int)KeyCode.KEYCODE_HOME);
                                    break;
                                //Back
                                case 1:
                                    sub.MediaStreamClient.SendKeyGroupControl((int)KeyCode.KEYCODE_BACK);
                                    break;
                                //MultiTask
                                case 2:
                                    sub.MediaStreamClient.SendKeyGroupControl((int)KeyCode.KEYCODE_APP_SWITCH);
                                    break;
                                //VolumeUp
                                case 3:
                                    sub.MediaStreamClient.SendKeyGroupControl((int)KeyCode.KEYCODE_VOLUME_UP);
                                    break;
                                //VolumeDown
                                case 4:
                                    sub.MediaStreamClient.SendKeyGroupControl((int)KeyCode.KEYCODE_VOLUME_DOWN);
                                    break;
                                //Menu
                                case 5:
                                    sub.MediaStreamClient.SendKeyGroupControl(067);
                                    break;

                                //RequestKeyCode
                                case 6:
                                    // The key code from the command is forwarded unchanged.
                                    sub.MediaStreamClient.SendKeyGroupControl(command.keyCode);
                                    break;

                                //SendAndroidTouchEvent
                                case 7:
                                    // All touch fields, including the pointer id, are passed
                                    // through unchanged for each follower.
                                    sub.MediaStreamClient.SendMultiTouchGroupControl(command.action, command.x,
                                        command.y, command.width, command.height, command.id);
                                    break;

                                //OpenSystemInputMethod
                                case 8:
                                    sub.MediaStreamClient.OpenNativeInputMethodGroupControl();
                                    break;

                                //CloseSystemInputMethod
                                case 9:
                                    sub.MediaStreamClient.CloseNativeInputMethodGroupControl();
                                    break;

                                //SendText
                                case 10:
                                    // The text is put on the device clipboard and then pasted, not
                                    // typed key by key.
                                    sub.MediaStreamClient.SendToClipboardAndExecutePaste(command.text);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        await Task.Delay(50);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged only; after an exception this loop is not restarted while the WebSocket
                // loop keeps running.
                Log.Error(ex, $"LoopSendWsCommand出错");
            }
        }

        /// <summary>
        /// 启动所有连接（后台并行）
        /// </summary>
        private void StartAllConnectionsAsync(
            List<string> links,
            ConcurrentDictionary<string, ConnectionState> connectionStates)
        {
            // Each link's state is replaced by a fresh one with RetryCount 0 and IsConnecting true
            // before its task starts. Recovery passes therefore ignore the link until that attempt
            // finishes. A link listed twice ends up with the later state.
            foreach (var link in links)
            {
                // 初始化连接状态
                connectionStates[link] = new ConnectionState
                {
                    Link = link,
                    IsConnected = false,
                    RetryCount = 0,
                    IsConnecting = true
                };
                // 启动后台连接任务
                // 不await，让连接过程在后台进行
                EstablishConnectionAsync(link, connectionStates);
            }
        }

        /// <summary>
        /// 建立单个连接
        /// </summary>
        private async Task EstablishConnectionAsync(
            string link,
            ConcurrentDictionary<string, ConnectionState> connectionStates)
        {
            try
            {
                // 创建带超时的取消令牌
                using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                // The 5-second budget covers both StartAsync and the 50 ms settle delay; handlers
                // are attached before the start so that events raised while connecting are caught.
                var client = new WatsonWebsocket.WatsonWsClient(new Uri(link));
                client.EnableStatistics = false;
                // 配置WebSocket选项
                ConfigureWebSocketOptions(client);
                // 设置事件处理器
                SetupEventHandlers(client, link);
                try
                {
                    // 连接服务器（带超时控制）
                    await client.StartAsync().WaitAsync(timeoutCts.Token);
                    // 等待连接稳定（50ms）
                    await Task.Delay(50, timeoutCts.Token);
                    // The client is stored in the state and marked connected only if it still
                    // reports Connected after the settle delay.
                    if (client.Connected)
                    {
                        Log.Information("多控制连接已建立: {0}", link);
                        // 更新连接状态
                        if (connectionStates.TryGetValue(link, out var state))
                        {
                            state.Client = client;
                            state.IsConnected = true;
                            state.IsConnecting = false;
                        }
                    }
                    else
                    {
                        // 连接建立失败，关闭客户端
                        client.Dispose();
                        // Clearing both flags makes the link eligible for
                        // TryRecoverDisconnectedClients on its next idle pass, until its retry
                        // limit is reached.
                        if (connectionStates.TryGetValue(link, out var state))
                        {
                            state.IsConnected = false;
                            state.IsConnecting = false;
                        }
                        Log.Warning("多控制连接建立失败: {0}", link);
                    }
                }
                catch (OperationCanceledException)
                {
                    // 处理超时异常
                    client.Dispose();
                    // The timeout cancellation is turned into a TimeoutException so the outer
                    // handler logs it separately from other connect errors.
                    throw new TimeoutException("连接" + link + "超时");
                }
            }
            catch (TimeoutException)
            {
                // Like the other failure paths, this leaves the link not connected and not
                // connecting, so a retry can pick it up.
                if (connectionStates.TryGetValue(link, out var state))
                {
                    state.IsConnected = false;
                    state.IsConnecting = false;
                }
                Log.Warning("连接到 {0} 超时", link);
            }
            catch (Exception ex)
            {
                if (connectionStates.TryGetValue(link, out var state))
                {
                    state.IsConnected = false;
                    state.IsConnecting = false;
                }
                Log.Error(ex, "无法连接到终端 {0}", link);
            }
        }

        /// <summary>
        /// 发送命令到所有活动客户端
        /// </summary>
        private async Task SendCommandToActiveClientsAsync(
            string command,
            ConcurrentDictionary<string, ConnectionState> connectionStates)
        {
            // 并行发送到所有活动连接
            var sendTasks = new List<Task>();
            // ConcurrentDictionary.Values returns a snapshot, so states added while this method
            // runs are not included in this send.
            foreach (var state in connectionStates.Values)
            {
                if (state.IsConnected && state.Client != null)
                {
                    // Each send runs on the thread pool and catches its own errors, so the awaited
                    // WhenAll never throws. One slow socket still holds back the next queued
                    // command.
                    sendTasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            if (state.Client.Connected)
                            {
                                await state.Client.SendAsync(command, WebSocketMessageType.Text);
                            }
                            else
                            {
                                // The socket is marked disconnected so recovery can reopen it;
                                // this command is not sent to it again.
                                state.IsConnected = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "发送命令失败: {0}", state.Link);
                            state.IsConnected = false;
                        }
                    }));
                }
            }

            // When no socket is connected the command is dropped, not put back on the queue.
            if (sendTasks.Count > 0)
            {
                await Task.WhenAll(sendTasks);
            }
        }

        /// <summary>
        /// 尝试恢复断开的连接
        /// </summary>
        private void TryRecoverDisconnectedClients(
            List<string> links,
            ConcurrentDictionary<string, ConnectionState> connectionStates)
        {
            // Only links that have a state are retried, at most three times each. RetryCount is
            // reset only when StartAllConnectionsAsync recreates the state, so a link that
            // reconnects and drops again draws on the same three retries.
            foreach (var link in links)
            {
                if (connectionStates.TryGetValue(link, out var state) &&
                    !state.IsConnected &&
                    !state.IsConnecting &&
                    state.RetryCount < 3) // 最大重试3次
                {
                    state.RetryCount++;
                    // IsConnecting is set before the attempt starts, so the next idle pass 50 ms
                    // later does not launch a second attempt for the same link.
                    state.IsConnecting = true;

                    // 先清理旧的客户端
                    if (state.Client != null)
                    {
                        // The returned task is not awaited, so the old client shuts down in the
                        // background while the new connection is built.
                        SafeDisposeAsync(state.Client);
                        state.Client = null;
                    }


                    // 重试连接
                    Log.Warning("尝试重新连接 {0} (第 {1} 次尝试)", link, state.RetryCount);
                    EstablishConnectionAsync(link, connectionStates);
                }
            }
        }

        /// <summary>
        /// 清理资源
        /// </summary>
        private async Task CleanupResourcesAsync(
            ConcurrentDictionary<string, ConnectionState> connectionStates, string sessionId)
        {
            // 关闭所有连接
            foreach (var state in connectionStates.Values)
            {
                // Clients are closed one after another; SafeDisposeAsync logs its own errors, so
                // one failing client does not stop the rest.
                if (state.Client != null)
                {
                    await SafeDisposeAsync(state.Client);
                }
            }


            if (!string.IsNullOrEmpty(sessionId))
            {
                try
                {
                    var result = await VLogic.MultiControlStop(sessionId);
                    // The server's message is logged whatever the outcome of the stop call.
                    Log.Warning("多控制会话已停止: {0}", result?.msg);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "停止多控制会话时出错");
                }
            }
        }

        /// <summary>
        /// 配置WebSocket客户端选项
        /// </summary>
        private void ConfigureWebSocketOptions(WatsonWebsocket.WatsonWsClient client)
        {
            client.ConfigureOptions(options =>
            {
                // No proxy and no per-message deflate compression are used, default credentials
                // are not sent, and keep-alive pings go out every 2 seconds.
                options.Proxy = null;
                options.DangerousDeflateOptions = null;
                options.UseDefaultCredentials = false;
                options.KeepAliveInterval = TimeSpan.FromSeconds(2);
            });
        }

        /// <summary>
        /// 设置事件处理器
        /// </summary>
        private void SetupEventHandlers(WatsonWebsocket.WatsonWsClient client, string link)
        {
            client.MessageReceived += (_, e) =>
            {
                // Binary frames are ignored. Text is decoded as UTF-8, and blank or non-JSON text
                // is dropped without logging.
                if (e.MessageType != WebSocketMessageType.Text) return;
                var str = System.Text.Encoding.UTF8.GetString(e.Data.ToArray());
                try
                {
                    // 空值或空字符串检查
                    if (string.IsNullOrWhiteSpace(str) || !str.IsValidJson())
                    {
                        return;
                    }

                    // 解析 JSON
                    var root = V.ParseElement(str);
                    // 获取消息类型
                    var type = V.As<string>(root, "type");
                    // 剪贴板任务
                    if (type is "KeyoardInfo" or "cutting")
                    {
                        // Only the two clipboard message types are handled. Any non-zero status
                        // maps to 1 and zero stays 0; for example, status 3 becomes 1.
                        string taskId = V.As<string>(root, "data.taskId");
                        int status = V.As<int>(root, "data.status");
                        // The handler runs on the socket's thread, so every open
                        // ClipboardStatusListView is updated through the application dispatcher.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            var listView = VDialogPageView.GetList<ClipboardStatusListView>();
                            listView.ForEach(view =>
                            {
                                if (view.DataContext is ClipboardStatusListViewModel vm)
                                {
                                    vm.SetStatus(taskId, status != 0 ? 1 : 0);
                                }
                            });
                        });
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"{str} MessageReceived\n");
                }
            };

            // These handlers only log; a disconnect does not change ConnectionState, which still
            // counts as connected until a send finds Connected false.
            client.ServerDisconnected += (_, _) => { Log.Warning("多控制连接已断开: {0}", link); };
            client.ServerConnected += (_, _) => Log.Information("多控制连接已建立: {0}", link);
        }

        /// <summary>
        /// 安全关闭连接
        /// </summary>
        private async Task SafeDisposeAsync(WatsonWebsocket.WatsonWsClient client)
        {
            try
            {
                // StopAsync is called only on a connected client, and Dispose always runs. Errors
                // are logged, not rethrown, so callers' loops continue.
                if (client.Connected)
                {
                    await client.StopAsync();
                }

                client.Dispose();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "关闭WebSocket连接时出错");
            }
        }


        /// <summary>
        /// 批操作-向输入框中发送文本
        /// </summary>
        /// <param name="texts"></param>
        public static async ValueTask<List<ClipboardStatusListItemViewModel>?> GroupControlSendListOrderText(
            List<string?> texts, bool agentInput, int start)
        {
            // Texts are paired with the ordered selected phones by index, and count is the smaller
            // of the two sizes. For example, 5 texts and 3 phones send 3 texts, and the last 2 are
            // ignored.
            var copys = new List<ClipboardStatusListItemViewModel>();
            var list = Self?.OrderPhoneSelectedList();
            var count = texts.Count > list?.Count ? list.Count : texts.Count;
            if (count <= 0)
            {
                return copys;
            }

            for (var i = 0; i < count; i++)
            {
                // A phone with a media stream gets its text directly over that client: as
                // clipboard content when agentInput is false, as typed text when it is true. No
                // status entry is recorded for it.
                if (list?[i].MediaStreamClient != null)
                {
                    if (!agentInput)
                    {
                        list[i].MediaStreamClient?.SendClipBoardForControl(texts[i]);
                    }
                    else
                    {
                        list[i].MediaStreamClient?.SendTextForControl(texts[i]);
                    }
                }
                else
                {
                    // Without a media stream, the text is sent through the multi-control sockets.
                    // The current start value is passed to the command builder and stored as
                    // TaskId; the MessageReceived handler later calls SetStatus with a reply's
                    // data.taskId.
                    string copyCode = "";
                    if (agentInput)
                    {
                        copyCode = VVideoCommand.InputText(texts[i], 1, $"{start}");
                    }
                    else
                    {
                        copyCode = VVideoCommand.Cutting(texts[i], $"{start}");
                    }

                    // copyCode is inserted as-is as the value of data, and the target field
                    // carries the phone's userCardId.
                    var commandStr =
                        $"{{ \r\n    \"target\":\"{list[i].PhoneVM.Phone.userCardId}\",\r\n    \"type\":\"fd\",\r\n    \"data\":{copyCode}\r\n}}";

                    copys.Add(new ClipboardStatusListItemViewModel()
                        { DiskName = list[i].PhoneVM.DiskName, CopyText = copyCode, Status = 2, TaskId = $"{start}" });
                    // Sent on the dictionary created by LoopSendWsCommandAsync, so every connected
                    // socket receives it. Status 2 marks the entry as pending until a reply
                    // arrives.
                    await Self.SendCommandToActiveClientsAsync(commandStr, Self.newConnectionStates);
                }

                // start advances once per paired text in both branches, so task ids follow text
                // order. For example, start 10 with three texts gives 10, 11 and 12.
                start++;
            }

            return copys;
        }

        /// <summary>
        /// 百分比获取控件宽高
        /// </summary>
        /// <param name="viewMode"></param>
        /// <returns></returns>
        public (double ItemWidth, double ItemHeight, int FontSize, double BHeight, double BSize,
            double DiskNameWidth) GetItemViewSize(
                string viewMode)
        {
            // The 100% size is 270 by 480, and the other presets scale it; at 60%, 270 × 0.6 = 162
            // and 480 × 0.6 = 288. Landscape swaps width and height and keeps the other four
            // values. At 20% the last three values are 0, and an unknown mode falls back to the
            // 60% values.
            return viewMode switch
            {
                "100%" => screenDirection == VScreenDirection.Portrait
                    ? (270, 480, 12, 30, 20, 160)
                    : (480, 270, 12, 30, 20, 160), // 竖屏 // 横屏
                "80%" => screenDirection == VScreenDirection.Portrait
                    ? (216, 384, 12, 28, 18, 140)
                    : (384, 216, 12, 28, 18, 140), // 竖屏 // 横屏
                "60%" => screenDirection == VScreenDirection.Portrait
                    ? (162, 288, 12, 25, 16, 100)
                    : (288, 162, 12, 25, 16, 100), // 竖屏 // 横屏
                "40%" => screenDirection == VScreenDirection.Portrait
                    ? (108, 192, 11, 22, 14, 70)
                    : (192, 108, 11, 22, 14, 70), // 竖屏 // 横屏
                "20%" => screenDirection == VScreenDirection.Portrait
                    ? (54, 96, 10, 0, 0, 0)
                    : (96, 54, 10, 0, 0, 0), // 竖屏 // 横屏
                _ => screenDirection == VScreenDirection.Portrait
                    ? (162, 288, 12, 25, 16, 100)
                    : (288, 162, 12, 25, 16, 100)
            };
        }

        #endregion
    }
}
