/*
 * Holds an ApiResult, a UserControl captured when the view runs LoadedCommand, and a static
 * Address shared by every instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using ZalveLix.Business;

namespace ZalveLix.ViewModels.Main;

public class WebBrowserViewModel : ViewModelBase
{
    private UserControl _userControl;

    public WebBrowserViewModel()
    {
        // _userControl stays null until the view executes this command with its control.
        LoadedCommand = new RelayCommand<UserControl>((UserControl userControl) => { _userControl = userControl; });
    }

    public ApiResult Api { get; set; }
    public RelayCommand<UserControl> LoadedCommand { get; set; }

    public static string Address;
}
