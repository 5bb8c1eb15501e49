/*
 * Shows a loading window with optional text and size. Loading reuses one shared instance until a
 * close disposes it, which it detects through Window's non-public IsDisposed flag, and then builds
 * a new one. It sets Owner to the given window when that window is visible, and to V.MainWindow
 * otherwise. It centers the window when it loads. Loading2 always creates its own window, so the
 * caller keeps the returned reference and closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalveLix.WindowViews
{
    public partial class VLoding2 : Window
    {

        /// <summary>
        /// Shared instance used by every Loading overload, replaced only after a close has disposed
        /// it.
        /// </summary>
        public static VLoding2 LoadingWindow { get; private set; } = new VLoding2();

        public VLoding2()
        {
            InitializeComponent();
            Loaded += VLoading_Loaded;
            SizeChanged += VLoading_SizeChanged;
        }

        private void VLoading_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
        }

        private void VLoading_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public static bool? Loading(Window owner, bool isLoading, string text = null, double? w = null, double? h = null)
        {
            // Closing disposes the window, so the next call with isLoading true finds IsDisposed
            // set and creates a new one.
            if (isLoading == false)
            {
                LoadingWindow.Close();
            }
            else
            {
                var disposed = typeof(Window).GetProperty("IsDisposed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(LoadingWindow);
                if ((bool?)disposed == true)
                {
                    LoadingWindow = new VLoding2();
                }
                LoadingWindow.Owner = (owner != null && owner.IsVisible) ? owner : V.MainWindow;

                // Size changes only when a value is given. Otherwise the size from an earlier
                // call, or from the XAML, stays on the shared instance.
                if (w.HasValue)
                    LoadingWindow.Width = w.Value;
                if (h.HasValue)
                    LoadingWindow.Height = h.Value;
                try
                {
                    // Runs when the window loads, which happens on its first Show. It repeats the
                    // visible-owner fallback used for Owner above.
                    LoadingWindow.Loaded += (s, e) =>
                    {
                        if (LoadingWindow.IsVisible)
                        {
                            V.CenterOwner((owner != null && owner.IsVisible) ? owner : V.MainWindow, LoadingWindow);
                        }
                    };

                    if (text != null)
                    {
                        LoadingWindow.lbl.Text = text;
                    }
                }
                catch
                {
                    // If attaching the handler or setting the label text throws, the owner falls
                    // back to V.MainWindow before the window is shown.
                    LoadingWindow.Owner = V.MainWindow;
                }

                LoadingWindow.Show();
            }

            return LoadingWindow.DialogResult;
        }

        public static Window Loading2(Window owner, bool isLoading, string text = null, double? w = null, double? h = null)
        {
            // A fresh window on each call, independent of the shared LoadingWindow, so several can
            // be open at once.
            var LoadingWindow = new VLoding2();
            var disposed = typeof(Window).GetProperty("IsDisposed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(LoadingWindow);

            // Unlike Loading, the owner is used as given, with no visibility fallback.
            LoadingWindow.Owner = owner;

            if (w.HasValue)
                LoadingWindow.Width = w.Value;
            if (h.HasValue)
                LoadingWindow.Height = h.Value;

            LoadingWindow.Loaded += (s, e) =>
            {
                if (LoadingWindow.IsVisible)
                {
                    V.CenterOwner(owner, LoadingWindow);
                }
            };

            if (text != null)
            {
                LoadingWindow.lbl.Text = text;
            }

            LoadingWindow.Show();

            return LoadingWindow;
        }

        public static bool? Loading(Page owner, bool isLoading)
        {
            var win = Window.GetWindow(owner);
            // Resolves the window hosting the page and forwards with no text.
            return Loading(win, isLoading, null);
        }

        public static bool? Loading(bool isLoading)
        {
            return Loading(Application.Current.MainWindow, isLoading, null);
        }

        public static bool? Loading(bool isLoading, string text)
        {
            return Loading(Application.Current.MainWindow, isLoading, text);
        }
    }

}
