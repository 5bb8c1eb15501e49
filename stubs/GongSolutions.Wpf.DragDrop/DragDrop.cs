// 替代 gong-wpf-dragdrop 包（GongSolutions.Wpf.DragDrop，包源不提供）：基于 WPF 自身的 DragDrop 事件在 ItemsControl 内拖动项，
// 提供 IsDragSource/IsDropTarget/DropHandler 和默认的列表内移动放置
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop;

public interface IDropTarget
{
    void DragOver(IDropInfo dropInfo);
    void Drop(IDropInfo dropInfo);
    /// <summary>
    /// These default bodies are never called here, because the stub wires up only DragOver and
    /// Drop. gong-wpf-dragdrop also calls DragEnter and DragLeave on the handler.
    /// </summary>
    void DragEnter(IDropInfo dropInfo) { }
    void DragLeave(IDropInfo dropInfo) { }
}

public interface IDropInfo
{
    object Data { get; }
    object TargetItem { get; }
    IEnumerable TargetCollection { get; }
    int InsertIndex { get; }
    Type DropTargetAdorner { get; set; }
    DragDropEffects Effects { get; set; }
}

public static class DropTargetAdorners
{
    /// <summary>
    /// This is a placeholder type, and nothing in this stub reads DropTargetAdorner. So no
    /// insertion adorner is drawn during a drag, unlike gong-wpf-dragdrop.
    /// </summary>
    public static Type Insert { get; } = typeof(DropTargetAdorners);
}

internal sealed class DropInfo : IDropInfo
{
    public object Data { get; init; }
    public object TargetItem { get; init; }
    public IEnumerable TargetCollection { get; init; }
    public int InsertIndex { get; init; }
    public Type DropTargetAdorner { get; set; }
    public DragDropEffects Effects { get; set; }
}

/// <summary>把拖动的项移到目标列表的插入位置</summary>
public class DefaultDropHandler : IDropTarget
{
    public void DragOver(IDropInfo dropInfo)
    {
        dropInfo.Effects = dropInfo.TargetCollection is IList ? DragDropEffects.Move : DragDropEffects.None;
    }

    /// <summary>
    /// This only reorders within the target list. An item that is not already in the list is
    /// inserted without being removed from the collection it came from. gong's default handler also
    /// removes the item from its source collection on a move.
    /// </summary>
    public void Drop(IDropInfo dropInfo)
    {
        if (dropInfo.TargetCollection is not IList list || dropInfo.Data == null)
            return;
        int index = Math.Min(dropInfo.InsertIndex, list.Count);
        int old = list.IndexOf(dropInfo.Data);
        if (old >= 0)
        {
            if (old < index)
                index--;
            if (old == index)
                return;
            list.RemoveAt(old);
        }
        list.Insert(index, dropInfo.Data);
    }
}

public static class DragDrop
{
    private const string Format = "GongSolutions.Wpf.DragDrop";

    public static IDropTarget DefaultDropHandler { get; } = new DefaultDropHandler();

    public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached("IsDragSource", typeof(bool),
        typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

    public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool),
        typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

    public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget),
        typeof(DragDrop));

    private static readonly DependencyProperty DragStartProperty = DependencyProperty.RegisterAttached("DragStart", typeof(Point?),
        typeof(DragDrop));

    public static bool GetIsDragSource(DependencyObject d) => (bool)d.GetValue(IsDragSourceProperty);
    public static void SetIsDragSource(DependencyObject d, bool value) => d.SetValue(IsDragSourceProperty, value);
    public static bool GetIsDropTarget(DependencyObject d) => (bool)d.GetValue(IsDropTargetProperty);
    public static void SetIsDropTarget(DependencyObject d, bool value) => d.SetValue(IsDropTargetProperty, value);
    public static IDropTarget GetDropHandler(DependencyObject d) => (IDropTarget)d.GetValue(DropHandlerProperty);
    public static void SetDropHandler(DependencyObject d, IDropTarget value) => d.SetValue(DropHandlerProperty, value);

    private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ItemsControl control)
            return;
        control.PreviewMouseLeftButtonDown -= DragSource_Down;
        control.PreviewMouseMove -= DragSource_Move;
        if ((bool)e.NewValue)
        {
            control.PreviewMouseLeftButtonDown += DragSource_Down;
            control.PreviewMouseMove += DragSource_Move;
        }
    }

    private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ItemsControl control)
            return;
        control.AllowDrop = (bool)e.NewValue;
        control.DragOver -= DropTarget_DragOver;
        control.Drop -= DropTarget_Drop;
        if ((bool)e.NewValue)
        {
            control.DragOver += DropTarget_DragOver;
            control.Drop += DropTarget_Drop;
        }
    }

    private static void DragSource_Down(object sender, MouseButtonEventArgs e)
    {
        var control = (ItemsControl)sender;
        control.SetValue(DragStartProperty, ContainerAt(control, e.OriginalSource) != null ? e.GetPosition(control) : null);
    }

    private static void DragSource_Move(object sender, MouseEventArgs e)
    {
        var control = (ItemsControl)sender;
        if (e.LeftButton != MouseButtonState.Pressed || control.GetValue(DragStartProperty) is not Point start)
            return;
        var delta = e.GetPosition(control) - start;
        if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
            return;
        control.SetValue(DragStartProperty, null);
        var container = ContainerAt(control, e.OriginalSource);
        if (container == null)
            return;
        var item = control.ItemContainerGenerator.ItemFromContainer(container);
        // Only the single item under the pointer is dragged, and only with the Move effect.
        // gong-wpf-dragdrop can also drag several selected items at once.
        System.Windows.DragDrop.DoDragDrop(control, new DataObject(Format, item), DragDropEffects.Move);
    }

    private static DropInfo CreateDropInfo(ItemsControl control, DragEventArgs e)
    {
        var container = ContainerAt(control, e.OriginalSource);
        var item = container == null ? null : control.ItemContainerGenerator.ItemFromContainer(container);
        int index = control.Items.Count;
        if (container != null)
        {
            index = control.ItemContainerGenerator.IndexFromContainer(container);
            var position = e.GetPosition(container);
            if (position.Y > container.ActualHeight / 2)
                index++;
        }
        return new DropInfo
        {
            Data = e.Data.GetDataPresent(Format) ? e.Data.GetData(Format) : null,
            TargetItem = item,
            TargetCollection = control.ItemsSource ?? control.Items,
            InsertIndex = index
        };
    }

    private static void DropTarget_DragOver(object sender, DragEventArgs e)
    {
        var control = (ItemsControl)sender;
        var info = CreateDropInfo(control, e);
        (GetDropHandler(control) ?? DefaultDropHandler).DragOver(info);
        e.Effects = info.Data == null ? DragDropEffects.None : info.Effects;
        e.Handled = true;
    }

    private static void DropTarget_Drop(object sender, DragEventArgs e)
    {
        var control = (ItemsControl)sender;
        var info = CreateDropInfo(control, e);
        if (info.Data != null)
            (GetDropHandler(control) ?? DefaultDropHandler).Drop(info);
        e.Handled = true;
    }

    private static FrameworkElement ContainerAt(ItemsControl control, object source)
    {
        for (var node = source as DependencyObject; node != null && node != control; node = node is Visual ? VisualTreeHelper.GetParent(node) : LogicalTreeHelper.GetParent(node))
        {
            if (node is FrameworkElement element && control.ItemContainerGenerator.IndexFromContainer(element) >= 0)
                return element;
        }
        return null;
    }
}
