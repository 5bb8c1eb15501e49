/*
 * Creates DispatcherTimers at Background priority on the application dispatcher and starts them at
 * once. The callback gets the timer so it can stop or restart it. Timerout stops the timer before
 * its first callback, which turns it into one delayed call unless the callback starts it again.
 */
using System.Windows.Threading;

namespace ZalveLix
{
    /// <summary>界面线程定时器</summary>
    public static class VTimer
    {
        public static DispatcherTimer Timer(double ms, Action<DispatcherTimer> action)
        {
            var timer = new DispatcherTimer(DispatcherPriority.Background, System.Windows.Application.Current.Dispatcher) { Interval = TimeSpan.FromMilliseconds(ms) };
            timer.Tick += (s, e) => action(timer);
            timer.Start();
            return timer;
        }

        public static DispatcherTimer Timerout(int ms, Action<DispatcherTimer> action)
        {
            return Timer(ms, t =>
            {
                t.Stop();
                action(t);
            });
        }
    }
}
