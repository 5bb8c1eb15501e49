/*
 * Shows a window that closes itself after a countdown unless the user chooses first. A one-second
 * DispatcherTimer, started on Loaded and stopped on Unloaded, counts ms down on the cancel
 * button's label. isExit records the outcome: true on timeout or cancel, false on OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ZalveLix.Common;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>
    /// NoneOpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NoneOpWindow : Window
    {        
        private readonly DispatcherTimer timer;
        /// <summary>
        /// Seconds left. Because this is a uint, Timer_Tick tests for zero before decrementing so
        /// it cannot wrap to uint.MaxValue.
        /// </summary>
        private uint ms = 10;
        public bool isExit
        {
            get;
            private set;
        }

        public NoneOpWindow()
        {
            InitializeComponent();
            Loaded += NoneOpWindow_Loaded;
            Unloaded += NoneOpWindow_Unloaded;
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += Timer_Tick;
        }

        private void NoneOpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Start();
        }

        private void NoneOpWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
        }
        
        private void Timer_Tick(object? sender, EventArgs e)
        {
            // Example: ticks one to ten show 10 down to 1, and the eleventh tick, about 11 seconds
            // after Loaded, finds zero and closes.
            if (ms == 0)
            {
                isExit = true;
                Close();
                return;
            }
            this.btnCancel.Content = $"退出({ms}秒)";
            ms--;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isExit = true;
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the OK path sets false explicitly.
            this.isExit = false;
            Close();
        }
    }
}
