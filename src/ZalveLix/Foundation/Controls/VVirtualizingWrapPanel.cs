/*
 * Lays out items of one fixed size in rows that wrap to the panel width, and creates containers
 * only for the rows the vertical viewport touches. Measure turns the item count and width into a
 * per-row count, a row count and the scroll extent. It then derives the visible index range from
 * the vertical offset, drops containers outside it in CleanUp and generates the missing ones.
 * Arrange places each realized child from its item index alone. The panel is its own vertical
 * scroll source: every offset change clamps, notifies the owning ScrollViewer and re-runs measure,
 * which is what moves the realized window.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ZalveLix.Foundation.Controls;

/// <summary>等尺寸项的虚拟化换行面板（只生成可见行的卡片，卡片 Loaded/Unloaded 随滚动开关预览）</summary>
public class VVirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
{
    /// <summary>
    /// Defaults give a 288 x 162 item with 12 of spacing; changing any of the three re-runs
    /// measure.
    /// </summary>
    public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(nameof(ItemWidth), typeof(double),
        typeof(VVirtualizingWrapPanel), new FrameworkPropertyMetadata(288d, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(nameof(ItemHeight), typeof(double),
        typeof(VVirtualizingWrapPanel), new FrameworkPropertyMetadata(162d, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public static readonly DependencyProperty ItemSpacingProperty = DependencyProperty.Register(nameof(ItemSpacing), typeof(double),
        typeof(VVirtualizingWrapPanel), new FrameworkPropertyMetadata(12d, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public double ItemWidth { get => (double)GetValue(ItemWidthProperty); set => SetValue(ItemWidthProperty, value); }
    public double ItemHeight { get => (double)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }
    public double ItemSpacing { get => (double)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }

    /// <summary>
    /// A cell is the item plus one spacing. The floor of 1 keeps the divisions in PerRow and in the
    /// range math positive when the sum is zero or negative.
    /// </summary>
    private double CellWidth => Math.Max(1, ItemWidth + ItemSpacing);
    private double CellHeight => Math.Max(1, ItemHeight + ItemSpacing);

    private Size extent;
    private Size viewport;
    /// <summary>
    /// Only offset.Y moves; offset.X is never assigned in this class, so it stays 0 and shifts
    /// nothing in arrange.
    /// </summary>
    private Point offset;

    /// <summary>
    /// 回到顶部并重新生成
    /// </summary>
    public void Reset()
    {
        // SetVerticalOffset returns early when the offset is already 0, so this explicit
        // invalidate is what forces regeneration in that case.
        SetVerticalOffset(0);
        InvalidateMeasure();
    }

    /// <summary>
    /// Counts the whole cells that fit, at least one: width 1000 with 300-wide cells gives 3, and
    /// width 250 gives 1.
    /// </summary>
    private int PerRow(double width) => Math.Max(1, (int)(width / CellWidth));

    protected override Size MeasureOverride(Size availableSize)
    {
        int count = ItemsControl.GetItemsOwner(this)?.Items.Count ?? 0;
        // With unbounded width all items go in one row; with unbounded height the panel asks for
        // the full extent, so nothing is virtualized.
        double width = double.IsInfinity(availableSize.Width) ? CellWidth * Math.Max(1, count) : availableSize.Width;
        int perRow = PerRow(width);
        // Ceiling division: 10 items at 3 per row give (10 + 2) / 3 = 4 rows.
        int rows = (count + perRow - 1) / perRow;
        double height = double.IsInfinity(availableSize.Height) ? rows * CellHeight : availableSize.Height;
        // Runs before the range math so that offset is already clamped and the viewport field is
        // current.
        UpdateScrollInfo(new Size(width, rows * CellHeight), new Size(width, height));

        // The range covers whole rows, from the row at the top edge through one row past the
        // bottom edge. Example: cell height 174, offset 200, viewport 400 and 3 per row give first
        // = 1 * 3 = 3 and last = min(count - 1, (3 + 1) * 3 - 1 = 11); with 10 items that is 3..9.
        // With count 0, last is -1 and nothing is generated.
        int first = (int)(offset.Y / CellHeight) * perRow;
        int last = Math.Min(count - 1, ((int)((offset.Y + viewport.Height) / CellHeight) + 1) * perRow - 1);
        IItemContainerGenerator generator = ItemContainerGenerator;
        // The value is discarded; the getter is read only for its side effect before children are
        // removed and inserted.
        _ = InternalChildren;
        // Removing out-of-range containers first means the generator positions below refer only to
        // children kept for this range.
        CleanUp(first, last);

        if (count > 0 && first <= last)
        {
            GeneratorPosition start = generator.GeneratorPositionFromIndex(first);
            // An already realized item has Offset 0 and Index equal to its child slot. Otherwise
            // Index is the last realized child before it, so the new child goes one slot after
            // that.
            int childIndex = start.Offset == 0 ? start.Index : start.Index + 1;
            // Allowing the start at a realized item makes GenerateNext return existing containers
            // with isNew false, so they are re-measured without being added again.
            using (generator.StartAt(start, GeneratorDirection.Forward, true))
            {
                for (int i = first; i <= last; i++, childIndex++)
                {
                    if (generator.GenerateNext(out bool isNew) is not UIElement child)
                        continue;
                    if (isNew)
                    {
                        // Appends when the slot is past the end, otherwise inserts, so child order
                        // stays equal to item order.
                        if (childIndex >= InternalChildren.Count)
                            AddInternalChild(child);
                        else
                            InsertInternalChild(childIndex, child);
                        generator.PrepareItemContainer(child);
                    }
                    // Every realized child is measured at exactly the item size, whatever its
                    // content wants.
                    child.Measure(new Size(ItemWidth, ItemHeight));
                }
            }
        }

        return new Size(width, height);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        IItemContainerGenerator generator = ItemContainerGenerator;
        int perRow = PerRow(finalSize.Width);
        for (int i = 0; i < InternalChildren.Count; i++)
        {
            // Position depends only on the item index of the child's generator slot. With 3 per
            // row and 300 x 174 cells, item 4 is column 1, row 1, at (306, 180 - offset.Y); half
            // the spacing on each side centres the item in its cell.
            int index = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
            double x = index % perRow * CellWidth + ItemSpacing / 2 - offset.X;
            double y = index / perRow * CellHeight + ItemSpacing / 2 - offset.Y;
            InternalChildren[i].Arrange(new Rect(x, y, ItemWidth, ItemHeight));
        }
        return finalSize;
    }

    private void CleanUp(int first, int last)
    {
        IItemContainerGenerator generator = ItemContainerGenerator;
        // Walks backwards so that removing child i does not shift the children still to be
        // checked.
        for (int i = InternalChildren.Count - 1; i >= 0; i--)
        {
            var position = new GeneratorPosition(i, 0);
            int index = generator.IndexFromGeneratorPosition(position);
            if (index < first || index > last)
            {
                // Both the generator's container and the visual child are removed, keeping the two
                // lists in step.
                generator.Remove(position, 1);
                RemoveInternalChildRange(i, 1);
            }
        }
    }

    protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
    {
        switch (args.Action)
        {
            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
                // Drops the realized children at the generator's position so child slots still
                // line up with generator positions; the next measure regenerates what is needed.
                RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                break;
        }
    }

    private void UpdateScrollInfo(Size newExtent, Size newViewport)
    {
        // Only a real change is stored and reported, so a measure pass that changes nothing does
        // not signal the ScrollViewer.
        if (newExtent == extent && newViewport == viewport)
            return;
        extent = newExtent;
        viewport = newViewport;
        // Re-clamps the offset when content shrinks or the viewport grows. Max(0) covers an extent
        // shorter than the viewport, where extent minus viewport is negative.
        offset.Y = Math.Max(0, Math.Min(offset.Y, extent.Height - viewport.Height));
        ScrollOwner?.InvalidateScrollInfo();
    }

    #region IScrollInfo

    public bool CanHorizontallyScroll { get; set; }
    public bool CanVerticallyScroll { get; set; }
    public double ExtentWidth => extent.Width;
    public double ExtentHeight => extent.Height;
    public double ViewportWidth => viewport.Width;
    public double ViewportHeight => viewport.Height;
    public double HorizontalOffset => offset.X;
    public double VerticalOffset => offset.Y;
    public ScrollViewer ScrollOwner { get; set; }

    /// <summary>
    /// Arrow keys move a third of a row, the wheel moves half a row and paging moves one viewport
    /// height.
    /// </summary>
    public void LineUp() => SetVerticalOffset(offset.Y - CellHeight / 3);
    public void LineDown() => SetVerticalOffset(offset.Y + CellHeight / 3);
    public void PageUp() => SetVerticalOffset(offset.Y - viewport.Height);
    public void PageDown() => SetVerticalOffset(offset.Y + viewport.Height);
    public void MouseWheelUp() => SetVerticalOffset(offset.Y - CellHeight / 2);
    public void MouseWheelDown() => SetVerticalOffset(offset.Y + CellHeight / 2);
    /// <summary>
    /// Horizontal requests do nothing; only vertical scrolling is supported.
    /// </summary>
    public void LineLeft() { }
    public void LineRight() { }
    public void PageLeft() { }
    public void PageRight() { }
    public void MouseWheelLeft() { }
    public void MouseWheelRight() { }
    public void SetHorizontalOffset(double offset) { }

    public void SetVerticalOffset(double value)
    {
        // Clamps to [0, extent - viewport]: extent 696 and viewport 400 allow 0..296. An unchanged
        // value returns without work.
        value = Math.Max(0, Math.Min(value, extent.Height - viewport.Height));
        if (value == offset.Y)
            return;
        offset.Y = value;
        ScrollOwner?.InvalidateScrollInfo();
        // Re-measuring realizes the rows for the new offset.
        InvalidateMeasure();
    }

    /// <summary>
    /// Returns the rectangle without scrolling, so bringing an item into view does not move the
    /// viewport.
    /// </summary>
    public Rect MakeVisible(Visual visual, Rect rectangle) => rectangle;

    #endregion
}
