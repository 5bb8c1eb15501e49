/*
 * Starts the program in this order: a rolling log file, a handler for UI-thread exceptions, the
 * media engine, then the modal login dialog. The main window is shown only after a successful
 * login. Because shutdown is explicit, closing windows does not end the process on its own.
 */
using System.IO;
using System.Windows;
using Serilog;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix
{
    /// <summary>程序：日志、拉流引擎，然后是登录窗口，登录后是主窗口</summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Log.Logger = new LoggerConfiguration().WriteTo.CircularFile(Path.Combine(V.AppDataDir, "logs", "ZalveLix.log")).CreateLogger();
            // Every UI-thread exception is logged and marked handled, so the program keeps
            // running. A LogoutException also triggers the logout prompt.
            DispatcherUnhandledException += (s, args) =>
            {
                Log.Error(args.Exception, "Unhandled");
                if (args.Exception is LogoutException logout)
                    ShowLogoutException(logout);
                args.Handled = true;
            };
            // The modal login window closes before any main window exists. Under the default mode,
            // closing that last window would end the application.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            VMediaLoader.LoadMedia();
            ShowLogin();
        }

        /// <summary>打开登录窗口；登录后打开主窗口，否则退出程序</summary>
        public static void ShowLogin()
        {
            new LoginView().ShowDialog();
            if (!V.IsLogin)
            {
                Current.Shutdown();
                return;
            }
            V.MainWindow = new MainView();
            Current.MainWindow = V.MainWindow;
            V.MainWindow.Closed += (s, e) =>
            {
                // When the main window closes while V.IsLogin is false, this handler does not shut
                // the application down.
                if (V.IsLogin) Current.Shutdown();
            };
            V.MainWindow.Show();
        }

        /// <summary>会话已在服务器端失效：提示后回到登录窗口</summary>
        public void ShowLogoutException(LogoutException ex)
        {
            // Does nothing once logged out, so the dialog appears only for exceptions raised
            // during a login session.
            if (!V.IsLogin) return;
            VDialogBox.Show(ex.Message, "提示", MessageBoxButton.OK);
            V.MainWindow?.VM.ForceLogout();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Transfer state is saved under V.User.username, so it is saved only while a user is
            // logged in.
            if (V.IsLogin)
                HttpFileTransfer.Current.Save(V.User.username);
            Log.CloseAndFlush();
            base.OnExit(e);
        }
    }
}
