using System.Numerics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using BY;
using System.Reflection.Emit;
using SkiaSharp;
using System.Text.Json;
using System.Net.WebSockets;
using ZalveLix.Business;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.Media;
using ZalveLix.Foundation.External;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Foundation;
using QRCoder;
using System.Net.NetworkInformation;
using System.Threading.Channels;
using System.Data.Common;

namespace ZalveLix.ViewModels;

public partial class VMediaChannelViewModel : ViewModelBase
{
    public async void Connect()
    {
        static bool TryGetSwitch(string name, out bool isEnabled)
        {
            return AppContext.TryGetSwitch(name, out isEnabled);
        }

        if (View == null) return;

		try
		{
            bool preLink = true;
            Definitions.ForEach(SetDefinitionItem);
            Definition = definitionItem?.Name;
            if (definitionItem != null)
                definitionItem.IsSelected = true;

            if (preLink)
            {
                PreLinkMode = "请求数据链接";
                int execTimeLimit = 30 * 1000;
                while (isLoaded)
                {
                    ApiResult<RbdModel>? api = await VLogic.GetRbd2(Phone.id);
                    if (api == null)
                    {
                        ErrorVisibility = Visibility.Visible;
                        ReportCardLinkLog("", DateTime.Now, 5, 2, "http error");
                        return;
                    }

                    RbdModel? rbd = api.As();
                    if (api.status == 5200 || api.status == 5201)
                    {
                        rbd = null;
                    }
                    else if (api.status == 5229)
                    {
                        View.Dispatcher.InvokeAsync(() =>
                        {
                            MsgBox.ShowInfo("业务设备将在12小时后下架，您可以续费使用或释放实例。", "系统通知", MessageBoxButton.OK);
                        });

                        ErrorVisibility = Visibility.Visible;
                        ReportCardLinkLog("", DateTime.Now, 4, 2, api.msg ?? "");
                        return;
                    }
                    else if (api.status == 5203 || api.status == 5204 || api.status == 5228)
                    {
                        View.Dispatcher.InvokeAsync(() =>
                        {
                            MsgBox.ShowInfo("设备锁定中，请续费后开启", "系统通知", MessageBoxButton.OK);
                        });

                        ErrorVisibility = Visibility.Visible;
                        ReportCardLinkLog("", DateTime.Now, 3, 2, api.msg ?? "");
                        return;
                    }
                    else if (api.status != 0 && api.status != 5201)
                    {
                        View.Dispatcher.InvokeAsync(() =>
                        {
                        });

                        ErrorVisibility = Visibility.Visible;
                        //VDI上报日志
                        ReportCardLinkLog("", DateTime.Now, 0, 2, api.msg ?? "");
                        return;
                    }

                    if (rbd == null)
                    {//老接口
                        await Task.Delay(1000);

                        //获取链接超时
                        execTimeLimit -= 1000;
                        if (execTimeLimit <= 0)
                        {
                            ErrorVisibility = Visibility.Visible;
                            //VDI上报日志
                            ReportCardLinkLog("", DateTime.Now, 0, 2, "获取参数超时");
                            return;
                        }

                        continue;
                    }

                    V.ObjectByCopy(Phone, rbd);
                    OnPropertyChanged(nameof(Phone));

                    if (Phone.IsPaaS && Phone.paasConnectInfo != null)
                    {
                        if (!PaaSMediaStream.Clients.TryGetValue(Phone.userCardId, out PaaSMediaStream mediaClient))
                        {
                            mediaClient = new PaaSMediaStream();
                        }
                        await mediaClient.SetWebRtcInfo(Phone);
                    }

                    break;
                }
            }
            else
            {
                PreLinkMode = "数据预链接";
            }

            ShowStopwatch.Start();

            statusTimer.Tick -= OnStatsTimerTick;
            statusTimer.Tick -= OnTimeout;

            //WebRTC模式切换后的变量重置
            if (Phone.isWebrtc)
			{
                LatencyVisibile = Visibility.Visible;
                EmbedMediaControl ??= new()
                {
                    Focusable = true
                };

                while (EmbedMediaControl.Handle == IntPtr.Zero)
                {
                    await Task.Delay(10);
                }

                //切换后，重置性能参数，重新获取
                if (preLink)
				{
                    Phone.WebRtcNetAnalysis = null;
				}

                EmbedMediaControl.Width = 1.0;
                EmbedMediaControl.Height = 1.0;

                if (!string.IsNullOrWhiteSpace(Phone.WebRtcNetAnalysis?.OutIpPort))
                {
                    WebRtcNetAnalysis = Phone.WebRtcNetAnalysis;
                }
                else
                {
                    var webRtcNetwork = await VLogic.WebRtcNetworkAnalysisNew(Phone);
                    if (!webRtcNetwork.IsSuccess)
                    {
                        View.Dispatcher.InvokeAsync(() =>
                        {
                            MsgBox.ShowInfo(webRtcNetwork.msg ?? "获取中转服务IP失败");
                        });

                        ErrorVisibility = Visibility.Visible;
                        //VDI上报日志
                        ReportCardLinkLog("", DateTime.Now, 0, 2, webRtcNetwork.msg ?? "获取中转服务IP失败");
                        return;
                    }

                    //云手机信令：Master信令，全局防御性能分析
                    WebRtcNetAnalysis = webRtcNetwork.As();
                }

                video = new(Phone)
                {
                    Connected = () => View?.Dispatcher.InvokeAsync(OnConnected),
                    FrameResolution = OnFrameResolution,
                    MouseChanged = OnMouseChanged,
                    WebRtcParams = OnWebRtcParams,
                    AuthResult = OnAuthResult,
                    IceConnectStatus = OnIceConnectStatus,
                    IceSelectedCandidatePairChanged = OnIceSelectedCandidatePairChanged
                };

                if (TryGetSwitch("-params", out bool isParams))
                {
                    ShowRtcParams = isVideoStatus = isParams;
                    if (isVideoStatus)
                    {
                        UpdatePopupPosition(View);
                    }
                }
                statusTimer.Tick += OnStatsTimerTick;

                string ipPort = WebRtcNetAnalysis.InnerIpPort;
                string outIpPort = WebRtcNetAnalysis.OutIpPort;
                string signalAddr = Phone.webrtcSignalOuter;

                //多主机就选择一个主机地址
                if (WebRtcNetAnalysis?.SignalInfo?.MasterAddress?.Count > 1)
                {
                    int index = Random.Shared.Next(0, WebRtcNetAnalysis.SignalInfo.MasterAddress.Count);
                    signalAddr = WebRtcNetAnalysis.SignalInfo.MasterAddress[index];
                }
                //就一个主机地址
                else if (WebRtcNetAnalysis?.SignalInfo?.MasterAddress?.Count == 1)
                {
                    signalAddr = WebRtcNetAnalysis.SignalInfo.MasterAddress[0];
                }

                webRTC = new()
                {
                    Room = Phone.sn,
                    NatsServer = signalAddr,//信令服务IP
                    IceServer =
                    [
                        //ice2=UDP，ice1=TCP，ice0=TLS
                        new VMediaStream.VIceInfo(outIpPort, ipPort, 2),
                        new VMediaStream.VIceInfo(outIpPort, ipPort, 1),
                        new VMediaStream.VIceInfo(outIpPort, ipPort, 0)
                    ]
                };

                // 添加不验证token开关，兼容较早的应用
                if (!TryGetSwitch("-no_token", out bool noToken) || noToken == false)
                {
                    webRTC.AuthToken = "mediakit";
                }

                webRtcStartConnectedTime = DateTime.Now;

                webRtcConnectTimer = new DispatcherTimer();
                webRtcConnectTimer.Interval = TimeSpan.FromSeconds(10);
                webRtcConnectTimer.Tick += OnError;
                webRtcConnectTimer.Start();

                bool isUnmuted = !V.UserSettings.IsGlobalMute;
                int webRtcType = Phone.businessStatus is not 11 and not 12
                    ? video.Connect(webRTC, EmbedMediaControl.Handle, isUnmuted) : -1;
                if (webRtcType < 0)
                {
                    RtcParams = new WebRtcParams { CurrentRoundTripTime = 999 };
                    WebRtcLatencyState(RtcParams);

                    View.Dispatcher.InvokeAsync(StateError);

                    ErrorVisibility = Visibility.Visible;

                    //VDI上报日志WebRtc阶段日志
                    ReportCardLinkLog(WebRtcNetAnalysis?.OutIpPort ?? "", webRtcStartConnectedTime, 0, 2, video.LogMessage?.ToString() ?? "");

                    video.LogMessage = null;
                    return;
                }
            }
            else if (Phone.IsPaaS)
            {
                LatencyVisibile = Visibility.Visible;
                EmbedMediaControl ??= new()
                {
                    Focusable = true
                };

                while (EmbedMediaControl.Handle == IntPtr.Zero)
                {
                    await Task.Delay(10);
                }

                if (!PaaSMediaStream.Clients.TryGetValue(Phone.userCardId, out mediaClient))
                {
                    mediaClient = new PaaSMediaStream();
                    await mediaClient.SetWebRtcInfo(Phone);

                    PaaSMediaStream.Clients[Phone.userCardId] = mediaClient;
                }

                mediaClient.ConnectStatus = OnMediaStreamStateNotification;
                mediaClient.FirstFrameRendered = () => View?.Dispatcher.InvokeAsync(OnConnected);
                mediaClient.FrameResolutionChanged = OnFrameResolution;
                mediaClient.AuthResult = OnMediaStreamAuthResult;
                mediaClient.KeyboardShowOrHidden = OnKeyboardShowOrHidden;
                mediaClient.ScreenShotStatus = OnMediaStreamScreenshotStatus;
                mediaClient.ClipboardChanged = OnPaaSClipboardChanged;
                mediaClient.MouseChanged = OnMouseChanged;
                mediaClient.StreamStatus = OnWebRtcParams;
                mediaClient.SubscribeTopicClipboardTransmission();
                mediaClient.SubscribeTopicMessageTransmission();
                mediaClient.AppMessageTransmission("com.ps.smart.sysc.devices", "lgz jllj");
                mediaClient.SubscribeAppMessage = OnSubscribeAppMessage;

                statusTimer.Tick += OnTimeout;

                //PaaS云手机播放
                bool isUnmuted = !V.UserSettings.IsGlobalMute;

                mediaClient.SetAudioPlayout(isUnmuted);

                //业务状态：运维+有平台债务;锁定在创建中状态;远程锁
                int playbackCode = Phone.businessStatus is not 11 and not 12
                    ? mediaClient.Start(EmbedMediaControl.Handle) : -1;
                if (playbackCode != 0)
                {
                    IsLoading = false;
                    ErrorVisibility = Visibility.Visible;
                }
            }
            else
            {
                bool isUnmuted = !V.UserSettings.IsGlobalMute;

                //客户端信令：直连，全局防御性能分析
                renderer = new VVideoRenderer(
                    Phone.sn,
                    Phone.internetIp,
                    Phone.internetVideoPort.ToInt32(),
                    OnRendered,
                    (mode, msg) =>
                    {
                        Logger.Info(msg);
                        OnScreenStatusCode(mode, msg);
#if DEBUG
                        FrameworkElement? element = typeof(VMediaChannelView)
                        .GetField("tipMessage", BindingFlags.Instance | BindingFlags.NonPublic)!
                        .GetValue(View) as FrameworkElement;
                        element?.ShowToolTip(msg);
#endif
                    },
                    isUnmuted
                );

                //业务状态：运维+有平台债务;锁定在创建中状态;
                VVideoCode videoCode;
                videoCode = Phone.businessStatus is 11 or 12
                        ? VVideoCode.Errors : await renderer.Run(Phone.cardToken);

                IsConnect = videoCode == VVideoCode.Success;
                if (IsConnect)
                {
                    isReload = false;
                    RgbVisibility = Visibility.Visible;
                    // 最大化状态下点重连，用fill铺在画面上
                    if (View?.WindowState == WindowState.Maximized)
                    {
                        RgbStretch = Stretch.Fill;
                    }
                    ConnectSuccess();
                }
                else
                {
                    ErrorVisibility = Visibility.Visible;
                }
            }

        }
        catch (Exception ex)
        {
            ErrorVisibility = Visibility.Visible;
            Serilog.Log.Error(ex, "connect media");
        }
        finally
        {
            isSwitching = false;
            isReload = false;
        }
    }
    /// <summary>
    /// 切换到另一台云手机并重新连接
    /// </summary>
    /// <param name="p"></param>
    public async void OnExternalPhoneSwitched(CloudPhoneModel p)
	{
        V.OpenedVM.TryRemove(Phone.id, out _);
        V.OpenedWindows.TryRemove(Phone.id, out _);
        var phone = MultiWinMonitorViewModel.Self?.RawVMList.FirstOrDefault(x => x.Phone.id == Phone.id);//机型列表
        if (phone is not null)
        {
            phone.IsOperating = false;
        }
        LatencyVisibile = Visibility.Collapsed;
        Phone = p;
        var phone2 = MultiWinMonitorViewModel.Self?.RawVMList.FirstOrDefault(x => x.Phone.id == Phone.id);//机型列表
        if (phone2 is not null)
        {
            phone2.IsOperating = true;
        }
        Title = p.diskName;
        V.OpenedWindows.TryAdd(Phone.id, View);
        isTime_js = false;
        JsVisibility = Visibility.Collapsed;
        await WebRtcReConnect(true);
    }

}
