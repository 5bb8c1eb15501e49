/*
 * Shows a window owned by the given window, or by the application's main window when none is
 * passed, and closes it with a DispatcherTimer after the given milliseconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.WindowViews
{
    public partial class VToastBox2 : Window
    {
        private VToastBox2()
        {
            InitializeComponent();
        }

        private static void Show(Window owner, double width, double height, string content, int ms = 3000)
        {

            VToastBox2 vtb = new VToastBox2();
            // A positive width or height is padded by 20. A zero, as the public overload passes,
            // keeps the XAML size.
            if (width > 0)
            {
                vtb.Width = width + 20;
            }
            if (height > 0)
            {
                vtb.Height = height + 20;
            }
            // The owner is set directly, without checking whether it is visible.
            vtb.Owner = owner;
            vtb.Show();

            vtb.StartCloseTimer(ms);
        }
        public static void Show(int ms, Window win = null)
        {
            if (win == null)
            {
                win = Application.Current.MainWindow;
            }
            // Passes zero width and height, so the window keeps its XAML size.
            Show(win, 0, 0, null, ms);
        }

        private void StartCloseTimer(int ms)
        {
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(ms);
            timer.Tick += TimerTick;
            timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            var timer = (System.Windows.Threading.DispatcherTimer)sender;
            // Stops and unhooks so the timer fires only once, then closes the window.
            timer.Stop();
            timer.Tick -= TimerTick;
            this.Close();
        }
    }
}
