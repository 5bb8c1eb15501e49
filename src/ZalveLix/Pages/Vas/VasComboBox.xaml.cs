/*
 * Drop-down style selector built from a popup of radio buttons, one per VasComboBoxItem. Clicking
 * the border opens the popup. Checking a button copies the item's texts and badge colour into the
 * header, closes the popup and raises Checked. Items replaces the buttons, Add appends to them,
 * and Selected reads or sets the checked index. ScrollChanged is raised only when
 * V.IsBootomScrollView(sv) is true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;

namespace ZalveLix.Pages.Vas
{
    /// <summary>
    /// VasComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class VasComboBox : UserControl
    {
        public VasComboBox()
        {
            InitializeComponent();
            Loaded += VasComboBox_Loaded;
        }

        private void VasComboBox_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public event EventHandler<VasComboBoxItem> Checked;
        /// <summary>
        /// Shared handler for every generated button, reading the item from the button's
        /// DataContext. The badge is hidden when the disk name is "全部". The popup is closed before
        /// Checked is raised, so subscribers see it closed.
        /// </summary>
        private void Rdo_Checked(object sender, RoutedEventArgs e)
        {
            var data = (sender as RadioButton).DataContext as VasComboBoxItem;
            xvipType.Text = data.VipType;
            xdiskName.Text = data.DiskName;
            xtimeString.Text = data.TimeString;
            xbdvipType.Background = data.BdVipTypeColor;
            if (xdiskName.Text == "全部")
                xbdvipType.Visibility = Visibility.Collapsed;
            else
                xbdvipType.Visibility = Visibility.Visible;
            xPopup.IsOpen = false;
            Checked?.Invoke(this, data);
        }

        /// <summary>
        /// Switches the icon glyph and border colour to the open look; xPopup_Closed restores both
        /// however the popup closes.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            xicon.Icon = "\ue80b";
            bdRoot.BorderBrush = "#3666F2".Brush();
            xPopup.IsOpen = true;
        }

        /// <summary>
        /// Returns the position of the first checked button, or -1 when there are no buttons or
        /// none is checked; with three buttons and the third checked, it returns 2.
        /// </summary>
        int GetIndex()
        {
            if (spRdos.Children.Count == 0) return -1;
            int idx = 0;
            foreach (var r in spRdos.Children)
            {
                if ((r as RadioButton).IsChecked.Value)
                {
                    return idx;
                }
                idx++;
            }
            return -1;
        }

        /// <summary>
        /// Negative or out-of-range indexes are ignored without error. A valid index checks that
        /// button, which fires Rdo_Checked and raises Checked.
        /// </summary>
        void SetIndex(int idx)
        {
            if (spRdos.Children.Count == 0 || idx > spRdos.Children.Count - 1 || idx < 0) return;
            (spRdos.Children[idx] as RadioButton).IsChecked = true;
        }

        public int Selected
        {
            get
            {
                return GetIndex();
            }
            set
            {
                SetIndex(value);
            }
        }

        List<VasComboBoxItem> _Items;
        /// <summary>
        /// A non-empty list replaces all buttons, while a null or empty list leaves the existing
        /// buttons in place but is still stored. The list is kept by reference, so later Add calls
        /// append to the caller's list.
        /// </summary>
        public List<VasComboBoxItem> Items
        {
            get { return _Items; }
            set
            {
                if (value != null && value.Count > 0)
                {
                    spRdos.Children.Clear();
                    foreach (var item in value)
                    {
                        RadioButton rdo = new RadioButton();
                        rdo.DataContext = item;
                        rdo.Style = this.StyleResource("rdoPhoneStyle");
                        rdo.Checked += Rdo_Checked;
                        spRdos.Children.Add(rdo);
                    }
                }
                _Items = value;
            }
        }

        /// <summary>
        /// When no list has been set yet, this clears any buttons and starts a new list; otherwise
        /// it appends after the existing buttons. Adding checks no button.
        /// </summary>
        public void Add(List<VasComboBoxItem> list)
        {
            if (_Items == null)
            {
                spRdos.Children.Clear();
                _Items = new List<VasComboBoxItem>();
            }

            foreach (var item in list)
            {
                RadioButton rdo = new RadioButton();
                rdo.DataContext = item;
                rdo.Style = this.StyleResource("rdoPhoneStyle");
                rdo.Checked += Rdo_Checked;
                spRdos.Children.Add(rdo);
                _Items.Add(item);
            }
        }

        private void xPopup_Closed(object sender, EventArgs e)
        {
            bdRoot.BorderBrush = "#E9E9E9".Brush();
            xicon.Icon = "\ue80c";
        }

        /// <summary>
        /// 滚动事件
        /// </summary>
        public event EventHandler<ScrollChangedEventArgs> ScrollChanged;
        private void sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (V.IsBootomScrollView(sv))
                ScrollChanged?.Invoke(this, e);
        }
    }

    public class VasComboBoxItem
    {
        public string DiskName { get; set; }
        public string TimeString { get; set; }
        public string VipType { get; set; }
        /// <summary>
        /// Maps VipType to a badge brush: the "星空" value gets a pink-to-red gradient at 10%
        /// opacity, and any unlisted value, including null, falls back to dark grey.
        /// </summary>
        public Brush BdVipTypeColor
        {
            get
            {
                if (VipType == "星动")
                    return "#EAF2FF".Brush();
                if (VipType == "星曜")
                    return "#F5EBFF".Brush();
                if (VipType == "唔即")
                    return "#FFEFDA".Brush();
                if (VipType == "星空")
                {
                    return new LinearGradientBrush("#FB97BE".Color(), "#E12A66".Color(), 100)
                    {
                        Opacity = 0.1
                    };
                }
                return "#4C454E".Brush();
            }
        }

        /// <summary>
        /// VasComboBox itself never reads this; it travels with the item to Checked subscribers.
        /// </summary>
        public CloudPhoneModel PhoneObj { get; set; }
        public VasComboBoxItem()
        {
        }
    }
}
