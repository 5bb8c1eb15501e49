/*
 * A drop-down built in code: a header TextBlock shows the selection, and a popup lists one
 * TextBlock row per DataSource item. Row text comes from each item's DisplayName member and values
 * from its DisplayValue member, read by reflection, so both names must be set before DataSource.
 * Choosing a row, or setting SelectedIndex or SelectedValue, updates the header and raises
 * Selected. Rows can be hidden by a predicate and picked by their visible position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.Controls
{
    /// <summary>下拉框选中项</summary>
    public class VComboBoxSelectedArgs : EventArgs
    {
        public VComboBoxSelectedArgs(int index, object value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; }
        public object Value { get; }
    }

    /// <summary>下拉框：DataSource 的项按 DisplayName 显示、按 DisplayValue 取值，可隐藏部分项</summary>
    public class VComboBox : UserControl
    {
        private readonly TextBlock header = new() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 24, 0) };
        private readonly StackPanel list = new();
        private readonly Popup popup;
        private readonly ScrollViewer scroll;
        private IEnumerable<object> dataSource;
        /// <summary>
        /// -1 means nothing is selected, and it is reset whenever DataSource changes.
        /// </summary>
        private int selectedIndex = -1;
        private PopupX popupX;

        public event EventHandler<VComboBoxSelectedArgs> Selected;

        public VComboBox()
        {
            scroll = new ScrollViewer { Content = list, MaxHeight = 240, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            var root = new Border { BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1), Background = Brushes.White, MinHeight = 30, Cursor = Cursors.Hand };
            var grid = new Grid();
            grid.Children.Add(header);
            grid.Children.Add(new TextBlock { Text = "▾", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) });
            popup = new Popup
            {
                PlacementTarget = root,
                StaysOpen = false,
                Child = new Border { Child = scroll, Background = Brushes.White, BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1) }
            };
            grid.Children.Add(popup);
            root.Child = grid;
            root.MouseLeftButtonUp += (s, e) =>
            {
                // The list is at least as wide as the control, and the popup opens only when there
                // are rows.
                scroll.MinWidth = ActualWidth;
                popup.IsOpen = list.Children.Count > 0;
            };
            Content = root;
        }

        public string DisplayName { get; set; }
        public string DisplayValue { get; set; }

        public InlineCollection Inlines => header.Inlines;

        public IEnumerable<object> DataSource
        {
            get => dataSource;
            set
            {
                // The sequence is copied to a list, so later changes to the source are not seen
                // and ElementAt indexes a stable snapshot. Clearing the selection here raises no
                // Selected event.
                dataSource = value?.ToList();
                selectedIndex = -1;
                list.Children.Clear();
                if (dataSource == null) return;
                int i = 0;
                foreach (var item in dataSource)
                {
                    // Each row captures its own position, so a click selects that index.
                    var index = i++;
                    var row = new TextBlock { Text = GetText(item), Padding = new Thickness(8, 6, 8, 6), Background = Brushes.White, Tag = item };
                    row.MouseEnter += (s, e) => row.Background = "#F2F5FF".Brush();
                    row.MouseLeave += (s, e) => row.Background = Brushes.White;
                    row.MouseLeftButtonUp += (s, e) =>
                    {
                        popup.IsOpen = false;
                        SelectedIndex = index;
                    };
                    list.Children.Add(row);
                }
            }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                // Out-of-range values and a missing DataSource are ignored without error. Setting
                // the current index again still rebuilds the header and raises Selected.
                if (dataSource == null || value < 0 || value >= list.Children.Count) return;
                selectedIndex = value;
                var item = SelectedItem;
                header.Inlines.Clear();
                // Replaces any text placed through Inlines with the selected item's display text.
                header.Inlines.Add(new Run(GetText(item)));
                Selected?.Invoke(this, new VComboBoxSelectedArgs(value, item));
            }
        }

        public object SelectedItem => selectedIndex < 0 || dataSource == null ? null : dataSource.ElementAt(selectedIndex);

        public object SelectedValue
        {
            get => GetValue(SelectedItem);
            set
            {
                if (dataSource == null) return;
                // Values are compared as strings, so 5 matches an item whose DisplayValue is 5 or
                // "5". The first match wins, and no match leaves the selection as it was.
                var index = dataSource.Select((x, i) => (x, i)).FirstOrDefault(t => Equals(GetValue(t.x)?.ToString(), value?.ToString()), (null, -1)).Item2;
                if (index >= 0)
                    SelectedIndex = index;
            }
        }

        /// <summary>隐藏 hide 为 true 的项，其余显示</summary>
        public void ItemVisibility<T>(Func<T, bool> hide)
        {
            // Rows whose item is not a T are always shown. Hidden rows keep their index in the
            // full list.
            foreach (TextBlock row in list.Children)
                row.Visibility = row.Tag is T t && hide(t) ? Visibility.Collapsed : Visibility.Visible;
        }

        public int ItemVisibilityCount()
        {
            return list.Children.Cast<UIElement>().Count(x => x.Visibility == Visibility.Visible);
        }

        /// <summary>选中第 n 个可见项</summary>
        public void SelectVisibility(int n)
        {
            // n counts visible rows only. With rows A hidden, B and C, SelectVisibility(1) picks C
            // and sets SelectedIndex 2; an n past the visible rows does nothing.
            var row = list.Children.Cast<UIElement>().Where(x => x.Visibility == Visibility.Visible).ElementAtOrDefault(n);
            if (row != null)
                SelectedIndex = list.Children.IndexOf(row);
        }

        public void SetIsOpenScrollViewer(ScrollViewer sv)
        {
            popupX = new PopupX(popup, sv, scroll);
        }

        private string GetText(object item) => Property(item, DisplayName)?.ToString() ?? "";

        private object GetValue(object item) => Property(item, DisplayValue);

        private static object Property(object item, string name)
        {
            // A null item or an empty member name returns the item itself, so plain strings
            // display as they are. Otherwise a public property is tried before a public field, and
            // an unknown name yields null, which shows as empty text.
            if (item == null || string.IsNullOrEmpty(name)) return item;
            return item.GetType().GetProperty(name)?.GetValue(item) ?? item.GetType().GetField(name)?.GetValue(item);
        }
    }
}
