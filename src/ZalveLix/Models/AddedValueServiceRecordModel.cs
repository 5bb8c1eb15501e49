/*
 * Usage record whose IsChecked raises change notification, so a bound checkbox and code that sets
 * the value stay in sync.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.Models
{
    /// <summary>增值服务的使用记录，记录列表中可选</summary>
    public class AddedValueServiceRecordModel : ObservableObject
    {
        bool isChecked;

        public long id { get; set; }

        public string diskName { get; set; }

        public string serviceName { get; set; }

        public string ctime { get; set; }

        public bool IsChecked
        {
            get => isChecked;
            // SetProperty raises PropertyChanged only when the value actually differs.
            set => SetProperty(ref isChecked, value);
        }
    }
}
