/*
 * Opens and closes throwaway popups on the main window's dispatcher thread after the window has
 * loaded. PreheatPopupSystem moves to the UI thread if needed, builds a 1x1 transparent popup
 * centred on the window and stores it in the shared static field. It then starts DelayedPreheat
 * without awaiting it. That method waits, opens the popup for about 100 ms, closes it, opens and
 * closes two more popup variants, and finally clears the field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace ZalveLix.Foundation.Controls;

/// <summary>
///     Popup预热机制 - 解决首次显示弹窗时的卡顿问题
///     在应用启动后预先创建一个Popup实例来"预热"WPF弹窗系统
/// </summary>
public static class VPopupPreheater
{
    private static Popup _dummyPopup;

    /// <summary>
    ///     预热Popup系统
    /// </summary>
    /// <param name="mainWindow">主窗口实例</param>
    public static void PreheatPopupSystem(Window mainWindow)
    {
        // When called from another thread, the call is re-run synchronously on the window's
        // dispatcher, because the Popup and the window must be used on that thread.
        if (!mainWindow.Dispatcher.CheckAccess())
        {
            mainWindow.Dispatcher.Invoke(() => { PreheatPopupSystem(mainWindow); });
            return;
        }

        _dummyPopup = new Popup
        {
            Child = new Border
            {
                Width = 1,
                Height = 1,
                Background = Brushes.Transparent
            },
            PlacementTarget = mainWindow,
            Placement = PlacementMode.Center,
            IsOpen = false,
            AllowsTransparency = true,
            StaysOpen = false
        };

        // Declared async void and not awaited, so this call returns at once.
        DelayedPreheat(mainWindow);
    }

    /// <summary>
    ///     延迟预热，确保窗口完全加载后再进行
    /// </summary>
    private static async void DelayedPreheat(Window mainWindow)
    {
        // Every exception in the sequence is swallowed. Because the method is async void, an
        // exception would otherwise be rethrown on the dispatcher.
        try
        {
            // Waits at least 1 s before doing anything.
            await Task.Delay(1000);

            // If the window has not loaded yet, waits for Loaded or 3 s, whichever comes first, so
            // the popup opens no more than about 4 s after the first delay begins. The handler
            // removes itself when it fires.
            if (!mainWindow.IsLoaded)
            {
                var tcs = new TaskCompletionSource<bool>();
                RoutedEventHandler loadedHandler = null;
                loadedHandler = (s, e) =>
                {
                    mainWindow.Loaded -= loadedHandler;
                    tcs.TrySetResult(true);
                };
                mainWindow.Loaded += loadedHandler;

                await Task.WhenAny(tcs.Task, Task.Delay(3000));
            }

            // Background priority lets higher-priority dispatcher work run before the popup opens.
            await mainWindow.Dispatcher.InvokeAsync(() =>
            {
                _dummyPopup.IsOpen = true;


                // The DispatcherTimer ticks on the UI thread and stops on its first tick, so the
                // popup closes exactly once.
                var timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(100)
                };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    _dummyPopup.IsOpen = false;
                    PreheatAdditionalSettings();
                };
                timer.Start();
            }, DispatcherPriority.Background);
        }
        catch (Exception)
        {
        }
    }


    /// <summary>
    ///     预热其他常用设置的Popup实例
    /// </summary>
    private static void PreheatAdditionalSettings()
    {
        // Two more configurations: opaque with no animation, and transparent with a fade.
        PreheatPopupVariant(false, PopupAnimation.None);

        PreheatPopupVariant(true, PopupAnimation.Fade);

        // Drops the reference to the first popup once the sequence has finished.
        _dummyPopup = null;
    }

    /// <summary>
    ///     预热特定配置的Popup
    /// </summary>
    private static void PreheatPopupVariant(bool allowsTransparency, PopupAnimation animation)
    {
        var popup = new Popup
        {
            Child = new Border
            {
                Width = 1,
                Height = 1
            },
            AllowsTransparency = allowsTransparency,
            PopupAnimation = animation,
            IsOpen = false
        };

        // Unlike the first popup, this one is opened and closed straight away, with no timer in
        // between.
        popup.IsOpen = true;
        popup.IsOpen = false;
    }
}
