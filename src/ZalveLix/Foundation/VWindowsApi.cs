/*
 * Opens Explorer at a folder, or with a file selected, and manages one global hotkey that brings
 * the main window back. RegisterHotKey first drops any earlier registration, then hooks the main
 * window's message loop and registers the key. The hook shows, restores and activates the window
 * when that key's WM_HOTKEY arrives. hotKeySource tracks the hooked window so UnregisterHotKey can
 * undo both steps.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Windows.Win32.UI.Input.KeyboardAndMouse;

namespace ZalveLix.Foundation;

/// <summary>Windows 接口：资源管理器定位文件、全局快捷键（呼出主窗口）</summary>
public static class VWindowsApi
{
    private const int HotKeyId = 0x5A4C;
    private const int WM_HOTKEY = 0x0312;
    private static HwndSource hotKeySource;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

    /// <summary>
    /// 打开文件夹（给出文件名时选中该文件）
    /// </summary>
    public static void OpenFolderAndSelectItem(string folder, string file = "")
    {
        var path = string.IsNullOrEmpty(file) ? folder : Path.Combine(folder, file);
        // Selects the file when it exists, otherwise just opens the folder: folder C:\Logs with
        // file a.txt gives /select,"C:\Logs\a.txt".
        var args = File.Exists(path) ? $"/select,\"{path}\"" : $"\"{folder}\"";
        Process.Start(new ProcessStartInfo("explorer.exe", args) { UseShellExecute = true });
    }

    /// <summary>
    /// 注册全局快捷键，按下时呼出主窗口
    /// </summary>
    public static bool RegisterHotKey(HOT_KEY_MODIFIERS modifiers, Key key)
    {
        // Unregistering first keeps at most one registration with this id and stops the hook from
        // being added twice.
        UnregisterHotKey();
        if (V.MainWindow == null)
            return false;
        // EnsureHandle creates the window handle if the window has not been shown yet, so the
        // hotkey can be set before the first show.
        var handle = new WindowInteropHelper(V.MainWindow).EnsureHandle();
        hotKeySource = HwndSource.FromHwnd(handle);
        hotKeySource?.AddHook(HotKeyHook);
        // Returns false when the system refuses the key combination; the hook stays attached until
        // UnregisterHotKey.
        return RegisterHotKey(handle, HotKeyId, (uint)modifiers, (uint)KeyInterop.VirtualKeyFromKey(key));
    }

    public static void UnregisterHotKey()
    {
        if (hotKeySource == null)
            return;
        UnregisterHotKey(hotKeySource.Handle, HotKeyId);
        hotKeySource.RemoveHook(HotKeyHook);
        hotKeySource = null;
    }

    private static IntPtr HotKeyHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == WM_HOTKEY && wParam.ToInt32() == HotKeyId && V.MainWindow is Window window)
        {
            window.Show();
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
            handled = true;
        }
        // Setting handled stops further processing of this message; the return value is then the
        // message result.
        return IntPtr.Zero;
    }
}
