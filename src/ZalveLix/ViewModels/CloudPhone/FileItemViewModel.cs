/*
 * Wraps one FileUploadInfoModel as a list row for upload, install or push, adding bindable
 * checkbox, progress and status state. The constructor copies the analysis status and starts
 * loading the icon without waiting for it. Icon is exposed as a task that raises a change
 * notification when it completes, so a binding can show the finished image. Setting IsUploading
 * switches the margin under the size and version text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class FileItemViewModel : ViewModelBase
    {
        [ObservableProperty]
        FileUploadInfoModel info;

        /// <summary>
        /// TaskNotifier backing field lets the toolkit notify again once the wrapped task
        /// completes.
        /// </summary>
        TaskNotifier<System.Windows.Media.ImageSource> icon;
        [ObservableProperty]
        bool isChecked = false;

        [ObservableProperty]
        bool isUploading = false;

        [ObservableProperty]
        string fileStatus = "待开始";

        [ObservableProperty]
        double progressValue;

        [ObservableProperty]
        string progressSring = "0%";

        [ObservableProperty]
        System.Windows.Thickness sizeAndVersionMargin = new System.Windows.Thickness(0, 8, 0, 0);

        public FileItemViewModel(FileUploadInfoModel model)
        {
            this.Info = model;
            this.analysisStatus = model.analysisStatus;
            Icon = GetIcon();
        }


        public System.Windows.Media.Imaging.BitmapImage buyVipTypeImage
        {
            get
            {
                return new System.Windows.Media.Imaging.BitmapImage(new System.Uri(V.MealIcon[(Info.buyVipType, Info.androidVersion)].IconPath ?? ""));
            }
        }
        public string Name
        {
            get
            {
                return Path.GetFileNameWithoutExtension(this.Info.fileName);
            }
        }
        public string suffix2
        {
            get
            {
                // For example "app.apk" gives "apk"; Trim drops the dot that GetExtension keeps.
                return Path.GetExtension(this.Info.fileName)?.Trim('.');
            }
        }
        public Task<System.Windows.Media.ImageSource> Icon { get => icon; set => SetPropertyAndNotifyOnCompletion(ref icon, value); }

        public bool IsApk
        {
            get
            {
                // Suffix may arrive with or without a leading dot, so both forms of apk and xapk
                // match, ignoring case.
                return Info.suffix?.ToLower() == ".apk" || Info.suffix?.ToLower() == "apk" || Info.suffix?.ToLower() == ".xapk" || Info.suffix?.ToLower() == "xapk";
            }
        }

        public string ViewText
        {
            get
            {
                if (IsApk)
                    return "安装";
                return "推送";
            }
        }

        public long[] cardIds { get; set; }
        public FileInfo FileInfo { get; set; }
        public string localPath { get; set; }
        public int uploadStatus { get; set; }

        public int analysisStatus { get; set; }


        public Foundation.UploadTask UploadTask { get; internal set; }

        public async Task<System.Windows.Media.ImageSource> GetIcon(byte[] bytes)
        {
            await Task.Delay(10);
            // An empty byte array falls back to the suffix-based resource icon.
            if (bytes.Length == 0)
            {
                return V.GetResourceImage(V.GetImageSource(Info.suffix ?? ""));
            }
            return V.ImageFormStream(bytes);
        }

        public async Task<System.Windows.Media.ImageSource> GetIcon()
        {

            var suffix = Info.suffix?.ToLower();
            // Adds a leading dot, so "APK" becomes ".apk" and the checks below need only the
            // dotted form; a null suffix stays null.
            if (suffix?.StartsWith('.') == false)
                suffix = "." + suffix;
            if (suffix == ".batch_add")
            {
                return V.GetResourceImage($"/Resource/Images/batch_push_add_icon.png");
            }
            if (suffix == ".apk" || suffix == ".xapk")
            {
                // Package icons come from the file center when storageType is 0, or from
                // fileChildDownloadUrl when it is 1; an image without a StreamSource counts as
                // failed and falls through.
                if (Info.storageType == 0)
                {
                    var img = await V.ImageFormStreamFormFileCenter(Info.fileIconId ?? "");
                    if (img.StreamSource != null)
                        return img;
                }
                else if (Info.storageType == 1 && !string.IsNullOrWhiteSpace(Info.fileChildDownloadUrl))
                {
                    var img2 = await V.ImageFormStream(new Uri(Info.fileChildDownloadUrl));
                    if (img2.StreamSource != null)
                        return img2;
                }
            }


            // Used for other suffixes and failed package icons; it is given the unnormalised
            // suffix.
            return V.GetResourceImage(V.GetImageSource(Info.suffix ?? ""));
        }

        partial void OnIsUploadingChanged(bool value)
        {
            if (value == false)
            {
                SizeAndVersionMargin = new System.Windows.Thickness(0, 8, 0, 0);
            }
            else
            {
                SizeAndVersionMargin = new System.Windows.Thickness(0);
            }
        }

    }
}
