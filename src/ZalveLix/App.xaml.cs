using System.IO;
using System.Windows;
using Serilog;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix
{
    /// <summary>The program: logging, the stream engine, then the login window and, after a login, the main window.</summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Log.Logger = new LoggerConfiguration().WriteTo.CircularFile(Path.Combine(V.AppDataDir, "logs", "ZalveLix.log")).CreateLogger();
            DispatcherUnhandledException += (s, args) =>
            {
                Log.Error(args.Exception, "Unhandled");
                if (args.Exception is LogoutException logout)
                    ShowLogoutException(logout);
                args.Handled = true;
            };
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            VMediaLoader.LoadMedia();
            ShowLogin();
        }

        /// <summary>Opens the login window; after a login opens the main window, else ends the program.</summary>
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
                if (V.IsLogin) Current.Shutdown();
            };
            V.MainWindow.Show();
        }

        /// <summary>The session has ended on the server: says so and goes back to the login window.</summary>
        public void ShowLogoutException(LogoutException ex)
        {
            if (!V.IsLogin) return;
            VDialogBox.Show(ex.Message, "提示", MessageBoxButton.OK);
            V.MainWindow?.VM.ForceLogout();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (V.IsLogin)
                HttpFileTransfer.Current.Save(V.User.username);
            Log.CloseAndFlush();
            base.OnExit(e);
        }
    }
}
