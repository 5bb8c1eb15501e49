/*
 * Manages the phone items on a multi-window monitor canvas: hiding and showing devices, keyword
 * search, batch selection, rubber-band selection and list ordering. A visibility change is checked
 * against the sync-operation rules and may be undone; otherwise the item's group, the selection
 * and groupIds are updated, and ShowItems redraws the canvas. Rubber-band selection shares
 * selectionBox and selectionBoxStartPoint across its handlers. MouseDown creates the box,
 * MouseMove resizes it, and MouseUp, MouseLeave or reaching the right edge release it, toggling
 * the Selected state of every item it covers. Ordering re-sorts several lists with the same key,
 * clears the cache, redraws and saves the chosen mode.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Services;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class MultiWinMonitorViewModel : ViewModelBase
{
    /// <summary>
    /// Runs after item.IsMonitorVisible has already changed. A hide is rejected by setting the flag
    /// back to true and returning before any group or selection state is touched.
    /// </summary>
    public void ItemMonitorVisibilityChanged(PhoneItemViewModel item)
    {
        // These checks apply only while sync operation is on and the item is being hidden.
        if (SyncOperateSelected && !item.IsMonitorVisible)
        {
            var mainPhoneVM = MainMonitorSyncVM?.PhoneVM;
            if (item == mainPhoneVM)
            {
                item.IsMonitorVisible = true;
                VToastBox.ShowWarning("不能取消主控设备的显示");
                return;
            }

            if (V.OpenedWindows.ContainsKey(item.Phone.id))
            {
                item.IsMonitorVisible = true;
                VToastBox.ShowWarning("不能隐藏正在推流的设备");
                return;
            }

            // The hidden item no longer counts as visible, so this rejects hiding the last visible
            // controlled device. Example: with a main device and one selected controlled device,
            // hiding the controlled one leaves a count of 0 and it is shown again.
            if (PhoneSelectedList.ContainsKey(item.Phone.id)
                && PhoneSelectedList.Values.Count(p => p.PhoneVM != mainPhoneVM && p.PhoneVM.IsMonitorVisible) < 1)
            {
                item.IsMonitorVisible = true;
                VToastBox.ShowWarning("同步操作最少需要一台被控设备显示");
                return;
            }
        }

        // If no group holds the item, the method stops, so neither the selection nor groupIds is
        // changed.
        var vm = PhoneGroupList.FirstOrDefault(g => g.UserCards?.Contains(item) ?? false);
        if (vm == null)
            return;
        vm.UpdateMonitorVisibility();

        // A hidden item that is selected is kept visible while it is synchronizing. Otherwise it
        // is deselected and dropped from PhoneSelectedList, and the count shown is updated.
        if (item.IsMonitorVisible == false && phoneItemMap != null && phoneItemMap.TryGetValue(item.Phone.id, out MachineMonitorItemViewModel mivm))
        {
            if (PhoneSelectedList.ContainsKey(item.Phone.id))
            {
                if (mivm.IsSynchronize)
                {
                    item.IsMonitorVisible = true;
                    return;
                }
                else
                {
                    mivm.Selected = false;
                    PhoneSelectedList.TryRemove(item.Phone.id, out _);
                    SelectedItemCount = PhoneSelectedList.Count;
                }

            }

        }

        // groupIds holds the ids of groups with at least one visible card, and the Contains check
        // keeps each id from being added twice.
        if (vm.UserCards.Any(x => x.IsMonitorVisible))
        {
            if (!groupIds.Contains(vm.GroupId))
                groupIds.Add(vm.GroupId);
        }
        else
        {
            groupIds.Remove(vm.GroupId);
        }
        ShowItems();
    }

    /// <summary>
    /// 画布区单关键词搜索
    /// </summary>
    /// <param name="search"></param>
    public void Search(string search)
    {
        // Old results are cleared first. Blank input leaves search mode and redraws the full
        // canvas.
        SearchPhoneList.Clear();
        if (string.IsNullOrWhiteSpace(search))
        {
            IsSearchArea = false;
            ShowItems();
            return;
        }

        IsSearchArea = true;

        // The keyword is lowercased before matching, as MultipleSearch does with each keyword.
        SearchPhoneItemList = SearchPhone(new[] { search.ToLower() });

        SearchPhoneList = new (SearchPhoneItemList);
        ShowItems();
    }

    /// <summary>
    /// 画布区多关键词搜索
    /// </summary>
    /// <param name="search"></param>
    public void MultipleSearch(string[] search)
    {
        // An empty keyword array clears the results and returns without changing IsSearchArea or
        // redrawing.
        SearchPhoneList.Clear();
        if (search.Length == 0)
            return;

        IsSearchArea = true;

        SearchPhoneItemList = SearchPhone(search.Select(x => x.ToLower()).ToArray());
        SearchPhoneList = new(SearchPhoneItemList);
        ShowItems();
    }

    /// <summary>
    /// 手动批量搜索
    /// </summary>
    public void OpenMultipleSearchWindow()
    {
        // When multiple search is off, Search is called with an empty string, which leaves search
        // mode.
        if (!IsMultipleSearch)
        {
            Search("");
            return;
        }

        VDialogPageView.ShowDialog(new MultipleSearchView());
    }

    /// <summary>
    /// 扩展或收起侧边分组视图
    /// </summary>
    public void ExpandGroupPanel()
    {
        // The angle switches between 0 and 180: 0 means expanded at width 280, and 180 means
        // collapsed at width 0.
        GroupPanelAngle = GroupPanelAngle == 0 ? 180 : 0;
        if (GroupPanelAngle == 0)
        {
            GroupPanelWidth = new(280);
        }
        else
        {
            GroupPanelWidth = new(0);
        }
    }

    public void PhoneItemBatchMode()
    {
        // On entering batch mode, the tip popup is shown unless the user chose not to see it again
        // (see NoTips).
        if (BatchModeChecked)
        {
            IsNoTipsPopup = !V.UserSettings.MultiWinSelectModeNoTips;
        }

        foreach (var item in PhoneItemList)
        {
            item.IsSelectedMode = BatchModeChecked;
        }

        // On leaving batch mode, every selected item is deselected and the selection dictionary
        // and its count are reset.
        if (!BatchModeChecked && PhoneSelectedList.Count > 0)
        {
            foreach (var item in PhoneSelectedList.Values.ToList())
            {
                item.Selected = false;
            }

            PhoneSelectedList.Clear();
            SelectedItemCount = 0;
        }

        // Records the batch-mode and sync-all flags as they stand after this change.
        lastSelectionConfig = (BatchModeChecked, SyncOperateAllEnabled);
    }

    public void NChecked()
    {
        // The flag stays raised during the bulk toggle and is lowered once AllItemSelected has
        // been recomputed.
        AllItemSelectedChange = true;
        foreach (var item in PhoneItemList)
        {
            // Items whose IsNewAdded is Visible are skipped, so the invert never selects them.
            if (item.IsNewAdded != Visibility.Visible)
            {
                item.Selected = !item.Selected;
            }
        }

        // Tri-state result. No selection gives false, PhoneItemList.Count - 1 selected gives true,
        // and anything else gives null. Example: with 10 entries, 9 selected gives true and 4
        // gives null.
        AllItemSelected = PhoneSelectedList.Count switch
        {
            { } n when n <= 0 => false,
            { } n when n == PhoneItemList.Count - 1 => true,
            _ => null
        };
        AllItemSelectedChange = false;
    }

    public void AllItemSelectedState()
    {
        AllItemSelectedChange = true;

        // The first branch selects all when the list is checked and not everything is selected.
        // The second turns an indeterminate null into false. After this, AllItemSelected is never
        // null, so the cast below cannot fail.
        if (ItemListSelected && PhoneSelectedList.Count < PhoneItemList.Count - 1)
        {
            AllItemSelected = true;
        }
        else if (AllItemSelected == null)
        {
            AllItemSelected = false;
        }

        // Outside batch mode, the bulk apply always deselects.
        if (!BatchModeChecked)
        {
            AllItemSelected = false;
        }

        foreach (var item in PhoneItemList)
        {
            item.Selected = (bool)AllItemSelected;
        }

        AllItemSelectedChange = false;
    }

    /// <summary>
    /// 应用选中设备数量按钮
    /// </summary>
    public void OpenMulti()
    {
        IsMultiPopup = true;
    }

    /// <summary>
    /// 具体选中方法
    /// </summary>
    /// <param name="count"></param>
    public void MultiSelect(int count)
    {
        IsMultiPopup = false;
        // -1 opens a dialog where the user enters a custom count instead of applying a preset.
        if (count == -1)
        {
            VDialogPageView.ShowDialog(new MultiSelectCountView());
            return;
        }

        // Selects exactly the first count items and deselects the rest. Example: count 3 on 10
        // items selects items 1 to 3 and clears 4 to 10.
        PhoneItemList.Skip(count).ToList().ForEach(x => x.Selected = false);

        foreach (var item in PhoneItemList.Take(count))
        {
            item.Selected = true;
        }

    }

    /// <summary>
    /// 不再提示
    /// </summary>
    public void NoTips()
    {
        // Closes the tip and stores the opt-out, so PhoneItemBatchMode no longer shows it.
        IsNoTipsPopup = false;
        V.UserSettings.MultiWinSelectModeNoTips = true;
        V.UserSettings.Save();
    }

    /// <summary>
    /// 选择区域
    /// </summary>
    /// <param name="e"></param>
    /// <param name="selectionCanvas"></param>
    public void SelectionBoxMouseDown(MouseButtonEventArgs e, Canvas selectionCanvas)
    {
        // Rubber-band selection works only in batch mode with sync-all enabled.
        if (!BatchModeChecked || !SyncOperateAllEnabled)
            return;
        // Removes any leftover box from an earlier drag that was never released.
        if (selectionBox != null)
        {
            selectionCanvas.Children.Remove(selectionBox);
            selectionBox = null;
        }

        selectionBox = new Rectangle
        {
            Stroke = Brushes.Red,
            StrokeDashArray = new DoubleCollection { 2, 2 },
            StrokeThickness = 1,
            Fill = new SolidColorBrush(Colors.Blue) { Opacity = 0.2 }
        };
        // The anchor is in canvas coordinates, and both MouseMove and MouseRelease measure from
        // it.
        selectionBoxStartPoint = e.GetPosition(selectionCanvas);
        Canvas.SetLeft(selectionBox, selectionBoxStartPoint.X);
        Canvas.SetTop(selectionBox, selectionBoxStartPoint.Y);

        // 将  Rectangle 添加到画布
        selectionCanvas.Children.Add(selectionBox);
    }

    /// <summary>
    /// 选择区域
    /// </summary>
    /// <param name="e"></param>
    /// <param name="mainGrid"></param>
    /// <param name="sv"></param>
    public void SelectionBoxMouseMove(MouseEventArgs e, Grid mainGrid, ScrollViewer sv)
    {
        if (!BatchModeChecked
            || selectionBox == null
            || e.LeftButton != MouseButtonState.Pressed || !SyncOperateAllEnabled)
        {
            return;
        }

        // The canvas is taken from the box's Parent, so the box must still be on the canvas it was
        // added to.
        var selectionCanvas = (Canvas)selectionBox.Parent;
        Point currentPoint = e.GetPosition(selectionCanvas);

        // 计算矩形的位置和尺寸
        double x = Math.Min(currentPoint.X, selectionBoxStartPoint.X);
        // Min and Abs keep the box correct in any drag direction. Example: a start of (100,50) and
        // a pointer at (40,80) give x=40, y=50, width 60 and height 30.
        double y = Math.Min(currentPoint.Y, selectionBoxStartPoint.Y);
        double width = Math.Abs(currentPoint.X - selectionBoxStartPoint.X);
        double height = Math.Abs(currentPoint.Y - selectionBoxStartPoint.Y);

        // 设置 Rectangle 的位置和尺寸
        selectionBox.Width = width;
        selectionBox.Height = height;
        Canvas.SetLeft(selectionBox, x);
        Canvas.SetTop(selectionBox, y);

        // Dragging near the right edge ends the selection at once. The margin is 25 units while
        // the vertical scroll bar is shown and 5 otherwise.
        if (sv != null && sv.ComputedVerticalScrollBarVisibility == Visibility.Visible)
        {
            if (currentPoint.X > selectionCanvas.ActualWidth - 25)
            {
                //越过右侧
                MouseRelease(e, selectionCanvas);
            }
        }
        else
        {
            if (currentPoint.X > selectionCanvas.ActualWidth - 5)
            {
                //越过右侧
                MouseRelease(e, selectionCanvas);
            }
        }
    }

    /// <summary>
    /// 释放鼠标按钮时
    /// </summary>
    /// <param name="e"></param>
    /// <param name="selectionCanvas"></param>
    public void SelectionBoxMouseUp(MouseButtonEventArgs e, Canvas selectionCanvas)
    {
        // Mouse-up, mouse-leave and the right-edge check in MouseMove all end in MouseRelease.
        MouseRelease(e, selectionCanvas);
    }

    /// <summary>
    /// 离开选区时
    /// </summary>
    /// <param name="e"></param>
    /// <param name="selectionCanvas"></param>
    public void SelectionBoxMouseLeave(MouseEventArgs e, Canvas selectionCanvas)
    {
        MouseRelease(e, selectionCanvas);
    }

    /// <summary>
    /// 选择区域逻辑
    /// </summary>
    /// <param name="e"></param>
    /// <param name="selectionCanvas"></param>
    private void MouseRelease(MouseEventArgs e, Canvas selectionCanvas)
    {
        // A null box means the drag was already released, so a second release event does nothing.
        if (!BatchModeChecked || selectionBox == null)
        {
            return;
        }

        Point selectionEndPoint = e.GetPosition(selectionCanvas);
        // Rect built from two corners normalizes them, so the drag direction does not matter.
        Rect selectionRect = new(selectionBoxStartPoint, selectionEndPoint);

        // 移除选择框
        selectionCanvas.Children.Remove(selectionBox);
        // The box is cleared before hit-testing, so later Up or Leave events return early.
        selectionBox = null;

        GetElementsWithinSelection(selectionCanvas, selectionRect);
    }

    /// <summary>
    /// 选择区域逻辑
    /// </summary>
    /// <param name="selectionCanvas"></param>
    /// <param name="selectionRect"></param>
    private void GetElementsWithinSelection(Canvas selectionCanvas, Rect selectionRect)
    {
        // Requires the canvas to sit directly in a Grid that also contains an ItemsControl named
        // VItemsControl. Otherwise nothing is selected.
        var mainGrid = selectionCanvas.Parent as Grid;
        if (mainGrid == null)
            return;
        var itemsControl = mainGrid.Children.OfType<ItemsControl>()
            .FirstOrDefault(x => x.Name == "VItemsControl");

        if (itemsControl == null)
            return;

        // Layout is brought up to date so the transforms and ActualWidth/ActualHeight below
        // reflect current positions.
        itemsControl.UpdateLayout();
        // The selection rectangle is converted from canvas space into ItemsControl space, the
        // space the hit test and item bounds use.
        GeneralTransform colTransform = selectionCanvas.TransformToVisual(itemsControl);
        Rect correctedSelectionRect = colTransform.TransformBounds(selectionRect);

        RectangleGeometry rectGeometry = new(correctedSelectionRect);
        HashSet<MachineMonitorItemViewModel> hitViewModels = new();
        // The geometry hit test reports every visual inside one item view. Mapping each hit to its
        // enclosing MachineMonitorItemView and collecting the view models in a HashSet means each
        // item is counted once.
        VisualTreeHelper.HitTest(
            itemsControl,
            null,
            result =>
            {
                if (result is GeometryHitTestResult geometryResult && geometryResult.IntersectionDetail != IntersectionDetail.Empty)
                {
                    MachineMonitorItemView itemView = FindVisualParent<MachineMonitorItemView>(geometryResult.VisualHit);
                    if (itemView == null)
                        return HitTestResultBehavior.Continue;

                    if (itemView.DataContext is not MachineMonitorItemViewModel vm)
                        return HitTestResultBehavior.Continue;

                    Rect itemBounds = itemView.TransformToVisual(itemsControl).TransformBounds(
                        new Rect(0, 0, itemView.ActualWidth, itemView.ActualHeight));

                    // A hit is kept only if the item's full bounds, in ItemsControl space,
                    // intersect the selection.
                    if (correctedSelectionRect.IntersectsWith(itemBounds))
                    {
                        hitViewModels.Add(vm);
                    }
                }
                return HitTestResultBehavior.Continue;
            },
            new GeometryHitTestParameters(rectGeometry));

        // Selection toggles, so dragging over already selected items deselects them.
        foreach (var vm in hitViewModels)
        {
            vm.Selected = !vm.Selected;
        }
    }

    /// <summary>
    /// Walks up the visual tree, starting from the parent so the child itself is never returned. It
    /// returns null when the root is reached without a match.
    /// </summary>
    private T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
    {
        DependencyObject parent = VisualTreeHelper.GetParent(child);
        if (parent == null)
        {
            return null;
        }

        if (parent is T typedParent)
        {
            return typedParent;
        }

        return FindVisualParent<T>(parent);
    }


    /// <summary>
    /// Keeps the clicked image as the popup's placement target, then opens the order popup.
    /// </summary>
    public void OpenListOrderPopup(Image e)
    {
        OrderTargetPopup = e;
        IsOrderPopup = true;
    }

    /// <summary>
    /// The mode value is cast to PhoneItemOrder. Each order sorts ascending on a precomputed key
    /// (for example, DiskNameOrderDesc), so the descending orders are encoded in the key. A value
    /// outside the known modes leaves every list in its current order.
    /// </summary>
    public async void PhoneListOrder(int mode)
    {
        IsOrderPopup = false;
        // Awaits 10 ms after closing the popup, before any sorting starts.
        await Task.Delay(10);
        phoneItemOrder = (PhoneItemOrder)mode;
        switch (phoneItemOrder)
        {
            case PhoneItemOrder.NameAsc:
                RawVMList = RawVMList.OrderBy(x => x.Phone.DiskNameOrderAsc).ToList();
                break;
            case PhoneItemOrder.NameDesc:
                RawVMList = RawVMList.OrderBy(x => x.Phone.DiskNameOrderDesc).ToList();
                break;
            case PhoneItemOrder.TimeAsc:
                RawVMList = RawVMList.OrderBy(x => x.Phone.ValidTimeOrderAsc).ToList();
                break;
            case PhoneItemOrder.TimeDesc:
                RawVMList = RawVMList.OrderBy(x => x.Phone.ValidTimeOrderDesc).ToList();
                break;
            case PhoneItemOrder.CreateTimeAsc:
                RawVMList = RawVMList.OrderBy(x => x.Phone.CreateTimeOrderAsc).ToList();
                break;
            case PhoneItemOrder.CreateTimeDesc:
                RawVMList = RawVMList.OrderBy(x => x.Phone.CreateTimeOrderDesc).ToList();
                break;
        }

        // AllPhoneItemVMList is sorted with the same key, through each item's PhoneVM.
        AllPhoneItemVMList = phoneItemOrder switch
        {
            PhoneItemOrder.NameAsc => AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.DiskNameOrderAsc).ToList(),
            PhoneItemOrder.NameDesc => AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.DiskNameOrderDesc).ToList(),
            PhoneItemOrder.TimeAsc => AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.ValidTimeOrderAsc).ToList(),
            PhoneItemOrder.TimeDesc => AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.ValidTimeOrderDesc).ToList(),
            PhoneItemOrder.CreateTimeAsc => AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.CreateTimeOrderAsc).ToList(),
            PhoneItemOrder.CreateTimeDesc => AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.CreateTimeOrderDesc).ToList(),
            _ => AllPhoneItemVMList
        };
        // The cached list is cleared so it is rebuilt in the new order.
        cachedAllPhoneItemList = null;
        SortPhoneList();
        SortGroupUserCards();
        ShowItems();

        // The mode is saved so the same order can be applied again later.
        V.UserSettings.PhoneListOrder = mode;
        V.UserSettings.Save();
    }

    private void SortPhoneList()
    {
        // Reuses the order last set by PhoneListOrder and assigns a new collection instead of
        // reordering PhoneList in place.
        List<PhoneItemViewModel> list = phoneItemOrder switch
        {
            PhoneItemOrder.NameAsc => PhoneList.OrderBy(x => x.Phone.DiskNameOrderAsc).ToList(),
            PhoneItemOrder.NameDesc => PhoneList.OrderBy(x => x.Phone.DiskNameOrderDesc).ToList(),
            PhoneItemOrder.TimeAsc => PhoneList.OrderBy(x => x.Phone.ValidTimeOrderAsc).ToList(),
            PhoneItemOrder.TimeDesc => PhoneList.OrderBy(x => x.Phone.ValidTimeOrderDesc).ToList(),
            PhoneItemOrder.CreateTimeAsc => PhoneList.OrderBy(x => x.Phone.CreateTimeOrderAsc).ToList(),
            PhoneItemOrder.CreateTimeDesc => PhoneList.OrderBy(x => x.Phone.CreateTimeOrderDesc).ToList(),
            _ => PhoneList.ToList()
        };
        PhoneList = new(list);
    }
}
