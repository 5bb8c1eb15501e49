/*
 * Drives a login window for account-and-password login, verification-code login, QR-code login,
 * registration, password reset, account reactivation and a new-device code check. The view passes
 * its three PasswordBox controls to Loaded, which restores the last saved user and settings,
 * checks for a newer version and reports a first install once. Other handlers are called from the
 * view and change the observable properties. Property change hooks call UpdateIsLoginEnabled,
 * which decides from the current mode flags whether Login may run. A successful login writes the
 * user into V and NativeConfig, saves the settings, loads app configuration and closes LoginView.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Flurl.Http;
using QRCoder;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Pages;
using ZalveLix.Pages.User;
using ZalveLix.ViewModels.Main;
using ZalveLix.Views;
using ZalveLix.Views.Main;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels
{
    public partial class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Read once when the view model is built; the agreement and remember-password flags are
        /// copied from it in Loaded and written back only after a successful login.
        /// </summary>
        private Foundation.VSettings Settings { get; set; } = Foundation.VSettings.Get();
        /// <summary>
        /// Kept because PasswordBox.Password is not bindable, so the code sets and clears the boxes
        /// directly. They are null until Loaded runs, so the methods that clear them must not be
        /// called earlier.
        /// </summary>
        public PasswordBox LoginPasswordBox;
        public PasswordBox RegisterPasswordBox;
        public PasswordBox RePasswordBox;
        [ObservableProperty]
        private ObservableCollection<UserModel> users = new ObservableCollection<UserModel>();
        [ObservableProperty]
        private string verifyCodeText = "获取验证码";
        [ObservableProperty]
        private bool verifyCodeEnabled;
        [ObservableProperty]
        private string phone = "";
        [ObservableProperty]
        private string password = "";
        [ObservableProperty]
        private string verifyCode = "";
        [ObservableProperty]
        private bool verifyCodeGet;
        [ObservableProperty]
        private bool pwdViewShow = false;
        [ObservableProperty]
        private bool isOpenPopup;
        [ObservableProperty]
        private bool isAccountMode = true;
        [ObservableProperty]
        private bool isCodeMode;
        [ObservableProperty]
        private bool isAgreementChecked;
        [ObservableProperty]
        private bool isLoginEnabled;
        [ObservableProperty]
        private bool isRememberPassword;
        [ObservableProperty]
        bool isQrCodeLogin;
        [ObservableProperty]
        bool isQrCodeError;
        [ObservableProperty]
        private bool isRegister;
        [ObservableProperty]
        private bool isRePassword;
        [ObservableProperty]
        private bool isActive;
        [ObservableProperty]
        private bool isLoggingIn;
        [ObservableProperty]
        private bool isSMSSecurityVerify;
        [ObservableProperty]
        BitmapImage qrCode;

        /// <summary>
        /// Points to the most recently constructed instance; the constructor overwrites it.
        /// </summary>
        static public LoginViewModel Self { get; private set; }

        public LoginViewModel()
        {
            Self = this;
        }

        public async void Loaded(PasswordBox loginPasswordBox, PasswordBox registerPasswordBox, PasswordBox rePasswordBox)
        {
            // The version check is async void and is not awaited, so the rest of Loaded runs while
            // the request is still pending.
            V.Maintenance(false);
            GetVersionInfo();

            IsAgreementChecked=Settings.IHaveReadTheAgreementByDefault;
            IsRememberPassword = Settings.RememberPassword;

            this.LoginPasswordBox = loginPasswordBox;
            this.RegisterPasswordBox = registerPasswordBox;
            this.RePasswordBox = rePasswordBox;
            NativeConfig.Load();
            this.Users = NativeConfig.Enumerables().AddRange()!;
            var user= NativeConfig.GetUser();
            if(user != null)
            { 
                this.Phone = user.phoneNumber ?? "";
                // A saved password is put back only if remember-password is on and the user's
                // stored status is not 2.
                if(user.status!=2 && Settings.RememberPassword) 
                {
                    // Filling the box and the property separately keeps them in step, because
                    // there is no binding between them.
                    this.LoginPasswordBox.Password = user.password2;
                    this.Password = user.password2;
                }
            }

            // The marker file is created only after the server accepts the report, so a failed
            // report is sent again on the next launch.
            if (File.Exists(Path.Combine(V.AppDataDir, "isinstall")) == false)
            {
                var addAppIsInstallResult = await Http.PostAsync<ApiResult>(ApiUri.AddChannelAppInstalls,
                    new
                    {
                        channelCode = V.GetRegistryValue("ChannelCode"),
                        client = 3,
                        version = Application.ResourceAssembly.GetName().Version.ToString(),
                        type = 1
                    }.ToJson());
                if (addAppIsInstallResult != null && addAppIsInstallResult.IsSuccess == true)
                {
                    File.Create(Path.Combine(V.AppDataDir, "isinstall")).Dispose();
                }
            }
        }
        /// <summary>
        /// Asks the server for the newest version and opens a modal upgrade dialog, owned by
        /// LoginView, when it is higher than the running assembly.
        /// </summary>
        private async void GetVersionInfo()
        {
            var result = await Http.GetAsync<ApiResult<UpgradeVersionInfoModel>>(ApiUri.GetUpgradeVerison);
            if (result != null && result.IsSuccess == true)
            {
                // Trim removes 'v' or 'V' from both ends, so "v1.2.3" parses as 1.2.3. An
                // unparsable or missing value ends the check quietly.
                if (!Version.TryParse(result.As<string>("newVersion")?.Trim('v').Trim('V'), out var serverVerison)) return;
                if (serverVerison == null) return;
                if (serverVerison.CompareTo(Application.ResourceAssembly.GetName().Version) > 0)
                {
                    new AppUpgradeView(new AppUpgradeViewModel(result.As()))
                    {
                        Owner = VWindow.Get<LoginView>(),
                    }.ShowDialog();
                }
            }
        }

        public void WindowMove(Window win)
        {
            // DragMove throws if the left button is not down, so the drag starts only while it is
            // pressed.
            if (Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
            {
                win.DragMove();
            }
        }

        public void Close()
        {
            // Ends the whole process with exit code 0, not only this window.
            Environment.Exit(0);
        }

        /// <summary>
        /// Fills the fields from a user chosen in the saved-users popup. The password goes to both
        /// the property and the login PasswordBox because they are not bound.
        /// </summary>
        public void UserItemSelected(UserModel user)
        {
            this.IsOpenPopup = false;
            this.Phone = user.phoneNumber ?? "";
            this.Password = user.password2 ?? "";
            this.LoginPasswordBox.Password = user.password2 ?? "";
        }

        /// <summary>
        /// Requests a verification code for the given mode and, on success, starts a one-second
        /// countdown that controls the resend button.
        /// </summary>
        public async void GetVerifyCode(int mode)
        {
            var login = VWindow.Get<LoginView>();
            if (login == null) return;

            VerifyCodeEnabled = false;
            int ms = 60;
            try
            {
                var phone = this.Phone ?? "";
                // Mode 1 maps to "login", 2 to "regist", 7 to "cancel_activate" and 8 to
                // "new_device_login". Any other value, such as 3, maps to "passwd_back".
                var stype = mode == 1 ? "login" : mode == 2 ? "regist" : mode == 7 ? "cancel_activate" : mode == 8 ? "new_device_login" : "passwd_back";
                var body = $"{{\"type\": \"{stype}\",\"phone\": \"{phone}\"}}";

                var result = await Http.PostAsync<ApiResult>(ApiUri.VCodePhone, body);
                if (result.IsSuccess == false)
                {
                    VerifyCodeEnabled = true;
                    ms = 0;
                    // Status 2101 asks whether to reactivate the cancelled account. Confirming
                    // switches the view into activation mode with cleared fields.
                    if (result.status == 2101)
                    {
                        if (VMessageDialogViewModel.ShowDialog(login, "提示", "此账号已注销，是否重新激活?",  "激活") == true)
                            Active();
                        return;
                    }

                    // The toast is an error when the result's state matches "失败" or "错误", and a
                    // warning otherwise.
                    VToastBox.Show(login, result.msg, 60, 170, 2000, result.State("失败", "错误") ? VToastState.Error : VToastState.Warning);
                    return;
                }

                // The lambda captures ms, so each tick decrements the same counter. The first tick
                // shows 59, and after 60 ticks the next one stops the timer. It then restores the
                // button only if Phone still passes IsEmail.
                VTimer.Timer(1000, x =>
                {
                    if (ms <= 0)
                    {
                        x.Stop();
                        VerifyCodeText = "获取验证码";
                        VerifyCodeEnabled = Phone.IsEmail();
                        return;
                    }
                    VerifyCodeText = $"{--ms}s后重新获取";
                });
                VToastBox.Show(login, "验证码已发送", 60, 170, 2000, VToastState.Success);
            }
            catch (Exception ex)
            {
                // Zeroing ms makes the countdown stop on its next tick if the timer was already
                // started.
                ms = 0;
                VToastBox.Show(login, "网络异常,请检查你的网络是否正常!", 60, 170, 2000, VToastState.Error);
                Log.Error(ex, "Login GetVerifyCode");
            }
        }

        /// <summary>
        /// Switches into password-reset mode, which UpdateIsLoginEnabled checks together with
        /// registration.
        /// </summary>
        public void ForgotPassword()
        {
            this.Phone = "";
            this.Password = "";
            this.VerifyCode = "";
            this.IsRePassword = true;
        }

        /// <summary>
        /// Clears every field and all three PasswordBoxes, then enters activation mode, where login
        /// needs only a valid Phone and code.
        /// </summary>
        public void Active()
        {
            this.Phone = "";
            this.Password = "";
            this.LoginPasswordBox.Password = "";
            this.RegisterPasswordBox.Password = "";
            this.RePasswordBox.Password = "";
            this.VerifyCode = "";
            this.IsActive = true;
        }
        /// <summary>
        /// Same reset as Active, but enters registration mode.
        /// </summary>
        public void Logon()
        {
            this.Phone = "";
            this.Password = "";
            this.LoginPasswordBox.Password = "";
            this.RegisterPasswordBox.Password = "";
            this.RePasswordBox.Password = "";
            this.VerifyCode = "";
            this.IsRegister = true;
        }
        /// <summary>
        /// Stores the typed password in password2 before clearing it, so the device-trust login can
        /// restore it later. Only the code is required while this mode is on.
        /// </summary>
        public void ToSMSSecurityVerify()
        {
            this.password2 = this.Password;
            this.Password = "";
            this.VerifyCode = "";
            this.IsSMSSecurityVerify = true;
        }
        /// <summary>
        /// The agreement name comes from the clicked Run's Tag. The event is always marked handled,
        /// whatever was clicked.
        /// </summary>
        public void OpenAgreement(MouseButtonEventArgs e)
        {
            if (e.Source is Run)
            {
                new Agreement((string)(e.Source as Run)!.Tag).ShowDialog();
            }
            e.Handled = true;
        }

        /// <summary>
        /// The mode string selects the flow: "1"/"2" dialog login, "4" QR, "5" register, "6"
        /// password reset, "8" device-trust code. Any other value, including "7" for activation,
        /// falls into the default branch.
        /// </summary>
        public async void Login(string mode)
        {
            // Modes 1, 2 and 4 use no typed fields, so only the other modes depend on
            // IsLoginEnabled.
            if (mode != "1" && mode != "2" && mode != "4" && this.IsLoginEnabled == false) return;
            // Login is async void and may be invoked again while awaiting; IsLoggingIn blocks that
            // re-entry until the finally block clears it.
            if (IsLoggingIn) return;
            IsLoggingIn = true;
            IsLoginEnabled = false;
            var login =VWindow.Get<LoginView>();
            if (login == null)
            {
                IsLoggingIn = false;
                IsLoginEnabled = true;
                return;
            }
            try
            {
                switch (int.Parse(mode))
                {
                    case 1:
                    case 2:
                        // The dialog is modal. Once it closes, V.IsLogin shows whether it signed
                        // the user in.
                        new WeixinLogin(int.Parse(mode)).ShowDialog();
                        if (V.IsLogin)
                        {
                            //保存配置
                            Settings.IHaveReadTheAgreementByDefault = IsAgreementChecked ? true : false;
                            Settings.RememberPassword = IsRememberPassword;
                            Settings.Save();

                            //加载APP配置
                            await V.LoadConfigInfo();

                            login.Close();
                        }
                        break;
                    case 4://同意协议?登录:返回
                        if (this.IsAgreementChecked == false)
                        {
                            VToastBox.Show(login, "请选择同意用户协议", 60, 170, 2000);
                            return;
                        }
                        // IsQrCodeLogin must be true before loading, because the polling loop runs
                        // only while it stays true.
                        IsQrCodeLogin = true;
                        LoadQrCode();
                        break;
                    case 5://用户注册
                        var pwd = "";
                        // The password is RSA-encrypted through V.GetRsaPassword before
                        // registration, and a null password is sent as an empty string.
                        pwd = await V.GetRsaPassword(this.Password??"");
                        var registResult = await VLogic.UserRegistEncryption(this.Phone, pwd, this.VerifyCode ?? "");
                        if (registResult != null && registResult.IsSuccess == true)
                        {
                            VToastBox.Show(login, "注册成功", 60, 170, 2000, VToastState.Success);
                            LoginReturn();
                        }
                        else
                        {
                            VToastBox.Show(login, registResult?.msg??"", 60, 170, 2000, VToastState.Error);
                        }
                        break;
                    case 6://重置密码
                        // The reset takes two requests: the code is checked first with type
                        // "passwd_back", and only then is the encrypted new password sent with the
                        // same code.
                        var checkResult = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheckCode, new
                            {
                                phone = this.Phone,
                                type = "passwd_back",
                                code = this.VerifyCode
                            }.Json());
                        if (checkResult == null || checkResult.IsSuccess == false)
                        {
                            VToastBox.Show(login, checkResult?.msg ?? "", 60, 170, 2000, VToastState.Error);
                            return;
                        }

                        pwd = await V.GetRsaPassword(this.Password);
                        var passwdbackResult = await Http.PutAsync(ApiUri.UserPasswordBackEncryption,
                            new
                            {
                                phone = this.Phone,
                                password = pwd,
                                code = this.VerifyCode
                            }.Json());

                        // The PUT response is parsed by hand into ApiResult, so a reactivation
                        // status can be handled like the other flows.
                        checkResult =  passwdbackResult.Json<ApiResult>();
                        if (checkResult == null || checkResult.IsSuccess == false)
                        {
                            if(checkResult != null && checkResult.status == 2101)
                            {
                                var res = VMessageDialogViewModel.ShowDialog(login, "提示", "此账号已注销，是否重新激活?", "激活");
                                if(res == true)
                                   Active();
                                return;
                            }
                            VToastBox.Show(login, checkResult?.msg ?? "", 60, 170, 2000, VToastState.Error);
                            return;
                        }

                        VToastBox.Show(login, "修改成功！", 60, 170, 2000, VToastState.Success);
                        LoginReturn();
                        break;
                    case 8://设备信任登录
                        // Reuses the loginData and registerSign built by the account attempt that
                        // answered 5010, adding the entered code as checkCode.
                        if (this.IsAccountMode == false) return;
                        if (this.loginData != null)
                        {
                            this.loginData.checkCode = this.VerifyCode;
                        }
                        var deviceResult = await Http.PostAsync(
                            ApiUri.UserLogin,
                            this.loginData.Json(),
                            new Dictionary<string, string> { { "registerSign", this.registerSign } }
                        );
                        var json = deviceResult.Json<ApiResult<UserModel>>();
                        // Restores the real password saved by ToSMSSecurityVerify, so
                        // HandleLoginResult can store it when remember-password is on.
                        this.Password = this.password2;
                        await HandleLoginResult(login, this.Phone, LoginMethod.Account, json);
                        break;
                    default: //default login
                        if(this.IsAgreementChecked == false)
                        {
                            VToastBox.Show(login, "请选择同意用户协议", 60, 170, 2000);
                            return;
                        }
                        {
                            var loginMethod = LoginMethod.Account;
                            var phone = this.Phone??"";
                            IApiResult<UserModel>? apiResult = null;
                            string password = "";
                            if (mode == "7")//短信验证激活账户
                            {
                                loginMethod = LoginMethod.Phone;
                                apiResult = await VLogic.ActivationUser(phone, this.VerifyCode);
                            }
                            else
                            {
                                // Both the registerTime value and the signature are built from the
                                // server's clock, not the local one.
                                var time = await VLogic.GetServerSystemTime();
                                var registTime = time.ToString("yyyy-MM-dd HH:mm:ss");

                                if (this.IsAccountMode)//账号密码登录
                                {
                                    password = await V.GetRsaPassword(this.Password??"");
                                    // Repeats the login while the server answers 2021, encrypting
                                    // the password again through V.GetRsaPassword before each
                                    // retry. Any other status leaves the loop.
                                    while (true)
                                    {
                                        this.loginData = new LoginData()
                                        {
                                            phone = phone ?? "",
                                            password = password ?? "",
                                            uuid = V.DeviceId,
                                            diskName = Environment.MachineName,
                                            newDeviceCheckType = "code",
                                            client = "3",
                                            ipAddr = "",
                                            registerTime = registTime
                                        };
                                        // The signature header is V.Sha256 of the fixed prefix
                                        // plus the same registerTime sent in the body, so both
                                        // must match.
                                        this.registerSign = V.Sha256("REGISTER_SIGN_SALT:" + this.loginData.registerTime, "x2");
                                        var result = await Http.PostAsync(
                                            ApiUri.UserLogin,
                                            this.loginData.Json(),
                                            new Dictionary<string, string> { { "registerSign", this.registerSign } }
                                        );

                                        apiResult = result.Json<ApiResult<UserModel>>();
                                        if (apiResult != null && apiResult.status == 2021)
                                        {
                                            password = await V.GetRsaPassword(this.Password??"");
                                            continue;
                                        }
                                        break;
                                    }
                                    // Status 5010 switches to the SMS verification step instead of
                                    // reporting a result. The loginData and registerSign stay in
                                    // place for mode 8.
                                    if(apiResult != null && apiResult.status == 5010)
                                    {
                                        this.ToSMSSecurityVerify();
                                        return;
                                    }
                                    loginMethod = LoginMethod.Account;
                                }
                                else//手机号验证码登录
                                {
                                    // Code login sends checkCode and channelCode without a
                                    // password, signed the same way from registTime.
                                    var result = await Http.PostAsync(
                                        ApiUri.UserLogin,
                                        new
                                        {
                                            phone = phone ?? "",
                                            uuid = V.DeviceId,
                                            diskName = Environment.MachineName,
                                            client = "3",
                                            checkCode = this.VerifyCode ?? "",
                                            ipAddr = "",
                                            channelCode = V.ChannelCode,
                                            registerTime = registTime
                                        }.Json(),
                                        new Dictionary<string, string> { { "registerSign", V.Sha256("REGISTER_SIGN_SALT:" + registTime, "x2") } }
                                    );

                                    apiResult = result.Json<ApiResult<UserModel>>();
                                    loginMethod = LoginMethod.Phone;
                                }
                            }
                            await HandleLoginResult(login, phone, loginMethod, apiResult);
                        }
                        break;
                }
            }
            catch (FreezeAccountException ex)
            {
                Log.Error(ex, "ZalveLix Login");
                VDialogBox.Show(login, ex.Message, "系统消息", MessageBoxButton.OKCancel);
            }
            catch (AccountCancellationException ex)
            {
                Log.Error(ex, "ZalveLix Login");
                VDialogBox.Show(login, ex.Message, "系统消息", MessageBoxButton.OKCancel);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ZalveLix Login");
                VToastBox.Show(login, "网络异常,请稍后重试!", 60, 170, 2000);
            }
            finally
            {
                // The button state is computed again from the current fields, not simply turned
                // back on. This also runs after the early returns inside try.
                this.UpdateIsLoginEnabled();
                IsLoggingIn = false;
            }
        }

        /// <summary>
        /// Applies a login response. Success fills V.User, saves it as the current local user,
        /// saves settings, loads app configuration and closes the window. Failure prompts or shows
        /// a toast.
        /// </summary>
        private async Task HandleLoginResult(LoginView login, string phone, LoginMethod loginMethod, IApiResult<UserModel>? api)
        {
            if (api?.IsSuccess == true)
            {

                V.User = api.As();
                V.User.LoginMethod = loginMethod;
                V.User.status = api.status;
                V.IsLogin = true;
                // password2 is what Loaded restores on the next start, so it is stored only when
                // remember-password is on.
                if (IsRememberPassword)
                {
                    V.User.password2 = Password;
                }
                else
                {
                    V.User.password2 = "";
                }
                // The typed phone replaces the server's value before saving, so
                // NativeConfig.SetUser looks the user up by what was entered.
                V.User.phoneNumber = phone;
                // The user is added before being marked current and saving, so SetUser can find
                // the entry it names.
                NativeConfig.Add(V.User);
                NativeConfig.SetUser(V.User.phoneNumber);
                NativeConfig.Save();

                //保存配置
                Settings.IHaveReadTheAgreementByDefault = IsAgreementChecked;
                Settings.RememberPassword = IsRememberPassword;
                Settings.Save();

                //加载APP配置
                await V.LoadConfigInfo();
                login.Close();
            }
            else
            {
                if (api?.status == 2101)
                {
                    var res = VMessageDialogViewModel.ShowDialog(login, "提示", "此账号已注销，是否重新激活?", "激活");
                    if (res == true)
                        Active();
                    return;

                }
                // The toast is an error when msg contains "错误" or is null, as with a null api that
                // shows "登录失败". Any other message is a warning.
                VToastBox.Show(login, api?.msg ?? "登录失败", 60, 170, 2000, api?.msg?.Contains("错误") ?? true ? VToastState.Error : VToastState.Warning);
            }
        }

        /// <summary>
        /// Returns to the plain login view by clearing every field and mode flag. Clearing
        /// IsQrCodeLogin ends QR polling at the loop's next check.
        /// </summary>
        public void LoginReturn()
        {
            //清除密码框
            this.Phone = "";
            this.Password = "";
            this.LoginPasswordBox.Password = "";
            this.RegisterPasswordBox.Password = "";
            this.RePasswordBox.Password = "";
            this.VerifyCode = "";
            IsQrCodeLogin = IsRegister = IsRePassword= IsActive = IsSMSSecurityVerify = false;
        }
        /// <summary>
        /// Checks modes in order: activation, reset or register, SMS check, then normal login. The
        /// first matching mode sets the flag, so activation wins over the others.
        /// </summary>
        public void UpdateIsLoginEnabled()
        {
            if (IsActive)
            {
                IsLoginEnabled = this.Phone.IsEmail() && this.VerifyCode.IsVerifyCode();
                return;
            }
            if (this.IsRePassword || this.IsRegister)
            {
                IsLoginEnabled = this.Phone.IsEmail() && this.Password.IsPassword8_16() && this.VerifyCode.IsVerifyCode();
                return;
            }
            if (this.IsSMSSecurityVerify)
            {
                IsLoginEnabled = this.VerifyCode.IsVerifyCode();
                return;
            }
            // In normal login, Phone must pass IsEmail, together with a password of 8 to 16
            // characters in account mode or a valid code in code mode.
            IsLoginEnabled = this.Phone.IsEmail() && (this.IsAccountMode ? this.Password.IsPassword8_16() : this.VerifyCode.IsVerifyCode());
        }

        /// <summary>
        /// Builds a PNG QR code with low error correction, 5 pixels per module and a quiet zone.
        /// The image is created while the memory stream is still open.
        /// </summary>
        BitmapImage? GetQrCode(string text)
        {
            BitmapImage? image = null;
            using (var qrGenerator = new QRCodeGenerator())
            using (var qrCodeData = qrGenerator.CreateQrCode(text, QRCodeGenerator.ECCLevel.L, false, false, QRCodeGenerator.EciMode.Default, -1))
            using (var qrCode = new PngByteQRCode(qrCodeData))
            {
                var graphic = qrCode.GetGraphic(5,true);
                using (var ms = new MemoryStream(graphic))
                {
                    image = V.ImageFormStream(ms);
                }
            }
            return image;
        }

        /// <summary>
        /// A failed parameter request shows a placeholder code and sets IsQrCodeError, which keeps
        /// polling from starting.
        /// </summary>
        public async void LoadQrCode()
        {
            var apiResult = await VLogic.GetScanTheCodeLoginParameter();
            if (apiResult == null || apiResult.IsSuccess!=true)
            {
                QrCode = GetQrCode("Unknown-Unknown-Unknown-Unknown-Unknown-Unknown");
                IsQrCodeError = true;
                return;
            }
            IsQrCodeError = false;
            LoopVerifyLogin(apiResult.As());
        }

        /// <summary>
        /// Polls the scan result every 1300 ms while QR mode is on and no error is set.
        /// </summary>
        async void LoopVerifyLogin(LoginQrCodeResultModel model)
        {
            QrCode = GetQrCode(model.scanAddress??"");
            while (IsQrCodeLogin && !IsQrCodeError)
            {
                var apiResult = await VLogic.GetScanTheCodeLoginResult(model);
                if (apiResult != null)
                    switch (apiResult.status)
                    {
                        // Status 0 logs in like HandleLoginResult, but keeps the server's phone
                        // number and does not change password2.
                        case 0:
                             V.User = apiResult.As();
                            V.User.LoginMethod = LoginMethod.Account;
                            V.User.status = apiResult.status;
                            V.IsLogin = true;
                            NativeConfig.Add(V.User);
                            NativeConfig.SetUser(V.User.phoneNumber);
                            NativeConfig.Save();

                            //保存配置
                            Settings.IHaveReadTheAgreementByDefault = IsAgreementChecked;
                            Settings.RememberPassword = IsRememberPassword;
                            Settings.Save();

                            //加载APP配置
                            await V.LoadConfigInfo();
                            VWindow.Get<LoginView>()?.Close();
                            return;
                        // Status 5001 marks the code as failed and stops polling. A null result or
                        // any other status waits and polls again.
                        case 5001:
                            IsQrCodeError = true;
                            return;
                    }
                await Task.Delay(1300);
            }
        }

        public void PreviewKeyDown(KeyEventArgs e)
        {
            // Space is blocked at the key level, so no field using this handler accepts spaces.
            e.Handled = e.Key == Key.Space;
        }

        public void PhonePreviewTextInput(TextCompositionEventArgs e)
        {
            var t = e.Text;
            // Only single-character input is accepted: a letter, a digit, or one of @ . _ % + -.
            // Multi-character compositions are rejected whole. char.IsLetterOrDigit also accepts
            // non-Latin letters.
            e.Handled = !(t.Length == 1 && (char.IsLetterOrDigit(t[0]) || t[0] == '@' || t[0] == '.' || t[0] == '_' || t[0] == '%' || t[0] == '+' || t[0] == '-'));
        }

        public void PasswordPreviewTextInput(TextCompositionEventArgs e)
        {
            // Input is refused when the typed text fails IsPassword.
            e.Handled = !e.Text.IsPassword();
        }

        /// <summary>
        /// While the password is hidden, the PasswordBox is the source and its text is copied into
        /// Password.
        /// </summary>
        public void PasswordBoxChanged(RoutedEventArgs e)
        {
            if (this.PwdViewShow == false)
            {
                if (e.Source is PasswordBox pb)
                {
                    this.Password = pb.Password;
                }
            }
        }
        /// <summary>
        /// While the password is visible, the TextBox is the source and its text is pushed into all
        /// three boxes. PasswordBoxChanged ignores the resulting events because PwdViewShow is
        /// true.
        /// </summary>
        public void PasswordTextChanged(RoutedEventArgs e)
        {
            if (this.PwdViewShow == true)
            {
                if (e.Source is TextBox tb)
                {
                    this.LoginPasswordBox.Password = tb.Text;
                    this.RegisterPasswordBox.Password = tb.Text;
                    this.RePasswordBox.Password = tb.Text;
                }
            }

        }
        public void CodePreviewTextInput(TextCompositionEventArgs e)
        {
            // Input is refused when the typed text fails IsNumber.
            e.Handled = !e.Text.IsNumber();
        }
        public void PwdViewShowChanged()
        {
            this.PwdViewShow = !this.PwdViewShow;
        }
        /// <summary>
        /// Called by the generated Phone setter. The code button is enabled only if VerifyCodeGet
        /// is false and the value passes IsEmail.
        /// </summary>
        partial void OnPhoneChanged(string value)
        {
            VerifyCodeEnabled = VerifyCodeGet == false && value.IsEmail();
            this.UpdateIsLoginEnabled();
        }

        partial void OnPasswordChanged(string value)
        {
            this.UpdateIsLoginEnabled();
        }

        partial void OnVerifyCodeChanged(string value)
        {
            this.UpdateIsLoginEnabled();
        }

        partial void OnIsAccountModeChanged(bool value)
        {
            this.UpdateIsLoginEnabled();
        }

        /// <summary>
        /// Set by the last account-password attempt and reused when the device-trust step submits
        /// its code.
        /// </summary>
        private string registerSign;
        private LoginData loginData;
        /// <summary>
        /// Holds the typed password while the SMS verification step has cleared Password.
        /// </summary>
        private string password2;
    }
}
