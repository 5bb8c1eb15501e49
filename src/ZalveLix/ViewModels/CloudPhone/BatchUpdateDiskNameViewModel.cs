/*
 * Builds new disk names for a list of phones as prefix, start number and suffix, kept to 12
 * characters together, and previews them in each phone's ReDiskName as the user types. Each change
 * handler checks the combined length and either trims the last character, which raises the handler
 * again, or regenerates every preview. Ok rejects names over 12 characters and sends the whole
 * list to UpdateDiskNameList.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class BatchUpdateDiskNameViewModel : ViewModelBase
{
    Window Window => VDialogPageView.Get(View);
    public ObservableCollection<PhoneItemViewModel> PhoneModels { get; set; }
    [ObservableProperty] string? prefix;
    [ObservableProperty] int prefixMaxLength = 11;
    [ObservableProperty] string? suffix;
    [ObservableProperty] string? startNumber;
    [ObservableProperty] int suffixMaxLength = 11;

    [ObservableProperty] int startNumberLength = 4;
    public BatchUpdateDiskNameViewModel(List<PhoneItemViewModel> phoneModels)
    {
        // Both limits are 12 minus the digit count of the phone count; 25 phones give 12 − 2 = 10.
        prefixMaxLength = suffixMaxLength = 12 - phoneModels.Count.ToString().Length;
        // Numbers phones from 1 in list order and clears ReDiskName, so the length check in Ok
        // never sees null.
        PhoneModels = phoneModels.AddRange((m, inx) =>
        {
            m.NumberOrder = inx + 1;
            m.ReDiskName = "";
        });
    }
    public void Close()
    {
        // DialogResult false tells the caller that the dialog was cancelled.
        if (Window != null)
        {
            Window.DialogResult = false;
        }
        Window?.Close();
    }
    public void WindowMove()
    {
        Window?.DragMove();
    }
    public async void Ok()
    {
        if (PhoneModels.Any(x => x.ReDiskName.Length > 12))
        {
            VToastBox.Show(Window, "重命名超过字符最大限制，请删除文字", 60, 170, 2000, VToastState.Error);
            return;
        }
        var data = await VLogic.UpdateDiskNameList(PhoneModels.ToList());
        if (data?.IsSuccess == true)
        {
            Window!.DialogResult = true;
            VToastBox.ShowSuccess(data.msg);
        }
        else
        {
            VToastBox.Show(Window, data?.msg ?? "", 60, 170, 2000, VToastState.Warning);
        }
    }

    /// <summary>
    /// With Prefix "A", StartNumber "05" and Suffix "x": digits 2, start 5, cap 99, giving A05x,
    /// A06x, and so on; past 99 the number is no longer padded. An empty start number gives 1, 2, 3
    /// with no padding.
    /// </summary>
    void PreUpdateDiskNames()
    {
        int startNum = 1;
        int maxNum = 1;
        int digits = 0;
        if (!string.IsNullOrWhiteSpace(StartNumber))
        {
            digits = StartNumber.Length;
            // StartNumber must hold an integer here.
            startNum = int.Parse(StartNumber);
            // Four or more digits all share the cap 9999.
            maxNum = StartNumber.Length == 1 ? 9 : StartNumber.Length == 2 ? 99 : StartNumber.Length == 3 ? 999 : 9999;
        }
        VStatic.ForEach(PhoneModels, x =>
        {
            var num = startNum <= maxNum ? startNum.ToString().PadLeft(digits, '0') : startNum.ToString();
            x.ReDiskName = Prefix + num + Suffix;
            startNum++;
        });
    }
    partial void OnPrefixChanged(string? value)
    {
        if (value == null)
        {
            return;
        }
        var prefixLength = value.Length;
        var suffixLength = Suffix?.Length ?? 0;
        // An empty start number counts as one character, because the previews still carry at least
        // one digit.
        var startLength = StartNumber?.Length is null or 0 ? 1 : StartNumber.Length;
        if (prefixLength + suffixLength + startLength > 12)
        {
            // Setting Prefix raises this handler again: with suffix 5 and start 1, a seventh
            // prefix character makes 13 and is trimmed back to 6.
            Prefix = value[..^1];
        }
        else
        {
            PreUpdateDiskNames();
        }
    }
    partial void OnSuffixChanged(string? value)
    {
        if (value == null)
        {
            return;
        }
        var prefixLength = Prefix?.Length ?? 0;
        var suffixLength = value.Length;
        var startLength = StartNumber?.Length is null or 0 ? 1 : StartNumber.Length;
        if (prefixLength + suffixLength + startLength > 12)
        {
            Suffix = value[..^1];
        }
        else
        {
            PreUpdateDiskNames();
        }
    }
    partial void OnStartNumberChanged(string? value)
    {
        if (value == null)
        {
            return;
        }
        var prefixLength = Prefix?.Length ?? 0;
        var suffixLength = Suffix?.Length ?? 0;
        var startLength = value.Length == 0 ? 1 : value.Length;
        if (prefixLength + suffixLength + startLength > 12)
        {
            // Only the start number shows a toast when it is trimmed.
            VToastBox.Show(Window, "序号超过最大限制", 60, 170, 2000, VToastState.Error);
            StartNumber = value[..^1];
        }
        else
        {
            PreUpdateDiskNames();
        }
    }
    public void NumberUp()
    {
        // "9999" becomes "10000", then the next click resets to "1". Leading zeros are lost, so
        // "05" becomes "6" and the padding width drops to 1; the new value still passes
        // OnStartNumberChanged.
        if (int.TryParse(StartNumber, out int num) && num < 10000)
        {
            StartNumber = $"{num + 1}"; ;
        }
        else
        {
            StartNumber = "1";
        }
    }
    public void NumberDown()
    {
        // Counts down to 0; the next click after 0, or any non-numeric text, resets to "1".
        if (int.TryParse(StartNumber, out int num) && num > 0)
        {
            StartNumber = $"{num - 1}";
        }
        else
        {
            StartNumber = "1";
        }
    }
}
