/*
 * Tears down a media channel view model and defines a small rectangle struct. Unloaded clears the
 * loaded and connected flags and drops this phone's entries from the shared V dictionaries. It
 * then stops the timers, detaches the input and socket handlers, disposes the rendering objects,
 * raises Closed, and finally stops the video and the media client. ShowApplicationAsync asks
 * VLogic for the application list and passes it to the media client.
 */
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BY;
using CommunityToolkit.Mvvm.Input;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.External;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using WatsonWebsocket;

namespace ZalveLix.ViewModels
{
    /// <summary>
    /// 每个任务主显示区域对象viewModel
    /// </summary>
    public partial class VMediaChannelViewModel : ViewModelBase
    {

        /// <summary>
        /// 卸载空间 释放内存 (这里涉及到多方调用，比较凌乱，但不容置疑，此方法必须调用)
        /// </summary>
        /// <returns></returns>
        public async void Unloaded()
        {
            // Both flags are cleared synchronously, before the method first yields at the socket
            // disconnect further down.
            isLoaded = false;

            IsConnect = false;

            //移除Tab容器里的子对象（其实也释放了内存）
            RemoveSelf();

            //移除页面字典
            V.OpenedVM.TryRemove(Phone.id, out _);

            //移除窗口显示字典
            V.OpenedWindows.TryRemove(Phone.id, out _);

            //关闭所有都释放了 T VM对象都被移除了  不用处理状态
            V.IsWindowOpenedZero = V.OpenedWindows.Count == 0;

            //释放内存
            View?.Cp.Children.RemoveRange(0, View.Cp.Children.Count);

            // exceptTimer and statusTimer are stopped without a null check, so they must exist by
            // this point; webRtcConnectTimer is allowed to be null.
            exceptTimer.Stop();
            statusTimer.Stop();//申请码

            webRtcConnectTimer?.Stop();

            // The text-input handler is detached from the view only when isAgentInput is set.
            if (isAgentInput)
                TextCompositionManager.RemoveTextInputHandler(View, Window_TextComposition);

            //界面的CodeGrid的input绑定在界面已经移除了
            MultiWinMonitorViewModel.Self?.RawVMList.FirstOrDefault(t => t.Phone.id == Phone.id)
                ?.SetValue(v => v.IsOperating, false);


            clipboardView?.Close();

            if (wsClient != null)
            {
                // The handler is removed before disconnecting, so messages that arrive during the
                // awaited disconnect no longer reach OnMessageReceived; Dispose runs only after
                // the disconnect has completed.
                wsClient.MessageReceived -= OnMessageReceived;
                await wsClient.DisconnectAsync();
                wsClient.Dispose();
            }

            renderer?.Dispose();
            EmbedMediaControl?.Dispose();

            // Closed is raised after the renderer and the embedded control are disposed, but
            // before video and mediaClient are stopped.
            Closed?.Invoke();

            video?.DisconnectUnlock();
            mediaClient?.Stop();

            MultiWinMonitorViewModel.Self?.RawVMList.FirstOrDefault(t => t.Phone.id == Phone.id)
                ?.SetValue(v => v.IsOperating, false);
        }

        /// <summary>
        /// 窗口应用List使用
        /// 项目的EventHandle,AsyncEventHandle等效
        /// </summary>
        private async void ShowApplicationAsync()
        {
            var apiResult = await VLogic.GetApplicationOperationType();
            // If the call returns null or fails, the method ends here without touching the media
            // client.
            if (apiResult?.IsSuccess == true)
            {
                //应用显示列表，上下架
                if (apiResult.As<string>("showApplication")?.Split(',').ToList() is not {} AppIds || AppIds.Count == 0) return;
                // For a showApplication value of "a,b" the list passed on is ["a","b"]; a missing
                // value returns early.
                mediaClient?.DisplayApp(AppIds);
            }
        }
    }

    /// <summary>
    /// 矩形区域
    /// </summary>
    public struct CRect
    {
        /// <summary>
        /// Edges are stored as coordinates; Height and Width are derived from them, and their
        /// setters move only bottom or right, keeping top and left fixed.
        /// </summary>
        private Int32 left;
        private Int32 top;
        private Int32 right;
        private Int32 bottom;
        //取长宽高
        public Int32 Height
        {
            get { return this.bottom - this.top; }
            // Example: with top 10, setting Height to 50 gives bottom 60, and reading Height then
            // returns 60 - 10 = 50.
            set { this.bottom = value + this.top; }
        }
        //取长宽高
        public Int32 Width
        {
            get { return this.right - this.left; }
            // Width works the same way: with left 5, setting Width to 20 gives right 25.
            set { this.right = value + this.left; }
        }
    }
}
