// 替代 NuGet 包 Hardcodet.NotifyIcon.Wpf（这里不提供）：TaskbarIcon 基于 Windows Forms 的 NotifyIcon，
// 有图标、提示文字、左键双击事件 TrayMouseDoubleClick 和右键弹出的 WPF ContextMenu。
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Markup;
using Forms = System.Windows.Forms;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private readonly Forms.NotifyIcon notifyIcon = new();

        public static readonly RoutedEvent TrayMouseDoubleClickEvent =
            EventManager.RegisterRoutedEvent(nameof(TrayMouseDoubleClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public event RoutedEventHandler TrayMouseDoubleClick
        {
            add => AddHandler(TrayMouseDoubleClickEvent, value);
            remove => RemoveHandler(TrayMouseDoubleClickEvent, value);
        }

        public TaskbarIcon()
        {
            notifyIcon.MouseDoubleClick += (s, e) =>
            {
                if (e.Button == Forms.MouseButtons.Left)
                    RaiseEvent(new RoutedEventArgs(TrayMouseDoubleClickEvent, this));
            };
            // The context menu always opens when the right button is released. The Hardcodet
            // control chooses the activating button through its MenuActivation setting, which this
            // stub lacks.
            notifyIcon.MouseUp += (s, e) =>
            {
                if (e.Button != Forms.MouseButtons.Right || ContextMenu == null) return;
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
                // 菜单所在窗口放到前台，点别处时菜单才会关闭
                if (PresentationSource.FromVisual(ContextMenu) is HwndSource source)
                    SetForegroundWindow(source.Handle);
            };
        }

        /// <summary>托盘图标，设了才显示</summary>
        public System.Drawing.Icon Icon
        {
            get => notifyIcon.Icon;
            set
            {
                notifyIcon.Icon = value;
                notifyIcon.Visible = value != null;
            }
        }

        public string ToolTipText
        {
            get => notifyIcon.Text;
            set => notifyIcon.Text = value;
        }

        public void Dispose() => notifyIcon.Dispose();

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
