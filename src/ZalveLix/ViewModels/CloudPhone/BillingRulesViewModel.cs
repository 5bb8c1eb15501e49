/*
 * Counts Time down one second per tick after Loaded, mirroring it into TimeString, until Close
 * stops the timer and closes the view's dialog.
 */
using System;
using System.Windows.Threading;

namespace ZalveLix.ViewModels.CloudPhone;

public class BillingRulesViewModel : ViewModelBase
{
    private DispatcherTimer? timer;
    private string timeString = "00:00:00";
    public string TimeString { get => timeString; set => SetProperty(ref timeString, value); }

    public TimeSpan Time { get; set; }

    public void Loaded()
    {
        // Hours come from TotalHours, so they can pass 24: 26h 5m 3s shows as 26:05:03.
        TimeString = $"{((int)Time.TotalHours).ToString().PadLeft(2, '0')}:{Time:mm}:{Time:ss}";
        timer = VTimer.Timer(1000, x =>
        {
            Time -= TimeSpan.FromSeconds(1);
            TimeString = $"{((int)Time.TotalHours).ToString().PadLeft(2, '0')}:{Time:mm}:{Time:ss}";
        });
    }

    public void Close()
    {
        timer?.Stop();
        Views.VDialogPageView.Get(View)?.Close();
    }
}
