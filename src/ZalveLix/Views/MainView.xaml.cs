/*
 * Runs the main window. It builds and binds its view model, hides the window to the tray on close,
 * and brings it back when the tray icon is double-clicked. Key presses go to the multi-window
 * monitor's view model while that view is the current content. The static constructor sets a
 * default animation frame rate of 30 for the whole process.
 */
using Hardcodet.Wpf.TaskbarNotification;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ZalveLix.ViewModels;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.Views;

/// <summary>
/// MainView.xaml 的交互逻辑
/// </summary>
public partial class MainView : Window
{
    public MainViewModel VM { get; }

    public MainView()
    {
        // The view model gets its window reference and becomes DataContext before
        // InitializeComponent, so bindings created while the XAML loads already resolve against
        // it.
        VM = new MainViewModel() { View = this };
        DataContext = VM;
        InitializeComponent();

        this.SizeChanged += MainView_SizeChanged;
        this.Loaded += MainView_Loaded;
        // Key down uses the tunneling PreviewKeyDown, so the monitor view sees a press before
        // focused child controls can handle it; key up uses the bubbling KeyUp.
        this.PreviewKeyDown += MainView_KeyDown;
        this.KeyUp += MainView_KeyUp;
    }

    static MainView()
    {
        // Every Timeline without its own DesiredFrameRate now defaults to 30 frames per second,
        // which lowers animation rendering cost.
        Timeline.DesiredFrameRateProperty.OverrideMetadata(
            typeof(Timeline),
            new FrameworkPropertyMetadata { DefaultValue = 30 });
        RenderOptions.ProcessRenderMode = RenderMode.Default;
    }

    private void MainView_Loaded(object sender, RoutedEventArgs e)
    {
        var h = xMainFrame.ActualHeight;
        VM.Loaded();
        // The tray icon reuses the icon embedded in the running executable.
        xTaskbarIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath);
    }

    private void MainView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    private void MainView_Closing(object sender, CancelEventArgs e)
    {
        //最小化到托盘
        if (V.IsLogin && !V.UserSettings.WhetherToExitDirectly)
        {
            // Cancelling and hiding keeps the process and tray icon alive when logged in with
            // direct exit off; the window returns by double-clicking the tray icon.
            e.Cancel = true;
            Hide();
        }
    }

    /// <summary>
    /// Disposing the tray icon removes it from the notification area once the window has really
    /// closed.
    /// </summary>
    private void MainView_Closed(object sender, EventArgs e) => xTaskbarIcon.Dispose();

    private void TaskbarIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        Show();
        // Show does not clear a minimized state, so it is reset to Normal before Activate brings
        // the window to the front.
        if (WindowState == WindowState.Minimized)
            WindowState = WindowState.Normal;
        Activate();
    }

    private void Exit_Click(object sender, RoutedEventArgs e) => Application.Current.Shutdown();

    private void MainView_KeyUp(object sender, KeyEventArgs e)
    {
        // Keys are forwarded only while the current content is a MultiWinMonitorView; a null
        // ViewModel drops them.
        if (VM.ContentView is MultiWinMonitorView v)
        {
            v.ViewModel?.KeyUp(e);
        }
    }

    private void MainView_KeyDown(object sender, KeyEventArgs e)
    {
        if (VM.ContentView is MultiWinMonitorView v)
        {
            v.ViewModel?.KeyDown(e);
        }
    }
}
