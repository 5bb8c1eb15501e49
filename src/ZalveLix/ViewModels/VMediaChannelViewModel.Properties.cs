/*
 * Holds the bindable UI state of the media channel view model: scroll offsets, loading and error
 * flags, visibility toggles, button captions, latency indicators and key-mapping layout. Each
 * [ObservableProperty] field is turned by the CommunityToolkit source generator into a public
 * property that raises change notifications, so views bind to the generated names. The helper
 * predicates match list items against the current render quality, phone and definition item. A
 * timer handler requests WebRTC statistics on each tick while the video is connected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Flurl.Http;
using Flurl.Http.Content;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZalveLix.Foundation;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Forms.Clipboard;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using DataFormats = System.Windows.Forms.DataFormats;
using DataObject = System.Windows.Forms.DataObject;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using Control = System.Windows.Controls.Control;
using Keys = System.Windows.Forms.Keys;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using PixelFormat = System.Windows.Media.PixelFormat;


namespace ZalveLix.ViewModels
{
    /// <summary>
    /// 媒体对话
    /// </summary>
    public partial class VMediaChannelViewModel : ViewModelBase
    {

        /// <summary>
        /// Horizontal and vertical offsets of the RTC parameters panel, kept as a pair of
        /// properties.
        /// </summary>
        [ObservableProperty]
        double rtcParamsHorizontalOffset;

        [ObservableProperty]
        double rtcParamsVerticalOffset;

        [ObservableProperty]
        bool isLoading;

        [ObservableProperty]
        Visibility errorVisibility = Visibility.Collapsed;

        /// <summary>
        /// 当云手机连接错误信息
        /// </summary>
        /// <param name="value"></param>
        partial void OnErrorVisibilityChanged(Visibility value)
        {

        }


        [ObservableProperty]
        Visibility jsVisibility = Visibility.Collapsed;

        [ObservableProperty]
        double angle = 0;

        /// <summary>
        /// Nullable, so a bound image shows nothing until a frame is assigned.
        /// </summary>
        [ObservableProperty]
        BitmapSource? writeable;

        [ObservableProperty]
        string vHText = "360°视域";

        [ObservableProperty]
        Stretch rgbStretch = Stretch.None;

        [ObservableProperty]
        string jsText = "分屏";

        [ObservableProperty]
        VEmbedMediaControl? embedMediaControl;

        [ObservableProperty]
        string synchronizeText = "多端同控";

        [ObservableProperty]
        bool isSynchronize;

        [ObservableProperty]
        bool isMainSynchronize;

        [ObservableProperty]
        bool isPinned;

        /// <summary>
        /// Pack-relative resource path to the pin icon; it starts with the "off" image because
        /// isPinned starts false.
        /// </summary>
        [ObservableProperty]
        string pinnedIcon = "/Resource/Images/pinned_off_icon.png";

        [ObservableProperty]
        Visibility rightMenuVisibility = Visibility.Collapsed;

        /// <summary>
        /// 是否是按钮控制模式
        /// </summary>
        [ObservableProperty]
        bool isButtonConfig;

        [ObservableProperty]
        double areaWidth;

        [ObservableProperty]
        double areaHeight;

        [ObservableProperty]
        bool isVirtualKeyMapping;

        /// <summary>
        /// Border thickness in device-independent units used for resizing; defaults to 4.
        /// </summary>
        [ObservableProperty]
        double resizeBorderThickness = 4;

        /// <summary>
        /// Created eagerly, so bindings to its members start with a non-null instance even though
        /// the type is declared nullable.
        /// </summary>
        [ObservableProperty]
        WebRtcNetAnalysisModel? webRtcNetAnalysis = new WebRtcNetAnalysisModel();

        [ObservableProperty]
        bool isMoreMenuPopup = false;

        [ObservableProperty]
        Visibility moreMenuVisibility = Visibility.Collapsed;

        /// <summary>
        /// Defaults to TimeSpan.Zero until a frame interval is assigned.
        /// </summary>
        [ObservableProperty]
        TimeSpan oneFrameTime;

        [ObservableProperty]
        string preLinkMode = "Standard";

        /// <summary>
        /// High, medium and low latency indicators are separate visibilities, and all three start
        /// collapsed.
        /// </summary>
        [ObservableProperty]
        Visibility highLatencyVisibile = Visibility.Collapsed;

        [ObservableProperty]
        Visibility mediumLatencyVisibile = Visibility.Collapsed;

        [ObservableProperty]
        Visibility lowLatencyVisibile = Visibility.Collapsed;

        [ObservableProperty]
        Visibility latencyVisibile = Visibility.Collapsed;

        [ObservableProperty]
        Visibility safetyTipsVisibile = Visibility.Collapsed;

        [ObservableProperty]
        Grid keyMappingContentControl;

        [ObservableProperty]
        bool isSwitchPopup;

        [ObservableProperty]
        string? switchText;

        /// <summary>
        /// True when the item's Value equals the renderQuality field; for example, an item with
        /// Value 2 matches while renderQuality is 2.
        /// </summary>
        bool IsCurrentRenderQuality(VItemViewModel<int> x)
        {
            return x.Value == renderQuality;
        }

        /// <summary>
        /// Matches by Phone.id rather than by object reference, so a different PhoneItemViewModel
        /// wrapping the same phone id still counts as current.
        /// </summary>
        bool IsCurrentPhone(PhoneItemViewModel x)
        {
            return x.Phone.id == Phone.id;
        }

        bool IsCurrentPhoneItem(PhoneItemViewModel x)
        {
            return x.Phone.id == Phone.id;
        }

        /// <summary>
        /// Uses != against definitionItem, clearing IsSelected on every other item and leaving
        /// definitionItem's own selection untouched.
        /// </summary>
        void UnselectOtherDefinition(VItemViewModel<int> x)
        {
            if (x != definitionItem)
            {
                x.IsSelected = false;
            }
        }

        void OnStatsTimerTick(object? sender, EventArgs e)
        {
            // Skips the stats request on ticks that arrive while the video is not connected.
            if (video.IsConnected)
            {
                video.GetStats();
            }
        }
    }
}
