/*
 * Shows the user's uploaded file records in a dialog so several can be picked and pushed to the
 * cloud phone cards in CardIds, worded as install when FileType is 1. Loaded fetches the records
 * for FileType, or for type 0 while IsAllFile is on, and places a special batch-add entry first;
 * clicking that entry leaves the dialog for the upload page instead of toggling selection. Push
 * sends the checked file ids with CardIds and, on success, closes this dialog and opens a progress
 * dialog for the same files.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;
using static ZalveLix.VStatic;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class BatchFilePushItemViewModel : FileItemViewModel
{
    public BatchFilePushItemViewModel(FileUploadInfoModel m) : base(m)
    {

    }
    [ObservableProperty] public bool isBatchAdd;
}
public partial class BatchFilePushViewModel : ViewModelBase
{
    /// <summary>
    /// Title and BtnText both choose the install wording for FileType 1 and the push wording for
    /// every other value; BtnText also prefixes the failure toasts in Push.
    /// </summary>
    public string Title { get => FileType switch { 1 => "批量安装", _ => "批量推送" }; }
    public string BtnText { get => FileType switch { 1 => "批量安装", _ => "批量推送" }; }

    /// <summary>
    /// Every constructor call overwrites Self, so it points at the most recently created dialog.
    /// </summary>
    public static BatchFilePushViewModel? Self
    {
        get; private set;
    }
    [ObservableProperty] ObservableCollection<BatchFilePushItemViewModel> fileInfoList = [];

    public List<long> CardIds { get; init; } = null!;

    [ObservableProperty] bool isAllFile;

    [ObservableProperty] int selectedCount;
    /// <summary>
    /// Guards Push against re-entry: a second click while the request is awaited finds it nonzero
    /// and returns, and the finally block resets it.
    /// </summary>
    int btnCount;
    CancellationTokenSource cancellationTokenSource;
    public int FileType { get; init; }

    public BatchFilePushViewModel()
    {
        Self = this;
        cancellationTokenSource = new();
    }
    /// <summary>
    /// The dialog closes first, then the token is cancelled, and disposal waits two seconds after
    /// the cancel.
    /// </summary>
    public async void Close()
    {
        VDialogPageView.Get(View)?.Close();
        cancellationTokenSource.Cancel();
        await Task.Delay(2000);
        cancellationTokenSource.Dispose();
    }
    public void ItemSelected(BatchFilePushItemViewModel vm)
    {
        // Only the inserted batch-add entry has IsBatchAdd set, so this branch is navigation, not
        // selection.
        if (vm.IsBatchAdd)
        {
            Close();
            V.MainWindow.VM.ToUpload();
            return;
        }
        vm.IsChecked = !vm.IsChecked;
        // The whole list is recounted after each toggle rather than adjusting the count by one.
        SelectedCount = FileInfoList.Count(x => x.IsChecked);
    }
    public void Loaded()
    {
        FindData(FileType);
    }
    async void FindData(int fileType)
    {
        // Requests page 1 with a page size of 500, so at most 500 records are listed.
        var data = await VLogic.GetPhoneFileRecords(fileType, 0, 1, 500);
        // On failure the current list is kept as it is.
        if (!data.IsSuccess)
        {
            return;
        }
        FileInfoList.Clear();
        var items = data.As()?.list ?? [];
        // Inserted at index 0 right after Clear, so the batch-add entry always heads the list,
        // before the fetched records.
        FileInfoList.Insert(0, new BatchFilePushItemViewModel(new FileUploadInfoModel { fileName = "上传.batch_add", suffix = ".batch_add" }) { IsBatchAdd = true });
        items.ForEach(x => FileInfoList.Add(new BatchFilePushItemViewModel(x)));
    }

    public async void Push()
    {
        if (btnCount > 0)
        {
            return;
        }
        btnCount++;
        try
        {
            // If CardIds was never set, Push does nothing, and the finally block still resets
            // btnCount.
            if (CardIds == null)
            {
                return;
            }
            var fileList = FileInfoList.Where(x => x.IsChecked).ToList();
            var ids = fileList.Select(x => x.Info.id).ToList();
            var data = await VLogic.CardPushFile(ids, CardIds);
            // A null result and an unsuccessful result both show a toast; the latter prefers the
            // server's msg.
            if (data == null)
            {
                VToastViewModel.Show(BtnText + "失败", null, null, 14, 2000);
                return;
            }
            if (!data.IsSuccess)
            {
                VToastViewModel.Show(data.msg ?? BtnText + "失败", null, null, 14, 2000);
                return;
            }
            Close();
            // The progress dialog gets new FileItemViewModel wrappers around the same Info objects
            // of the checked items.
            VDialogPageView.ShowDialog(new FilePushView(new FilePushViewModel
            {
                FileUploadInfoModelList = fileList.Select(x => new FileItemViewModel(x.Info)).ToList(),
                Title = FileType == 1 ? "安装进度" : "推送进度",
                IsDevice = false,
                IsPush = true,
                UserCardIds = CardIds,
            }));
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "BatchFilePush");
        }
        finally
        {
            btnCount = 0;
        }
    }
    /// <summary>
    /// Turning IsAllFile on reloads with type 0; turning it off reloads with this dialog's
    /// FileType.
    /// </summary>
    partial void OnIsAllFileChanged(bool value)
    {
        if (value)
        {
            FindData(0);
        }
        else
        {
            FindData(FileType);
        }
    }
}
