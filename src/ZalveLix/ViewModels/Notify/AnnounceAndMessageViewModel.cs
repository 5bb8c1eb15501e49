/*
 * Drives a two-tab notice panel of announcements and paged messages, with every list and count
 * fetched over HTTP. Loaded loads announcements and starts a polling loop that refreshes the
 * unread markers, pausing 1.5 seconds between rounds. Unloaded stops that loop by cancelling the
 * shared token source. Setting IsAnnounce or IsMessage reloads the list that becomes visible and
 * clears the one that turns off. Selection, read-all and delete act on whichever tab is active,
 * and NoticeInfoItemViewModel holds each notice's selected and read state and opens an HTML
 * preview that marks the notice read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AngleSharp.Html.Parser;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Web.WebView2.Wpf;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.Notify;

public partial class AnnounceAndMessageViewModel : ViewModelBase
{
    [ObservableProperty] private ObservableCollection<NoticeInfoItemViewModel> announceList = new();

    [ObservableProperty] private ObservableCollection<NoticeInfoItemViewModel> messageList = new();

    [ObservableProperty] private Visibility announceMarkerVisibility = Visibility.Collapsed;

    [ObservableProperty] private Visibility messageMarkerVisibility = Visibility.Collapsed;

    /// <summary>
    /// Tips and TipsVisibility show a placeholder while the current list is empty; loaders hide it
    /// only after receiving at least one item.
    /// </summary>
    [ObservableProperty] private Visibility tipsVisibility;
    [ObservableProperty] private string tips = "暂无公告";

    [ObservableProperty] private bool fullSelectEnabled;
    [ObservableProperty] private bool allReadEnabled;
    [ObservableProperty] private bool deleteEnabled;
    [ObservableProperty] private bool isAnnounce = true;

    [ObservableProperty] private bool isMessage = false;

    /// <summary>
    /// While set, ItemSelected returns early, so per-item selection changes during a bulk pass
    /// leave DeleteEnabled to AllSelected or AllUnselected.
    /// </summary>
    private bool isAllSelecting;

    /// <summary>
    /// Shared with LoopMarker; Unloaded cancels and disposes it.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource = new();

    private int pageSize = 50;
    /// <summary>
    /// Next message page to request; it starts at 1 and advances only after a non-empty page.
    /// </summary>
    private int pageIndex = 1;
    /// <summary>
    /// Keeps scroll events from starting a second page request while one is in flight.
    /// </summary>
    private bool isMessageLoading;

    /// <summary>
    /// Refers to the most recently constructed instance.
    /// </summary>
    public static AnnounceAndMessageViewModel Self { get; private set; }

    public AnnounceAndMessageViewModel()
    {
        Self = this;
    }

    public void Loaded()
    {
        // A cancelled source cannot be reused, so a reload after Unloaded gets a fresh one and
        // LoopMarker receives a live token.
        if (cancellationTokenSource.IsCancellationRequested)
            cancellationTokenSource = new();
        LoadAnnounce();
        LoopMarker();
    }

    public void Unloaded()
    {
        cancellationTokenSource.Cancel();
        cancellationTokenSource.Dispose();
    }

    public void ScrollViewerScrollChanged(object scrollViewer)
    {
        // Paging happens only on the message tab, when no request is pending and the scroll viewer
        // reports it is at the bottom.
        if (IsMessage && !isMessageLoading && V.IsBootomScrollView((ScrollViewer)scrollViewer))
        {
            LoadMessage(pageIndex);
        }
    }

    private async void LoadAnnounce()
    {
        FullSelectEnabled = false;
        DeleteEnabled = false;
        AnnounceList.Clear();
        Tips = "暂无公告";
        TipsVisibility = Visibility.Visible;

        var json = await Http.GetAsync($"{ApiUri.AnnouncePublish}", V.AuthorizationHeader);
        var list = (json.Json<ApiResult<DataEx<NoticeInfoModel>>>())?.As()?.list;
        // A null or empty result returns early, leaving the placeholder visible and select-all
        // disabled.
        if (list?.Count is null or 0) return;

        FullSelectEnabled = true;
        TipsVisibility = Visibility.Collapsed;

        var parser = new HtmlParser();
        // TextContent is the plain text of the HTML body, and null content is parsed as an empty
        // document.
        list.ForEach(o => AnnounceList.Add(new NoticeInfoItemViewModel(o)
            { TextContent = parser.ParseDocument(o.newContent ?? "").Body?.TextContent }));
    }

    /// <summary>
    /// Resets the message tab and fetches the first page again, which reloads after deletes and tab
    /// switches rely on.
    /// </summary>
    private void LoadMessage()
    {
        MessageList.Clear();
        FullSelectEnabled = false;
        DeleteEnabled = false;
        TipsVisibility = Visibility.Visible;
        Tips = "暂无消息";

        pageIndex = 1;
        LoadMessage(pageIndex);
    }

    private async void LoadMessage(int page)
    {
        isMessageLoading = true;
        var json =
            await Http.GetAsync($"{ApiUri.NoticeMessageAll}?pageIndex={page}&pageSize={pageSize}",
                V.AuthorizationHeader);
        isMessageLoading = false;
        // Messages read the paged records field, while announcements read list.
        var list = (json.Json<ApiResult<DataEx<NoticeInfoModel>>>())?.As()?.records;
        if (list?.Count is null or 0) return;

        FullSelectEnabled = true;
        TipsVisibility = Visibility.Collapsed;

        var parser = new HtmlParser();
        list.ForEach(o => MessageList.Add(new NoticeInfoItemViewModel(o)
            { TextContent = parser.ParseDocument(o.content ?? "").Body?.TextContent }));

        // For example, a full first page of 50 moves pageIndex from 1 to 2, and an empty page
        // leaves it unchanged, so the next bottom scroll requests the same page again.
        pageIndex++;
    }

    public async void LoopMarker()
    {
        // The token is captured once, so this loop responds only to cancellation of the source
        // that was current when it started.
        var token = cancellationTokenSource.Token;
        try
        {
            while (true)
            {
                var json = await Http.GetAsync($"{ApiUri.AnnounceCountpc}", V.AuthorizationHeader);
                // A missing or unparsable count is treated as 0, which hides the marker.
                var announceCount = (json.Json<ApiResult>())?.As<int>("data") ?? 0;

                json = await Http.GetAsync($"{ApiUri.NoticeMessageGetUnread}", V.AuthorizationHeader);
                var msgCount = (json.Json<ApiResult>())?.As<int>("data") ?? 0;

                AnnounceMarkerVisibility = announceCount > 0 ? Visibility.Visible : Visibility.Collapsed;
                MessageMarkerVisibility = msgCount > 0 ? Visibility.Visible : Visibility.Collapsed;

                // AllReadEnabled follows the count of the tab being shown, not both counts.
                AllReadEnabled = IsAnnounce ? announceCount > 0 : msgCount > 0;
                await Task.Delay(1500);
                // Cancellation is checked only after the delay, and the resulting exception, like
                // any other failure, is swallowed by the empty catch, which ends the loop.
                token.ThrowIfCancellationRequested();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Announcements are marked read with a GET and messages with a PUT; local items change only
    /// when the server reports success.
    /// </summary>
    public async void AllRead()
    {
        if (IsAnnounce)
        {
            var json = await Http.GetAsync(ApiUri.NoticeAllRead, V.AuthorizationHeader);
            if (json.Json<ApiResult>()?.IsSuccess ?? false)
            {
                AnnounceList.ForEach(x => x.IsRead = 1);
                AllReadEnabled = false;
            }
        }
        else
        {
            var json = await Http.PutAsync(ApiUri.MessageAllRead, "", V.AuthorizationHeader);
            if (json.Json<ApiResult>()?.IsSuccess ?? false)
            {
                MessageList.ForEach(x => x.IsRead = 1);
                AllReadEnabled = false;
            }
        }
    }

    public void ItemSelected()
    {
        if (isAllSelecting) return;

        if (IsAnnounce)
        {
            DeleteEnabled = AnnounceList.Any(x => x.IsSelected);
        }
        else
        {
            DeleteEnabled = MessageList.Any(x => x.IsSelected);
        }
    }

    public void AllSelected()
    {
        isAllSelecting = true;
        // Each item change may call ItemSelected, which the isAllSelecting flag silences until the
        // loop ends.
        if (IsAnnounce) AnnounceList.ForEach(x => x.IsSelected = true);
        else MessageList.ForEach(x => x.IsSelected = true);
        DeleteEnabled = true;
        isAllSelecting = false;
    }

    public void AllUnselected()
    {
        isAllSelecting = true;
        if (IsAnnounce) AnnounceList.ForEach(x => x.IsSelected = false);
        else MessageList.ForEach(x => x.IsSelected = false);
        DeleteEnabled = false;
        isAllSelecting = false;
    }

    public async void DeleteSelected()
    {
        string text = "", url = "", content = "";
        if (IsAnnounce)
        {
            text = "确定删除选择的系统公告信息？";
            url = ApiUri.AnnounceSoftDel;
            // The announcement delete body is a bare JSON array of ids, while messages wrap the
            // ids in an object under ids.
            content = AnnounceList.Where(x => x.IsSelected).Select(x => x.Info.id).ToList().Json();
        }
        else
        {
            text = "确定删除选择的系统通知信息？";
            url = ApiUri.NoticeMessageDel;
            content = new { ids = MessageList.Where(x => x.IsSelected).Select(x => x.Info.id).ToList() }
                .Json();
        }

        // The request is sent only if the user confirms the dialog.
        if (VDialogBox.Show(V.MainWindow, text, "", MessageBoxButton.OKCancel, new[] { "确定" }, null))
        {
            var result = (await Http.DeleteAsync(url, content, V.AuthorizationHeader)).Json<ApiResult>();
            if (result?.IsSuccess == true)
            {
                // On success the whole list is reloaded instead of removing items, so the message
                // tab restarts at page 1.
                if (IsAnnounce) LoadAnnounce();
                else LoadMessage();
            }
            else VToastBox.Show(result?.msg ?? "操作失败", VToastState.Error);
        }
    }

    public async void DeleteAnnounceItem(NoticeInfoItemViewModel vm)
    {
        if (VDialogBox.Show("确定删除该条系统公告？", "删除", MessageBoxButton.OKCancel))
        {
            // A single announcement uses the same array-shaped body as the bulk delete, holding
            // one id.
            var json = await Http.DeleteAsync(ApiUri.AnnounceSoftDel, $"[{vm.Info.id}]", V.AuthorizationHeader);
            if (json.Json<ApiResult>()?.IsSuccess == true)
                AnnounceList.Remove(vm);
            else VToastBox.Show(json?.Json<ApiResult>()?.msg ?? "删除失败", VToastState.Error);
        }
    }

    public async void DeleteMessageItem(NoticeInfoItemViewModel vm)
    {
        if (VDialogBox.Show("确定删除该条通知消息？", "删除", MessageBoxButton.OKCancel))
        {
            // A message id goes in the URL path, with an empty body.
            var json = await Http.DeleteAsync($"{ApiUri.NoticeMessageSoftDel}/{vm.Info.id}", "", V.AuthorizationHeader);
            if (json.Json<ApiResult>()?.IsSuccess == true)
                MessageList.Remove(vm);
            else VToastBox.Show(json?.Json<ApiResult>()?.msg ?? "删除失败", VToastState.Error);
        }
    }

    /// <summary>
    /// Both toggles are independent flags, so turning one off only clears its list, and turning one
    /// on reloads it from scratch.
    /// </summary>
    partial void OnIsAnnounceChanged(bool value)
    {
        if (value)
            LoadAnnounce();
        else AnnounceList.Clear();
    }

    partial void OnIsMessageChanged(bool value)
    {
        if (value)
            LoadMessage();
        else MessageList.Clear();
    }
}

public partial class NoticeInfoItemViewModel : ViewModelBase
{
    [ObservableProperty] private NoticeInfoModel info;

    [ObservableProperty] private bool isSelected;
    [ObservableProperty] private int isRead;

    [ObservableProperty] private string textContent;

    public NoticeInfoItemViewModel(NoticeInfoModel m)
    {
        info = m;
        // The read state comes from aid, falls back to status, and defaults to 1 (read) when both
        // are null; the backing field is set directly, so no change notification fires in the
        // constructor.
        isRead = m.aid ?? m.status ?? 1;
    }

    /// <summary>
    /// An argument of 1 previews the announcement's newContent, and any other value previews the
    /// message's content.
    /// </summary>
    public async void OpenPreview(int announceOrMessage)
    {
        var wv2 = new WebView2();
        var w = new Window
        {
            Owner = V.MainWindow,
            Width = 640,
            Height = 320,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Content = wv2
        };

        // Navigation waits until the window raises Loaded, and null content is shown as an empty
        // page.
        w.Loaded += (s, e) => wv2.NavigateToHtml((announceOrMessage == 1 ? Info.newContent : Info.content) ?? "", nameof(OpenPreview));
        w.Show();

        // Only unread items contact the server; IsRead flips to 1 before the request, so the UI
        // updates at once and the response is ignored.
        if (IsRead == 0)
        {
            IsRead = 1;
            if (announceOrMessage == 1)
            {
                await Http.GetAsync($"{ApiUri.AnnounceDetail}?id={Info.id}", V.AuthorizationHeader);
            }
            else
            {
                await Http.PutAsync($"{ApiUri.NoticeMessageAlreadyRead}/{Info.id}", string.Empty,
                    V.AuthorizationHeader);
            }
        }
    }
}
