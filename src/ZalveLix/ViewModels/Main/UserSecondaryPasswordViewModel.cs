/*
 * Sets the user's secondary password in a dialog. The two entries arrive through SetPassword1 and
 * SetPassword2 rather than bound properties, GetCode requests an SMS code for the user's phone and
 * runs a 60-second countdown on the button caption, and Ok validates the entries before sending
 * them with the code.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.Main;

public partial class UserSecondaryPasswordViewModel : ViewModelBase
{
    [ObservableProperty] private string codeText = "获取验证码";
    [ObservableProperty] private string code = "";
    private string password1 = "";
    private string password2 = "";
    /// <summary>
    /// Countdown seconds shared by GetCode and its timer callback; setting it to 0 makes a running
    /// timer stop on its next tick.
    /// </summary>
    private int ms = 60;
    public string SelfPhone { get; set; } = V.User.phoneNumber.GetStarEmail();

    public UserSecondaryPasswordViewModel()
    {
    }

    private System.Windows.Window Window => VDialogPageView.Get(View);

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public void Close() => Window.Close();

    /// <summary>
    /// 确定
    /// </summary>
    public async void Ok()
    {
        //判断两次输入是否相同
        if (string.IsNullOrWhiteSpace(password1) || string.IsNullOrWhiteSpace(password2))
        {
            VToastBox.Show(Window, "密码不能为空", state: VToastState.Error);
            return;
        }

        if (password1 != password2)
        {
            VToastBox.Show(Window, "两次输入的密码不一致", state: VToastState.Error);
            return;
        }

        // Reached only when both entries are non-blank and equal; each is passed through
        // GetRsaPassword before being sent with Code.
        var pwd1 = await V.GetRsaPassword(password1);
        var pwd2 = await V.GetRsaPassword(password2);
        var result = await VLogic.UpdateUserSecondaryPassword(Code, pwd1, pwd2);
        VToastBox.Show(Window, result?.msg ?? "操作失败", state: result?.IsSuccess == true ? VToastState.Success : VToastState.Error);

        if (result?.IsSuccess == true) Close();
    }

    public async void GetCode(Button txt)
    {
        // The button stays disabled until the request fails or the countdown ends, which prevents
        // a second request mid-countdown.
        txt.IsEnabled = false;
        this.ms = 60;
        try
        {
            string phone = V.User.phoneNumber;
            string json = $"{{\"type\": \"secondary_password\",\"phone\": \"{phone}\"}}";
            string url = ApiUri.VCodePhone;
            var result = await Http.PostAsync<ApiResult>(url, json, V.AuthorizationHeader);
            if (!result.IsSuccess)
            {
                txt.IsEnabled = true;
                this.ms = 0;
                VToastBox.Show(VWindow.Get<VDialogPageView>(), result.msg, state: result.IsSuccess ? VToastState.Success : VToastState.Error);
                return;
            }
            VTimer.Timer(1000, x =>
            {
                if (ms <= 0)
                {
                    x.Stop();
                    this.CodeText = "验证码";
                    txt.IsEnabled = true;
                    return;
                }

                // Decrements before display, so the first tick shows 59s and the tick after 0s
                // stops the timer, about 61 seconds after sending.
                this.CodeText = $"{--this.ms}s后重新获取";
            });
            VToastBox.Show(VWindow.GetLast<VDialogPageView>(), "验证码已发送", state: VToastState.Success);
        }
        catch (Exception exception)
        {
            // Any exception, such as a network failure, resets the countdown and re-enables the
            // button so the user can retry.
            this.ms = 0;
            txt.IsEnabled = true;
            VToastBox.Show(VWindow.Get<VDialogPageView>(), "网络异常,请检查你的网络是否正常!", state: VToastState.Error);
            Log.Error(exception, "UserSecondaryPasswordViewModel->GetCode {0}");
        }
    }

    public void SetPassword1(string password) => password1 = password;

    public void SetPassword2(string password) => password2 = password;
}
