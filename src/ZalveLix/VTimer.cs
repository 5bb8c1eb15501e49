using System;
using System.Windows.Threading;

namespace ZalveLix
{
    /// <summary>UI-thread timers: a repeating one and a one-shot one.</summary>
    public static class VTimer
    {
        public static DispatcherTimer Timer(int ms, Action<DispatcherTimer> action)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ms) };
            timer.Tick += (s, e) => action(timer);
            timer.Start();
            return timer;
        }

        public static DispatcherTimer Timerout(int ms, Action<DispatcherTimer> action)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ms) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                action(timer);
            };
            timer.Start();
            return timer;
        }
    }
}
