/*
 * Starts a one-second countdown for an unpaid order and returns its timer, or returns null when no
 * countdown runs. The caller keeps the timer to stop it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZalveLix.Controls;

/// <summary>订单行的待支付倒计时（与 OrderItem 相同的规则：closeTime、systemTime 为秒）</summary>
internal static class OrderItemCountdown
{
    public static DispatcherTimer Start(Label lbTimer, FrameworkElement spTimer, FrameworkElement spPay, FrameworkElement spFinishPay, int finishPay, long closeTime, long systemTime)
    {
        // Only finishPay 2 gets a countdown. Both times are seconds since 1970 and are converted
        // to ticks before comparing.
        if (finishPay != 2) return null;
        var now = V.GetDateTimeUTC1970FromTicks(systemTime * TimeSpan.TicksPerSecond);
        var close = V.GetDateTimeUTC1970FromTicks(closeTime * TimeSpan.TicksPerSecond);
        if (close < now)
        {
            spTimer.Visibility = Visibility.Collapsed;
            spPay.Visibility = Visibility.Visible;
            spFinishPay.Visibility = Visibility.Collapsed;
            return null;
        }
        var time = close - now;
        // Minutes are total minutes, so 125 seconds shows 02:05 and two hours shows 120:00.
        lbTimer.Content = $"{(int)time.TotalMinutes:00}:{time.Seconds:00}";
        DispatcherTimer timer = null;
        timer = VTimer.Timer(1000, t =>
        {
            // The remaining time is decremented locally rather than recomputed from a clock. timer
            // is read inside the callback because it is assigned only after VTimer.Timer returns.
            time -= TimeSpan.FromSeconds(1);
            if (time.TotalSeconds <= 0)
            {
                timer?.Stop();
                spTimer.Visibility = Visibility.Collapsed;
                return;
            }
            lbTimer.Content = $"{(int)time.TotalMinutes:00}:{time.Seconds:00}";
        });
        return timer;
    }
}
