/*
 * Drives a paged list of cloud-phone offline records. Loaded fetches the first 50 records with no
 * filter. Search starts again at page 1 and filters by the current DiskName, and ScrollChanged
 * appends the next page. The fields page, pages and search_disk_name are shared, so scrolling
 * keeps the filter and page count from the last load or search. isSearch and isLoadingPage each
 * block overlapping runs of their own method, and IsNoneRecord and ShowRecord switch between the
 * placeholder and the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using ZalveLix.Business;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone;

public class CloudPhoneTimeRecordViewModel : ViewModelBase
{
    /// <summary>
    /// Starts true so the placeholder image and text show until a load or search returns records.
    /// </summary>
    bool is_none_record = true;
    bool show_record = false;
    bool show_total = false;
    string search_disk_name = "";
    string disk_name;
    /// <summary>
    /// Placeholder for the initial no-records state; Search swaps both image and text for its
    /// no-result versions.
    /// </summary>
    string none_image = "/Resource/Images/wushouji_yun.png";
    string none_text = "暂无下机记录";
    /// <summary>
    /// Page count from the last successful response; ScrollChanged stops requesting once page
    /// equals it.
    /// </summary>
    int pages;
    int total;
    ObservableCollection<CloudPhoneOfflineRecordModel> list = new ObservableCollection<CloudPhoneOfflineRecordModel>();
    /// <summary>
    /// 1-based number of the last page requested; Search resets it to 1 and ScrollChanged
    /// increments it before each request.
    /// </summary>
    int page = 1;
    Thickness list_margin = new Thickness(0, 10, 0, 0);
    bool isSearch = false;
    bool isLoadingPage = false;

    public bool IsNoneRecord
    {
        get => is_none_record;
        set => SetProperty(ref is_none_record, value);
    }

    public bool ShowRecord
    {
        get => show_record;
        set => SetProperty(ref show_record, value);
    }

    public bool ShowTotal
    {
        get => show_total;
        set => SetProperty(ref show_total, value);
    }

    public int Total
    {
        get => total;
        set => SetProperty(ref total, value);
    }

    public string NoneImage
    {
        get => none_image;
        set => SetProperty(ref none_image, value);
    }

    public string NoneText
    {
        get => none_text;
        set => SetProperty(ref none_text, value);
    }

    public Thickness ListMargin
    {
        get => list_margin;
        set => SetProperty(ref list_margin, value);
    }

    public string DiskName
    {
        get => disk_name;
        set => SetProperty(ref disk_name, value);
    }

    public ObservableCollection<CloudPhoneOfflineRecordModel> DataList
    {
        get => list;
        set => SetProperty(ref list, value);
    }

    public async void Loaded()
    {
        // Requests page 1 with page size 50 and an empty name filter, which matches the page
        // field's starting value of 1.
        ApiResult rs = await VLogic.GetUserCardOfflineRecordClient("", 1, 50);
        if (rs?.IsSuccess == true)
        {
            DataEx<CloudPhoneOfflineRecordModel> data = rs.As<DataEx<CloudPhoneOfflineRecordModel>>("data");
            // A failed response, a missing list or an empty list all leave the placeholder state
            // and the paging fields as they were.
            if (data == null || data.list == null || data.list.Count == 0)
            {
                return;
            }
            pages = data.pages;
            Total = data.total;
            // DataList is replaced by whatever the AddRange extension returns for the fetched
            // list, rather than filled item by item as Search and ScrollChanged do.
            DataList = data.list.AddRange((Action<CloudPhoneOfflineRecordModel, int>)null);

            IsNoneRecord = false;
            ShowRecord = true;
        }
    }

    public async void Search()
    {
        // Drops a second search while one is still awaiting its response; the flag is cleared in
        // finally so an exception does not block later searches.
        if (isSearch)
        {
            return;
        }
        isSearch = true;
        try
        {
            //页面初始化
            this.page = 1;

            //需要检索的云机名称
            string search_disk_name = this.search_disk_name = disk_name;
            // Both the local copy and the field take DiskName, so later scroll paging keeps this
            // filter even if DiskName is edited afterwards.
            ApiResult result = await VLogic.GetUserCardOfflineRecordClient(search_disk_name, page, 50);

            // A failed or null response switches to the no-result placeholder with Total set to 0
            // and ShowRecord cleared, and DataList keeps its old items.
            if (!(result?.IsSuccess == true))
            {
                NoneImage = "/Resource/Images/wujieguo_pic.png";
                NoneText = "未搜索到结果";
                Total = 0;
                IsNoneRecord = true;
                ShowRecord = false;
                return;
            }

            DataEx<CloudPhoneOfflineRecordModel> data = result.As<DataEx<CloudPhoneOfflineRecordModel>>("data");
            // Only an empty list takes this branch; a null data or list falls through, which
            // clears DataList and sets pages and Total to 0.
            if (data?.list?.Count == 0)
            {
                NoneImage = "/Resource/Images/wujieguo_pic.png";
                NoneText = "未搜索到结果";
                Total = 0;
                IsNoneRecord = true;
                ShowRecord = false;
                return;
            }

            // A non-empty filter moves the list's top margin from 10 to 37, in step with
            // ShowTotal, which is set only when a filter is present.
            if (string.IsNullOrWhiteSpace(search_disk_name))
            {
                ListMargin = new Thickness(0, 10, 0, 0);
            }
            else
            {
                ListMargin = new Thickness(0, 37, 0, 0);
            }

            // Clearing and refilling the existing collection keeps the same instance that the view
            // is bound to.
            DataList.Clear();
            pages = data?.pages ?? 0;
            Total = data?.total ?? 0;
            if (data != null)
            {
                data.list?.AddRange(x => DataList.Add(x));
            }
            IsNoneRecord = false;
            ShowRecord = true;
            ShowTotal = !string.IsNullOrEmpty(search_disk_name);
        }
        catch (Exception e)
        {
            // Errors are logged and not rethrown, so the view stays in whatever state it had
            // reached.
            Serilog.Log.Error(e, "ZalveLix");
        }
        finally
        {
            isSearch = false;
        }
    }

    public async void ScrollChanged(ScrollChangedEventArgs args)
    {
        if (V.IsBootomScrollView(args.Source as ScrollViewer))
        {
            // Stops at the last known page or while a page request is pending; with pages = 3,
            // scrolling after page 3 has loaded requests nothing.
            if (page == pages || isLoadingPage)
            {
                return;
            }
            isLoadingPage = true;
            try
            {
                // page is advanced before the request, so it names the page being fetched; after
                // the first page, the first bottom scroll asks for page 2.
                page++;
                ApiResult rs = await VLogic.GetUserCardOfflineRecordClient(search_disk_name, page, 50);
                if (rs?.IsSuccess != true)
                {
                    return;
                }
                // A missing data object becomes an empty DataEx, and its list is then checked for
                // entries.
                DataEx<CloudPhoneOfflineRecordModel> data = rs.As<DataEx<CloudPhoneOfflineRecordModel>>("data") ?? new DataEx<CloudPhoneOfflineRecordModel>();
                if (data.list.Count == 0)
                {
                    return;
                }
                // Records are appended to the existing DataList, and Total and pages keep their
                // values from the last load or search.
                data.list.AddRange(x => DataList.Add(x));
            }
            finally
            {
                isLoadingPage = false;
            }
        }
    }
}
