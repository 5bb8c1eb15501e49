using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using ZalveLix.Pages.Account;

namespace ZalveLix.ViewModels.Main;

public class WebBrowserViewModel : ViewModelBase
{
    private UserControl _userControl;

    public WebBrowserViewModel()
    {
        LoadedCommand = (RelayCommand<UserControl>)new Action<UserControl>((UserControl userControl) => { _userControl = userControl; });
    }

    public ApiResult Api { get; set; }
    public RelayCommand<UserControl> LoadedCommand { get; set; }

    public static string Address;
}
