/*
 * Backs the options page: Loaded copies the saved values from V.UserSettings into observable
 * properties and starts a silent version check, and each Set/Changed method then changes a local
 * flag, writes the matching V.UserSettings fields and calls Save. Enabling the hotkey registers
 * Ctrl plus the chosen letter through VWindowsApi, and disabling it unregisters it. The
 * window-size and window-position setters persist only when their option is switched on, and each
 * writes the other options of its group as false. Loaded must run first, because the shortcut
 * methods read SelectedItem, which only Loaded assigns.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Pages.User;
using ZalveLix.Views.Main;

namespace ZalveLix.ViewModels.Main;

#pragma warning disable CA1822 //将成员标记为 static(在 Visual Basic 中为 Shared),因为它不访问实例数据。
#pragma warning disable CA1806 //未使用方法调用的结果.
public partial class OptionsViewModel : ViewModelBase
{
    /// <summary>
    /// Loaded sets one of this pair to true depending on V.UserSettings.IsShortcutKey, and
    /// SetShortcutKeyOpen/SetShortcutKeyClose set the matching one.
    /// </summary>
    [ObservableProperty]
    private bool isShortcutKeyOpen;
    [ObservableProperty]
    private bool isShortcutKeyClose;

    /// <summary>
    /// Size choices copied from settings in Loaded; Set320Window and Set480Window persist them so
    /// only one of the two preset sizes is stored as true.
    /// </summary>
    [ObservableProperty]
    private bool is480Window;
    [ObservableProperty]
    private bool is320Window;
    [ObservableProperty]
    private bool isCustomWindow;

    /// <summary>
    /// Opening-position choices; SetCenterWindow, SetOverlayWindow and SetPosWindow each store
    /// their own flag as true and the other two as false.
    /// </summary>
    [ObservableProperty]
    private bool isCenterWindow;
    [ObservableProperty]
    private bool isOverlayWindow;
    [ObservableProperty]
    private bool isPosWindow;

    /// <summary>
    /// Starts as "A" and is overwritten with the selected letter whenever the hotkey is enabled.
    /// </summary>
    [ObservableProperty]
    private string shortcutKey = "A";

    /// <summary>
    /// Custom size kept as text; the preset-size setters empty it, and the custom-size methods keep
    /// parsed values within 120–999.
    /// </summary>
    [ObservableProperty]
    private string windowSize = "";
    /// <summary>
    /// Null when the typed size is in range and strikethrough when it is not, set by
    /// OnWindowSizeChanged.
    /// </summary>
    [ObservableProperty]
    private TextDecorationCollection customWindowTextDecoration;

    /// <summary>
    /// Filled in Loaded with one item per letter A–Z, Name and Value both the letter.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<VItemViewModel<string>> shortcutKeyList = [];
    [ObservableProperty]
    private VItemViewModel<string> selectedItem;

    [ObservableProperty]
    private bool isShortcutKeyPopup;
    [ObservableProperty]
    private bool isWindowSizePopup;
    [ObservableProperty]
    private bool isWindowPosPopup;

    [ObservableProperty]
    private bool isExitDirectlyOpen;
    [ObservableProperty]
    private bool isExitDirectlyClose;

    [ObservableProperty]
    private bool isListMoreAll;
    [ObservableProperty]
    private bool isListMoreGroup;

    [ObservableProperty]
    private string versionString;

    /// <summary>
    /// Only changes the decoration when the text parses as an integer: "480" clears it, "100" or
    /// "1500" strikes it through, and "abc" leaves the previous decoration.
    /// </summary>
    public void OnWindowSizeChanged()
    {
        if (Int32.TryParse(WindowSize, out int windowSize))
        {
            if (windowSize >= 120 && windowSize <= 999)
            {
                CustomWindowTextDecoration = null;
            }
            else
            {
                CustomWindowTextDecoration = TextDecorations.Strikethrough;
            }
        }
    }

    /// <summary>
    /// Clamps rather than flags: "50" becomes "120" and "1200" becomes "999"; text that does not
    /// parse is left as typed.
    /// </summary>
    public void OnWindowSizeChanged2()
    {
        if (Int32.TryParse(WindowSize, out int windowSize))
        {
            if (windowSize < 120)
            {
                WindowSize = "120";
            }
            else if (windowSize > 999)
            {
                WindowSize = "999";
            }
        }
    }

    /// <summary>
    /// Hidden until GetUpgradeVersion finds a newer server version.
    /// </summary>
    [ObservableProperty]
    private Visibility appNewVersion = Visibility.Hidden;

    public OptionsViewModel()
    {
        // An empty channel code or "gemini" in any letter case gets the 官网 label; any other code
        // is shown as is.
        if (string.IsNullOrWhiteSpace(V.ChannelCode) || V.ChannelCode?.ToLower() == "gemini")
        {
            this.VersionString = $"当前版本号v{V.Version}（官网）";
        }
        else
        {
            this.VersionString = $"当前版本号v{V.Version}（{V.ChannelCode}）";
        }
    }

    /// <summary>
    /// 页面加载
    /// </summary>
    public void Loaded()
    {
        // The if guards only the for loop, so calling Loaded again does not add a second set of
        // letters.
        if (ShortcutKeyList.Count == 0)
        for (char c = 'A'; c <= 'Z'; c++)
        {
            ShortcutKeyList.Add(new VItemViewModel<string>()
            {
                Name = c.ToString(),
                Value = c.ToString()
            });
        }

        if (V.UserSettings.IsShortcutKey)
        {
            IsShortcutKeyOpen = true;
        }
        else
        {
            IsShortcutKeyClose = true;
        }
        // First throws if the saved key is not one of the uppercase letters A–Z in the list, for
        // example a null or lowercase value.
        this.SelectedItem = ShortcutKeyList.First(x => x.Value == V.UserSettings.ShortcutKey);

        this.Is480Window = V.UserSettings.Is480Window;
        this.Is320Window = V.UserSettings.Is320Window;
        this.IsCustomWindow = V.UserSettings.IsCustomWindow;
        // A missing saved size becomes an empty string so the parsing methods see text, not null.
        this.WindowSize = V.UserSettings.WindowSize ?? "";
        this.IsCenterWindow = V.UserSettings.IsCenterWindow;
        this.IsOverlayWindow = V.UserSettings.IsOverlayWindow;
        this.IsPosWindow = V.UserSettings.IsPosWindow;

        this.IsListMoreAll = V.UserSettings.IsListMoreAll;
        this.IsListMoreGroup = V.UserSettings.IsListMoreGroup;

        if (V.UserSettings.WhetherToExitDirectly)
        {
            IsExitDirectlyOpen = true;
        }
        else
        {
            IsExitDirectlyClose = true;
        }

        // Runs without showing a window: it only makes AppNewVersion visible when a newer version
        // exists.
        GetUpgradeVersion();
    }

    /// <summary>
    /// 打开快捷键弹窗
    /// </summary>
    public void OpenShortcutKeyPopup()
    {
        IsShortcutKeyPopup = true;
    }

    /// <summary>
    /// 打开窗体尺寸弹窗
    /// </summary>
    public void OpenWindowSizePopup()
    {
        IsWindowSizePopup = true;
    }

    /// <summary>
    /// 打开窗口位置弹窗
    /// </summary>
    public void OpenWindowPosPopup()
    {
        IsWindowPosPopup = true;
    }

    /// <summary>
    /// 预览文本输入
    /// </summary>
    /// <param name="e"></param>
    public void PreviewTextInput(TextCompositionEventArgs e)
    {
        // Marking the event handled drops the typed text, so only input accepted by IsNumber
        // reaches the box.
        e.Handled = !e.Text.IsNumber();
    }

    /// <summary>
    /// 切换快捷键
    /// </summary>
    /// <param name="box"></param>
    public void ShortcutKeyChanged(ComboBox box)
    {
        // When the hotkey is switched off, a new selection is neither saved nor registered.
        if (IsShortcutKeyOpen)
        {
            // The chained assignment gives the view model and the settings the same letter,
            // falling back to "A" when the item has no value.
            V.UserSettings.ShortcutKey = this.ShortcutKey = SelectedItem.Value ?? "A";
            V.UserSettings.IsShortcutKey = true;
            V.UserSettings.Save();
            // The letter is parsed by name into the WPF Key enum, so "K" becomes Key.K and is
            // registered as Ctrl+K.
            var hotKey = (Key)Enum.Parse(typeof(Key), V.UserSettings.ShortcutKey);
            VWindowsApi.RegisterHotKey(global::Windows.Win32.UI.Input.KeyboardAndMouse.HOT_KEY_MODIFIERS.MOD_CONTROL, hotKey);
        }
    }

    /// <summary>
    /// 开启退出直接关闭
    /// </summary>
    public void SetExitDirectlyOpen()
    {
        IsExitDirectlyOpen = true;
        V.UserSettings.WhetherToExitDirectly = true;
        Serilog.Log.Information($"设置 WhetherToExitDirectly=true 并保存");
        // Saved after logging, so the log entry appears even if Save fails.
        V.UserSettings.Save();
    }

    /// <summary>
    /// 关闭退出直接关闭
    /// </summary>
    public void SetExitDirectlyClose()
    {
        IsExitDirectlyClose = true;
        V.UserSettings.WhetherToExitDirectly = false;
        Serilog.Log.Information($"设置 WhetherToExitDirectly=false 并保存");
        V.UserSettings.Save();
    }

    /// <summary>
    /// 开启快捷键
    /// </summary>
    public void SetShortcutKeyOpen()
    {
        IsShortcutKeyOpen = true;
        // Same steps as ShortcutKeyChanged, but done without checking the current state.
        V.UserSettings.ShortcutKey = this.ShortcutKey = SelectedItem.Value ?? "A";
        V.UserSettings.IsShortcutKey = true;
        V.UserSettings.Save();
        var hotKey = (Key)Enum.Parse(typeof(Key), V.UserSettings.ShortcutKey);
        VWindowsApi.RegisterHotKey(global::Windows.Win32.UI.Input.KeyboardAndMouse.HOT_KEY_MODIFIERS.MOD_CONTROL, hotKey);
    }

    /// <summary>
    /// 关闭快捷键
    /// </summary>
    public void SetShortcutKeyClose()
    {
        IsShortcutKeyClose = true;
        V.UserSettings.IsShortcutKey = false;
        V.UserSettings.Save();
        // Only the flag is saved as false; the stored ShortcutKey is kept for the next time the
        // hotkey is enabled.
        VWindowsApi.UnregisterHotKey();
    }

    /// <summary>
    /// 设置320窗体
    /// </summary>
    public void Set320Window()
    {
        // Switching off changes only the local flag; settings are written only when the option is
        // switched on, which also clears the custom size.
        Is320Window = !Is320Window;
        if (Is320Window)
        {
            WindowSize = "";
            V.UserSettings.Is480Window = !Is320Window;
            V.UserSettings.Is320Window = Is320Window;
            V.UserSettings.IsCustomWindow = false;
            V.UserSettings.WindowSize = WindowSize;
            V.UserSettings.Save();
        }
    }

    /// <summary>
    /// 设置480窗体
    /// </summary>
    public void Set480Window()
    {
        Is480Window = !Is480Window;
        if (Is480Window)
        {
            WindowSize = "";
            V.UserSettings.Is480Window = Is480Window;
            V.UserSettings.Is320Window = !Is480Window;
            V.UserSettings.IsCustomWindow = false;
            V.UserSettings.WindowSize = WindowSize;
            V.UserSettings.Save();
        }
    }

    /// <summary>
    /// 设置自定义窗体
    /// </summary>
    public void SetCustomWindowSize()
    {
        // For example "50" is saved as "120"; text that does not parse saves nothing.
        // IsCustomWindow is stored as its current local value.
        if (Int32.TryParse(WindowSize, out int windowSize))
        {
            if (windowSize < 120)
            {
                WindowSize = "120";
            }
            else if (windowSize > 999)
            {
                WindowSize = "999";
            }

            V.UserSettings.Is480Window = false;
            V.UserSettings.Is320Window = false;
            V.UserSettings.IsCustomWindow = IsCustomWindow;
            V.UserSettings.WindowSize = WindowSize;
            V.UserSettings.Save();
        }
    }

    /// <summary>
    /// 设置居中打开
    /// </summary>
    public void SetCenterWindow()
    {
        // Switching this option off leaves the stored position settings unchanged.
        IsCenterWindow = !IsCenterWindow;
        if (IsCenterWindow)
        {
            V.UserSettings.IsCenterWindow = IsCenterWindow;
            V.UserSettings.IsOverlayWindow = !IsCenterWindow;
            V.UserSettings.IsPosWindow = !IsCenterWindow;
            V.UserSettings.Save();
        }
    }

    /// <summary>
    /// 设置覆盖打开
    /// </summary>
    public void SetOverlayWindow()
    {
        IsOverlayWindow = !IsOverlayWindow;
        if (IsOverlayWindow)
        {
            V.UserSettings.IsCenterWindow = !IsOverlayWindow;
            V.UserSettings.IsOverlayWindow = IsOverlayWindow;
            V.UserSettings.IsPosWindow = !IsOverlayWindow;
            V.UserSettings.Save();
        }
    }

    /// <summary>
    /// 设置原位置打开
    /// </summary>
    public void SetPosWindow()
    {
        IsPosWindow = !IsPosWindow;
        if (IsPosWindow)
        {
            V.UserSettings.IsCenterWindow = !IsPosWindow;
            V.UserSettings.IsOverlayWindow = !IsPosWindow;
            V.UserSettings.IsPosWindow = IsPosWindow;
            V.UserSettings.Save();
        }
    }

    /// <summary>
    /// 设置列表全部显示
    /// </summary>
    public void SetListMoreAll()
    {
        // Same pattern for the two list modes: when switched on, the chosen mode is stored as true
        // and the other as false.
        IsListMoreAll = !IsListMoreAll;
        if (IsListMoreAll)
        {
            V.UserSettings.IsListMoreAll = IsListMoreAll;
            V.UserSettings.IsListMoreGroup = !IsListMoreAll;
            V.UserSettings.Save();
        }
    }

    /// <summary>
    /// 设置列表分组显示
    /// </summary>
    public void SetListMoreGroup()
    {
        IsListMoreGroup = !IsListMoreGroup;
        if (IsListMoreGroup)
        {
            V.UserSettings.IsListMoreAll = !IsListMoreGroup;
            V.UserSettings.IsListMoreGroup = IsListMoreGroup;
            V.UserSettings.Save();
        }
    }

    /// <summary>
    /// 打开协议
    /// </summary>
    /// <param name="index">协议页索引</param>
    public void OpenAgreement(string index)
    {
        // Shows the agreement page for the given index as a modal dialog.
        new Agreement(index).ShowDialog();
    }

    /// <summary>
    /// 检查升级
    /// </summary>
    public void NewVersion()
    {
        // Passing true makes the check show either the upgrade window or an up-to-date toast.
        GetUpgradeVersion(true);
    }


    /// <summary>
    /// 获取升级版本信息
    /// </summary>
    /// <param name="isShow">是否显示升级窗体</param>
    private async void GetUpgradeVersion(bool isShow = false)
    {
        // As an async void method its exceptions cannot reach the caller, so all failures,
        // including network errors, are only logged.
        try
        {
            var response = await Http.GetAsync<ApiResult<UpgradeVersionInfoModel>>(ApiUri.GetUpgradeVerison, V.AuthorizationHeader);

            if (response != null && response.IsSuccess)
            {
                var model = response.As();
                if (model != null)
                {
                    // Leading and trailing v/V are removed so the text parses: "v1.4.2" becomes
                    // "1.4.2".
                    var newVersion = response.As<string>("newVersion")?.Trim('v').Trim('V');
                    // A missing or unparseable version ends the check silently, even when the user
                    // asked for it.
                    if (System.Version.TryParse(newVersion, out System.Version? nVersion))
                    {
                        var pVersion = Application.ResourceAssembly.GetName().Version;
                        if (nVersion.CompareTo(pVersion) > 0)
                        {
                            if (isShow)
                            {
                                // Converts the server's "&&" markers to line breaks and tabs and
                                // &emsp; to three spaces before display.
                                model.newVersionInfo = model.newVersionInfo?.Replace("&&", "\n").Replace("\t", "   ").Replace("&emsp;", "   ");
                                new AppUpgradeView(new AppUpgradeViewModel(model))
                                {
                                    Owner = V.MainWindow
                                }.ShowDialog();
                            }

                            // Set whether or not the dialog was shown, so the background check
                            // from Loaded also reveals the new-version marker.
                            AppNewVersion = Visibility.Visible;
                        }
                        else
                        {
                            if (isShow)
                            {
                                // The toast is shown only for a check the user started.
                                VToastViewModel.Show("当前已是最新版本", null, null, 14, 2000);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "GetUpgradeVersion");
        }
    }
}
