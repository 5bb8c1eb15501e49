using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.Models
{
    /// <summary>A use of a value-added service, selectable in the records list.</summary>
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
            set => SetProperty(ref isChecked, value);
        }
    }
}
