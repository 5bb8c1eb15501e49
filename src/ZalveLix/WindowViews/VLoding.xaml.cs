/*
 * Keeps one shared loading window that callers show or close through the static Loading overloads.
 * Once a close has disposed it, the next call replaces it with a new instance. The owner is stored
 * in WindowOwner rather than Window.Owner, and SizeChanged uses it for centering.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalveLix.WindowViews
{
    public partial class VLoding : Window
    {
        /// <summary>
        /// Created when the type is first used, so the first Loading call reuses this instance.
        /// </summary>
        private static VLoding _loading = new VLoding();

        public VLoding()
        {
            InitializeComponent();
            Loaded += VLoading_Loaded;
            SizeChanged += VLoading_SizeChanged;

            IsVisibleChanged += VLoding_IsVisibleChanged;
        }

        private void VLoding_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Acts only while the window is visible. It centers the shared LoadingWindow over its
        /// WindowOwner, or over V.MainWindow when that owner is missing or hidden.
        /// </summary>
        private void VLoading_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (IsVisible)
            {
                var owner = (LoadingWindow.WindowOwner != null && LoadingWindow.WindowOwner.IsVisible) ? LoadingWindow.WindowOwner : V.MainWindow;
                V.CenterOwner(owner, LoadingWindow);
            }
        }

        private void VLoading_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private System.Windows.Window WindowOwner;

        public static bool? Loading(Window owner,bool isLoading)
        {
            // Reads Window's non-public IsDisposed flag by reflection. A closed window cannot be
            // shown again, so a new instance takes its place.
            var disposed = typeof(Window).GetProperty("IsDisposed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod).GetValue(LoadingWindow);
            if ((bool?)disposed == true)
            {
                LoadingWindow = new VLoding();
            }

            // Set before Close or Show, so the next SizeChanged centers against the current
            // caller.
            LoadingWindow.WindowOwner = owner;
            if (isLoading == false)
            {
                LoadingWindow.Close();
            }
            else
            {
                LoadingWindow.Show();
            }

            return LoadingWindow.DialogResult;
        }

        public static bool? Loading(Page owner, bool isLoading)
        {
            var win = Window.GetWindow(owner);
            return Loading(win, isLoading);
        }

        public static bool? Loading(bool isLoading)
        {
            return Loading(Application.Current.MainWindow, isLoading);
        }

        public static VLoding LoadingWindow { get => _loading; private set => _loading = value; }
    }
}
