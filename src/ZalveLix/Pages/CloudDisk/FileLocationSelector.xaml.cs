/*
 * Shows a dialog for browsing cloud-disk folders and picking one, whose location and name are left
 * in PathSelector and NameSelector when the window closes. LoadData refills one shared collection
 * with the folders at a location. Clicking a folder image pushes a history entry and loads that
 * folder's children, and the back panel pops that history. Checking a box clears the other boxes,
 * and OK is enabled only while an item is checked.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Common;
using ZalveLix.Controls;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudDisk;

public partial class FileLocationSelector : Window
{
    public string PathSelector { get; private set; }
    public string NameSelector { get; private set; }
    private ObservableCollection<CloundDiskFileModel> FakeSource = new();

    /// <summary>
    /// Back-navigation history: each entry pairs the title shown after entering a folder with that
    /// folder's parent location.
    /// </summary>
    private ConcurrentStack<(string, string)> Hrefs = new();
    public FileLocationSelector()
    {
        InitializeComponent();
        Loaded += FileLocationSelector_Loaded;
    }

    private void FileLocationSelector_Loaded(object sender, RoutedEventArgs e)
    {
        LoadData();
    }

    /// <summary>
    /// Closing from this image clears both results, so the caller reads empty strings, the same as
    /// after cancel.
    /// </summary>
    private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        PathSelector = "";
        NameSelector = "";
        this.Close();
    }

    private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        this.DragMove();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        PathSelector = "";
        NameSelector = "";
        this.Close();
    }


    /// <summary>
    /// An empty location requests the root listing. The collection is cleared before the request,
    /// so a failed request leaves the list empty and only shows a toast.
    /// </summary>
    private async void LoadData(string location = "")
    {
        FakeSource.Clear();
        var json = await Http.GetAsync(ApiUri.GetCloundList + "?location=" + location + "&mediatypes=" + 0, V.CloundAuthorizationHeader);
        var apiResult = json.Json<ApiResult<List<CloundDiskFileModel>>>();

        if (apiResult?.IsSuccess == false || apiResult == null)
        {
            VToastBox.Show(this, apiResult?.msg ?? "获取失败", 60, 170, 2000, VToastState.None);
            return;
        }
        var datas = apiResult.As();
        if (datas != null && datas.Count > 0)
        {
            this.gTips.Visibility = Visibility.Collapsed;
            foreach (var data in datas)
            {
                // Only entries whose type is not file are listed, so only folders can be picked.
                if (data.type != (int)DoucmentType.file)
                {
                    if (location == "")
                    {
                        data.father_href = "/";
                    }
                    // Names over 40 characters keep at most 40 characters of the stem, then "..."
                    // and the extension. A 46-character stem with ".txt" becomes its first 40
                    // characters + "..." + ".txt". A 38-character stem with ".jpeg" (43 in total)
                    // keeps the whole stem and still gets "...".
                    if (data.name.Length > 40)
                    {
                        data.name2 = Path.GetFileNameWithoutExtension(data.name)[..Math.Min(40, Path.GetFileNameWithoutExtension(data.name).Length)] + "..." + Path.GetExtension(data.name);
                    }
                    else
                    {
                        data.name2 = data.name;
                    }

                    data.icon = "../../Resource/Images/wenjianjia_icon.png";

                    FakeSource.Add(data);
                }
            }
            xList.ItemsSource = FakeSource;
        }
        else
        {
            this.gTips.Visibility = Visibility.Visible;
        }
    }

    private void SetVisibility(bool isVisible)
    {
        imgZuo.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        lblTitle.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
    }

    private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Worked example: after opening /a and then /a/b, the stack holds ("/a","/") and
        // ("/a/b","/a"). The first back pops the second entry, shows "/a" as the title and loads
        // "/a". The second back empties the stack and reloads the root with the header hidden.
        Hrefs.TryPop(out var res);
        lblTitle.Content = res.Item2;
        if (Hrefs.Count == 0)
        {
            LoadData();
            Hrefs.Clear();
            lblTitle.Content = "";
            SetVisibility(false);
        }
        else
        {
            LoadData(res.Item2);
        }
    }

    private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
    {
        SetVisibility(true);
        // OK stays disabled until a box in the newly loaded listing is checked.
        this.btnOk.IsEnabled = false;
        FrameworkElement obj = (FrameworkElement)sender;
        // The folder is found by matching the image's Tag against item names, and First throws if
        // no item has that name.
        CloundDiskFileModel data = FakeSource.First(x => x.name == obj.Tag.ToString());
        lblTitle.Content = lblTitle.Content?.ToString() + "/" + data.name;
        // Parent of the location: "/a/b" gives "/a", and a top-level "/a" gives an empty string,
        // which is pushed as "/".
        var p = data.location[..data.location.LastIndexOf('/')];
        Hrefs.Push((""+lblTitle.Content, p == "" ? "/" : p));
        LoadData(data.location);
    }

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        CheckBox ck = (CheckBox)sender;

        // Unchecks every other selected item, compared by name, so one folder stays chosen.
        foreach (var item in FakeSource.Where(x => x.IsSelected && x.name != ck.Tag.ToString()))
        {
            item.IsSelected = false;
        }
        SetButtonIsEnabled();
    }
    private void SetButtonIsEnabled()
    {
        // The results always mirror the first selected item. With none selected they are cleared
        // and OK is disabled.
        var data = FakeSource.FirstOrDefault(x => x.IsSelected == true);
        if (data == null)
        {
            PathSelector = "";
            NameSelector = "";
            this.btnOk.IsEnabled = false;
        }
        else
        {
            PathSelector = data.location;
            NameSelector = data.name;
            this.btnOk.IsEnabled = true;
        }
    }

    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        SetButtonIsEnabled();
    }

    /// <summary>
    /// OK and Close_Click close without clearing anything, so the caller keeps whatever
    /// SetButtonIsEnabled last stored.
    /// </summary>
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private void Title_Move(object sender, MouseButtonEventArgs e)
    {
        this.DragMove();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
}
