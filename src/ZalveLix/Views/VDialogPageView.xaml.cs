/*
 * Hosts any UserControl in a window, shown modeless or modal. A static registry maps each hosted
 * control to its window, so Get finds it and GetList lists controls by type. Every show method
 * stores the window in page.Tag, registers the pair, and removes the entry when the window closes.
 * Loaded hands the control to its ViewModelBase as View, and Loaded and SizeChanged recenter the
 * window over its owner, or over V.MainWindow when it has none.
 */
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels;

namespace ZalveLix.Views;

/// <summary>
/// VDialogPageView.xaml 的交互逻辑
/// </summary>
public partial class VDialogPageView : Window
{
    /// <summary>
    /// Keyed by the control instance. Because TryAdd does not overwrite, a page shown again while
    /// still registered keeps its first window as the entry.
    /// </summary>
    private static ConcurrentDictionary<FrameworkElement, VDialogPageView> Windows { get; } = new();

    public VDialogPageView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 显示 Page，用户控件转 Dialog
    /// </summary>
    /// <param name="page"></param>
    public static Window ShowWindow(UserControl page)
    {
        // Works like Show with no owner, but returns the created window to the caller.
        var dialog = new VDialogPageView();
        dialog.xContent.Content = page;
        dialog.Closed += (sender, e) =>
        {
            Windows.TryRemove(page, out _);
        };
        // Handlers are attached to the page rather than the window, and they recover the window
        // through page.Tag, which is set before Show so it is present when Loaded fires.
        page.SizeChanged += Page_SizeChanged;
        page.Loaded += Page_Loaded;
        page.Tag = dialog;
        Windows.TryAdd(page, dialog);
        dialog.Show();
        
        return dialog;
    }

    /// <summary>
    /// 显示 Page，用户控件转 Dialog
    /// </summary>
    /// <param name="page"></param>
    public static void Show(UserControl page)
    {
        // Uses V.MainWindow as the owner.
        Show(V.MainWindow, page);
    }

    /// <summary>
    /// 显示 Page，用户控件转 Dialog
    /// </summary>
    /// <param name="page"></param>
    public static void Show(Window owner, UserControl page)
    {
        var dialog = new VDialogPageView();
        // With a null owner the window stays unowned, and centering later falls back to
        // V.MainWindow.
        if (owner != null)
            dialog.Owner = owner;
        dialog.xContent.Content = page;
        dialog.Closed += (sender, e) =>
        {
            Windows.TryRemove(page, out _);
        };
        page.SizeChanged += Page_SizeChanged;
        page.Loaded += Page_Loaded;
        page.Tag = dialog;
        Windows.TryAdd(page, dialog);
        dialog.Show();
    }

    /// <summary>
    /// 显示 Page，用户控件转 Dialog，居中显示
    /// </summary>
    /// <param name="page"></param>
    public static void ShowCenterOwner(Window owner, UserControl page)
    {
        var dialog = new VDialogPageView();
        dialog.xContent.Content = page;
        dialog.Closed += (sender, e) =>
        {
            Windows.TryRemove(page, out _);
        };
        page.SizeChanged += Page_SizeChanged;
        // Centers once on the given owner at load, then calls Page_Loaded2, which skips centering.
        // The window's Owner is never set here, so later SizeChanged recentering uses
        // V.MainWindow.
        page.Loaded += (s, e) =>
        {
            V.CenterOwner(owner, dialog);
            Page_Loaded2(s, e);
        };
        page.Tag = dialog;
        Windows.TryAdd(page, dialog);
        dialog.Show();
    }

    /// <summary>
    /// 显示 Page，用户控件转 Dialog
    /// </summary>
    /// <param name="page"></param>
    public static bool? ShowDialog(UserControl page)
    {
        return ShowDialog(V.MainWindow, page);
    }

    /// <summary>
    /// 显示 Page，用户控件转 Dialog
    /// </summary>
    /// <param name="page"></param>
    public static bool? ShowDialog(Window owner, UserControl page)
    {
        var dialog = new VDialogPageView
        {
            Owner = owner,
            //对话框不透明：WebView2 在透明窗口里不显示
            AllowsTransparency = false,
            Background = System.Windows.Media.Brushes.White
        };
        dialog.xContent.Content = page;
        dialog.Closed += (sender, e) =>
        {
            Windows.TryRemove(page, out _);
        };
        page.SizeChanged += Page_SizeChanged;
        page.Loaded += Page_Loaded;
        page.Tag = dialog;
        Windows.TryAdd(page, dialog);
        // Blocks until the window closes and returns its DialogResult.
        return dialog.ShowDialog();
    }

    private static void Page_Loaded(object sender, RoutedEventArgs e)
    {
        var page = sender as UserControl;
        var dialog = page.Tag as VDialogPageView;

        if (page.DataContext is ViewModelBase vm)
            vm.View = page;

        // Centering happens after the layout has run, so the window's final size is used.
        V.CenterOwner(dialog.Owner ?? V.MainWindow, dialog);
    }

    /// <summary>
    /// Same as Page_Loaded but without centering, for callers that have already positioned the
    /// window.
    /// </summary>
    private static void Page_Loaded2(object sender, RoutedEventArgs e)
    {
        var page = sender as UserControl;
        var dialog = page.Tag as VDialogPageView;

        if (page.DataContext is ViewModelBase vm)
            vm.View = page;
    }

    private static void Page_SizeChanged(
        object sender,
        SizeChangedEventArgs e)
    {
        var page = sender as UserControl;
        var dialog = page.Tag as VDialogPageView;

        // Recentering on every size change keeps a page that grows or shrinks centered over its
        // owner.
        V.CenterOwner(dialog.Owner ?? V.MainWindow, dialog);
    }

    public static Window Get(FrameworkElement view)
    {
        // Returns null for a null view, and also for a control that was never shown or whose
        // window has closed.
        if (view == null) return null;
        if (Windows.TryGetValue(view, out var dlg))
        {
            return dlg;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the hosted controls, not their windows, filtered by runtime type T into a new list
    /// taken at the time of the call.
    /// </summary>
    public static List<FrameworkElement> GetList<T>() where T : FrameworkElement
    {
        return Windows
            .Keys.Where(x => x is T)
            .ToList();
    }
}
