/*
 * A login window that loads a WeChat or QQ login page into a browser control and polls the server
 * until the scan is answered. The constructor stores the login type, and the Loaded handler starts
 * WxLoad. WxLoad fetches a sessionId and uri, navigates Wv2, and then posts the sessionId to the
 * matching listen endpoint every 500 ms. A successful poll is forwarded to the wxLogin endpoint,
 * and its status decides what happens: phone binding in a dialog, storing the user in V and
 * NativeConfig, or a toast followed by a restart of the loop. The jianTing and jiantingQQ flags
 * are shared between the polling loops and the close handlers, and clearing them is the only way
 * to stop polling from outside.
 */
using Serilog;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User
{
    /// <summary>
    /// Data of the login-page response: uri is loaded into the browser, and sessionId is sent with
    /// every poll and compared with the session in the answer.
    /// </summary>
    public class WxModel
    {
        public string sessionId { get; set; } = "";
        public string uri { get; set; } = "";
    }
    /// <summary>
    /// WeixinLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WeixinLogin : Window
    {
        /// <summary>
        /// Values other than 1 and 2 make WxLoad do nothing.
        /// </summary>
        private int loginType;//1微信2QQ
        public WeixinLogin(int loginType)
        {
            InitializeComponent();
            this.loginType = loginType;
            if (loginType == 2)
            {
                // The QQ page needs a taller window.
                Height = 500;
            }
            this.Loaded += WeixinLogin_Loaded;
        }

        private void WeixinLogin_Loaded(object sender, RoutedEventArgs e)
        {
            // WxLoad is async void, so this handler returns at its first await while polling
            // continues on the UI context.
            WxLoad(loginType);
        }

        /// <summary>
        /// Keeps the WeChat poll loop running. It is cleared by the close handlers, by the status
        /// 0, 2 and 3 branches, and once V.IsLogin turns true.
        /// </summary>
        private bool jianTing = true;
        /// <summary>
        /// Same role as jianTing, but for the QQ loop.
        /// </summary>
        private bool jiantingQQ = true;
        /// <summary>
        /// Both QQ endpoints are read once, when the window is constructed.
        /// </summary>
        string qqLoginPage = ApiUri.QQLoginPage;
        string qqJianT = ApiUri.QQjianT;
        async void WxLoad(int loginType)
        {
            try
            {
                // 微信
                if (loginType == 1)
                {
                    // Resets the flag only when nobody is logged in. If V.IsLogin is already true,
                    // the loop below still makes one poll and then stops.
                    if (!V.IsLogin)
                    {
                        jianTing = true;
                    }

                    var api = await Http.PostAsync<ApiResult<WxModel>>(ApiUri.wxLoginPage);
                    // When the page request fails, the method ends with nothing shown in the
                    // browser.
                    if (api.IsSuccess)
                        while (true)
                        {
                            var model = api.As();
                            Wv2.Navigate(model.uri, "WxLoad");
                            // Kept so that answers belonging to a different session can be told
                            // apart.
                            var session = model.sessionId;
                            var reload = false;
                            try
                            {
                                while (jianTing)
                                {
                                    // The 500 ms delay gives roughly two poll requests per second
                                    // until the flag is cleared.
                                    await Task.Delay(500);
                                    if (V.IsLogin)
                                    {
                                        jianTing = false;
                                    }
                                    var res = JsonExtends.Json<ApiResult>(await Http.PostAsync(ApiUri.WxjianT, new { sessionId = model.sessionId ?? "" }.ToJson()));
                                    // A null or unparseable answer counts as not scanned yet, and
                                    // polling continues.
                                    if (res?.IsSuccess == true)
                                    {
                                        // The data field holds a JSON string, which is parsed a
                                        // second time into WxLoginModel.
                                        var json = res.As<string>("data");
                                        var resu = JsonExtends.Json<WxLoginModel>(json);
                                        resu.authorizationType = "1";
                                        // With $$ only double braces interpolate, so single braces
                                        // stay literal JSON. name and iconurl go through ToJson
                                        // and therefore arrive quoted and escaped, while the other
                                        // values are inserted raw between quotes.
                                        var WxRes = await Http.PostAsync<ApiResult<UserModel>>(ApiUri.wxLogin, $$"""
                                        {
                                            "uid": "{{resu.uid}}",
                                            "openId": "{{resu.openId}}",
                                            "unionid": "{{resu.unionid}}",
                                            "accessToken": "{{resu.accessToken}}",
                                            "name": {{(resu.name ?? "").ToJson()}},
                                            "gender": "{{resu.gender}}",
                                            "authorizationType": "1",
                                            "iconurl": {{(resu.iconurl ?? "").ToJson()}},
                                            "channelCode": "{{V.ChannelCode}}",
                                            "client": "3"
                                        }
                                        """);
                                        // The login request above is sent before this check. An
                                        // answer for a different session is ignored, and the
                                        // WeChat loop keeps polling.
                                        if (session == resu.sessionId)// 相同
                                        {
                                            if (WxRes.status == 3)//扫码功能:3需要绑定手机
                                            {
                                                jianTing = false;
                                                //绑定手机后可做登录
                                                Hide();
                                                new ResetPasswordPhone(1, resu, "绑定邮箱") { Owner = VWindow.Get<Views.LoginView>() }.ShowDialog();
                                                if (ResetPasswordPhone.bangdingPh)
                                                {
                                                    // 可登录
                                                    V.IsLogin = true;
                                                    // Any failure in the profile update is swallowed, so
                                                    // the window still closes after binding.
                                                    try
                                                    {
                                                        await UpdateInfo(resu.name, resu.iconurl);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                Close();
                                            }
                                            else if (WxRes.status == 0 || WxRes.status == 2)
                                            {
                                                jianTing = false;
                                                // Closes the window first and then fills V.User from
                                                // the response. The phone number is taken from the
                                                // response's username2 field, and the user is
                                                // stored, selected and saved through NativeConfig.
                                                Dispatcher.Invoke(() =>
                                                {
                                                    Close();
                                                    V.User = WxRes.As();
                                                    V.User.phoneNumber = WxRes.As<string>("username2");
                                                    V.IsLogin = true;
                                                    V.LoginMethod = LoginMethod.WeChart;
                                                    V.User.status = WxRes.status;
                                                    NativeConfig.Add(V.User);
                                                    NativeConfig.SetUser(V.User.phoneNumber);
                                                    NativeConfig.Save();
                                                });
                                            }
                                            else
                                            {
                                                Dispatcher.Invoke(() =>
                                                {
                                                    VToastBox.Show(this, WxRes.msg, 60, 170, 2000, VToastState.Warning);
                                                });
                                                // Restarts only if listening was not stopped
                                                // meanwhile. If a close handler cleared the flag
                                                // during the await, the loop just ends.
                                                if (jianTing)
                                                {
                                                    reload = true;
                                                    break;
                                                }
                                            }
                                            resu = null;
                                        }

                                    }

                                }
                                if (reload)
                                {
                                    continue;
                                }
                                break;
                            }
                            catch (LogoutException)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    V.IsLogin = false;
                                    VDialogBox.Show(VWindow.Get<Views.LoginView>(), "系统繁忙，请稍后再试");
                                    V.MainWindow?.VM.ForceLogout();
                                });
                                break;
                            }
                            catch (Exception)
                            {
                                break;
                            }
                        }

                }
                //QQ
                else if (loginType == 2)
                {
                    // The QQ branch follows the same flow as WeChat. The differences are a
                    // flexible data format, a different request body, and different handling of a
                    // session mismatch and of exceptions.
                    if (!V.IsLogin)
                    {
                        jiantingQQ = true;
                    }

                    var api = await Http.PostAsync<ApiResult<WxModel>>(qqLoginPage);
                    if (api.IsSuccess)
                        while (true)
                        {
                            var model = api.As();
                            Wv2.Navigate(model.uri, "WxLoad");
                            var session = model.sessionId;
                            var reload = false;
                            try
                            {
                                while (jiantingQQ)
                                {
                                    await Task.Delay(500);
                                    if (V.IsLogin)
                                    {
                                        jiantingQQ = false;
                                    }
                                    var res = JsonExtends.Json<ApiResult>(await Http.PostAsync(qqJianT, new { sessionId = model.sessionId ?? "" }.ToJson()));
                                    if (res?.IsSuccess == true)
                                    {

                                        WxLoginModel resu;
                                        // QQ data may arrive as a JSON string or as an object, and
                                        // both forms end up in a WxLoginModel.
                                        if (res.data.ValueKind == JsonValueKind.String)
                                        {
                                            var json = res.As<string>("data");
                                            resu = JsonExtends.Json<WxLoginModel>(json);
                                        }
                                        else
                                        {
                                            resu = res.As<WxLoginModel>("data");
                                        }
                                        // A null model sends no login request, and polling
                                        // continues.
                                        if (resu != null)
                                        {
                                            resu.authorizationType = "2";
                                            // Unlike the WeChat body, this one includes sessionId
                                            // and leaves out uid and unionid.
                                            var WxRes = await Http.PostAsync<ApiResult<UserModel>>(ApiUri.wxLogin, $$"""
                                            {
                                                "gender": "{{resu.gender}}",
                                                "openId": "{{resu.openId}}",
                                                "name": {{(resu.name ?? "").ToJson()}},
                                                "iconurl": {{(resu.iconurl ?? "").ToJson()}},
                                                "sessionId": "{{resu.sessionId}}",
                                                "client": "3",
                                                "authorizationType": "2",
                                                "accessToken": "{{resu.accessToken}}",
                                                "channelCode": "{{V.ChannelCode}}"
                                            }
                                            """);
                                            if (session == resu.sessionId)// 相同
                                            {
                                                if (WxRes.status == 3)//扫码功能:3需要绑定手机
                                                {
                                                    jiantingQQ = false;
                                                    //绑定手机后可做登录
                                                    Hide();
                                                    new ResetPasswordPhone(1, resu, "绑定邮箱") { Owner = VWindow.Get<Views.LoginView>() }.ShowDialog();
                                                    if (ResetPasswordPhone.bangdingPh)
                                                    {
                                                        // 可登录
                                                        V.IsLogin = true;
                                                        try
                                                        {
                                                            await UpdateInfo(resu.name, resu.iconurl);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    Close();
                                                }
                                                else if (WxRes.status == 0 || WxRes.status == 2)
                                                {
                                                    jiantingQQ = false;
                                                    Dispatcher.Invoke(() =>
                                                    {
                                                        Close();
                                                        V.User = WxRes.As();
                                                        V.User.phoneNumber = WxRes.As<string>("username2");
                                                        V.IsLogin = true;
                                                        V.LoginMethod = LoginMethod.QQ;
                                                        V.User.status = WxRes.status;
                                                        NativeConfig.Add(V.User);
                                                        NativeConfig.SetUser(V.User.phoneNumber);
                                                        NativeConfig.Save();
                                                    });
                                                }
                                                else
                                                {
                                                    Dispatcher.Invoke(() =>
                                                    {
                                                        // WxRes.State decides whether the toast is shown as
                                                        // a warning or with no state.
                                                        VToastBox.Show(this, WxRes.msg, 60, 170, 2000, WxRes.State("错误", "失败") ? VToastState.Warning : VToastState.None);
                                                    });
                                                    if (jiantingQQ)
                                                    {
                                                        reload = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Unlike the WeChat loop, a session mismatch ends QQ
                                                // polling and the whole method.
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (reload)
                                {
                                    continue;
                                }
                                break;
                            }
                            catch (Exception)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    V.IsLogin = false;
                                    VDialogBox.Show(VWindow.Get<Views.LoginView>(), "系统繁忙，请稍后再试");
                                    V.MainWindow?.VM.ForceLogout();
                                });
                                break;
                            }
                        }

                }

            }
            catch (Exception err)
            {
                // Any failure outside the poll loops, such as the first page request, is logged
                // under the tag "WxQQLogin" and forces a logout.
                Dispatcher.Invoke(() =>
                {
                    Log.Error(err, "WxQQLogin");
                    V.IsLogin = false;
                    VDialogBox.Show(VWindow.Get<Views.LoginView>(), "网络异常,请稍后重试!");
                    V.MainWindow?.VM.ForceLogout();
                });
                return;
            }
        }
        /// <summary>
        /// 关闭页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears both flags so whichever loop is running stops at its next check. A request
            // already in flight still completes.
            jianTing = false;
            jiantingQQ = false;
            this.Close();
        }

        private void WXLogin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            jianTing = false;
            jiantingQQ = false;
            this.Close();
        }
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        //头像修改成和微信或者QQ一样
        private async Task UpdateInfo(string nickname, string url)
        {
            // Only nickname comes from the login answer; the other profile fields are sent blank,
            // and gender is fixed.
            var updateModel = new
            {
                nickname = nickname,
                hobbyName = "",
                label = "",
                birthday = "",
                gender = "男"
            };
            await Http.PutAsync(ApiUri.UpdatePersonalInfo, updateModel.Json(), V.AuthorizationHeader);
            //上传头像 
            await using var s = await Http.DownloadAsStreamAsync(url, HttpMethod.Get);
            if (s != null && s.Length > 0)
            {
                // The cast requires DownloadAsStreamAsync to return a FileStream; any other stream
                // type throws InvalidCastException.
                var res = await VLogic.FileCenterUpload((System.IO.FileStream)s);
                if (res != null && res.success)
                {
                    // The fileKey from the upload response is passed as fileId to set the avatar.
                    await Http.GetAsync<ApiResult>($"{ApiUri.UserHeadImgUpload}?fileId={res.As<string?>("fileKey")}", V.AuthorizationHeader);
                }
            }
        }
        /// <summary>
        /// 隐藏浏览器脚本错误
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="hide"></param>
        public void HideScriptErrors(WebBrowser wb, bool hide)
        {
            // Reads the WPF WebBrowser's private field holding the underlying ActiveX
            // IWebBrowser2. Setting its Silent property suppresses script-error dialogs.
            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // If the field does not exist, the method does nothing.
            if (fiComWebBrowser == null) return;
            var objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
            {
                // The ActiveX object exists only once the control is loaded, so the call is
                // retried on Loaded.
                wb.Loaded += (o, s) => HideScriptErrors(wb, hide); //In case we are to early
                return;
            }
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }
    }
}
