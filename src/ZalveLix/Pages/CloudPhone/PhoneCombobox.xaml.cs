/*
 * Implements a multi-select dropdown of cloud phones: each CloudPhoneModel becomes a row in xsp
 * with a checkbox, a name and a days-left text, and the rows are shown in the popup xpopup.
 * Clicking a row toggles its checkbox. A selection only counts once OK is pressed: OK stores the
 * checked rows in CurrentSelecteds, writes the count into xtxt and raises OkSelected with the
 * chosen models. Reopening the popup resets every checkbox to that stored selection, so changes
 * closed with Cancel are discarded. ItemSource replaces all rows, while Add appends rows to the
 * existing list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Models;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>
    /// PhoneCombobox.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneCombobox : UserControl
    {
        private PopupX PopupX;
        /// <summary>
        /// Rows confirmed by the last OK, matched by reference against xsp.Children when the popup
        /// opens. Rows removed by DataBind stay in this list but no longer match any child.
        /// </summary>
        private List<StackPanel> CurrentSelecteds = new List<StackPanel>();
        public event EventHandler<ScrollChangedEventArgs> ScrollChanged;
        /// <summary>
        /// Carries the number of checked rows and their models, in xsp order.
        /// </summary>
        public event EventHandler<(int selecteds, List<CloudPhoneModel> selectedPhones)> OkSelected;
        private List<CloudPhoneModel> itemSource;

        public IEnumerable<CloudPhoneModel> ItemSource
        {
            get => itemSource;
            set
            {
                // A null value is ignored, so the current rows stay in place.
                if (value == null)
                    return;

                // Copied into a List so that Add can append to the same collection later.
                this.itemSource = value.ToList();
                this.DataBind();
            }
        }

        public PhoneCombobox()
        {
            InitializeComponent();
            Loaded += PhoneCombobox_Loaded;
        }

        void PhoneCombobox_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void SetIsOpenScrollViewer(ScrollViewer sv)
        {
            // Must be called before PopupX is available.
            PopupX = new PopupX(xpopup, sv, xsv);
        }

        /// <summary>
        /// 显示下拉框
        /// </summary>
        private void xtxt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Resets every checkbox to the last confirmed selection, so edits made before a Cancel
            // do not reappear.
            foreach (StackPanel item in this.xsp.Children)
            {
                StackPanel sp = CurrentSelecteds.FirstOrDefault(x => x == item);
                CheckBox chk = item.Children[0] as CheckBox;
                if (sp != null)
                {
                    if (!chk.IsChecked.Value)
                        chk.IsChecked = true;
                }
                else
                    chk.IsChecked = false;
            }

            this.xtrigger.Icon = "\ue80b";
            this.xpopup.IsOpen = true;
        }

        private void DataBind()
        {
            // Clears the old rows before rebuilding. An empty source leaves the list empty.
            this.xsp.Children.Clear();
            this.xsp.DataContext = itemSource;

            if (ItemSource == null || ItemSource.Count() == 0)
                return;

            foreach (var item in ItemSource)
            {
                StackPanel sp = new StackPanel();
                sp.MouseLeftButtonDown += Sp_MouseLeftButtonDown;
                sp.DataContext = item;
                sp.Orientation = Orientation.Horizontal;
                sp.Style = UIExtension.StyleResource(this, "StackPanelStyle");

                CheckBox chk = new CheckBox();
                chk.Style = UIExtension.StyleResource(this, "CheckBoxStyle");
                // Disabled, so the checkbox is changed only in code, through the row's mouse
                // handler.
                chk.IsEnabled = false;
     
                chk.Unchecked += Chk_Unchecked;
                chk.Checked += Chk_Checked;

                sp.Children.Add(chk);

                TextBlock tbxNAme = new TextBlock();
                tbxNAme.Text = item.diskName;
                tbxNAme.Style = UIExtension.StyleResource(this, "PhoneNameTextBlockStyle1");
                sp.Children.Add(tbxNAme);

                TextBlock tbxExceptTime = new TextBlock();
                // Expired items show the name with a suffix. Otherwise, validTime/1440 is rounded
                // up with a minimum of 1: 3000 gives 2 remainder 120, so 3; 1440 gives 1; 500
                // gives 0, shown as 1.
                tbxExceptTime.Text = item.overdue? item.diskName+" (已过期)": $"(剩{(item.validTime/1440 == 0 ? 1 : item.validTime%1440 >0 ? item.validTime / 1440 + 1 : item.validTime / 1440)}天)";
                tbxExceptTime.Style = UIExtension.StyleResource(this, "PhoneNameTextBlockStyle2");
                sp.Children.Add(tbxExceptTime);

                this.xsp.Children.Add(sp);
            }
        }

        public void Add(IEnumerable<CloudPhoneModel> list)
        {
            // Null or empty input changes nothing.
            if (list == null || list.Count() == 0)
                return;
            if (itemSource == null)
                itemSource = new List<CloudPhoneModel>(); 
            foreach (var item in list)
            {
                StackPanel sp = new StackPanel();
                sp.MouseLeftButtonDown += Sp_MouseLeftButtonDown;
                sp.DataContext = item;
                sp.Orientation = Orientation.Horizontal;
                sp.Style = UIExtension.StyleResource(this, "StackPanelStyle");

                CheckBox chk = new CheckBox();
                chk.Style = UIExtension.StyleResource(this, "CheckBoxStyle");
                chk.IsEnabled = false;
                chk.Unchecked += Chk_Unchecked;
                chk.Checked += Chk_Checked;

                sp.Children.Add(chk);

                TextBlock tbxNAme = new TextBlock();
                tbxNAme.Text = item.diskName;
                tbxNAme.Style = UIExtension.StyleResource(this, "PhoneNameTextBlockStyle1");
                sp.Children.Add(tbxNAme);

                TextBlock tbxExceptTime = new TextBlock();
                // Unlike DataBind, takes its text from exceptTimeStr2 rather than computing it.
                tbxExceptTime.Text = item.exceptTimeStr2;
                tbxExceptTime.Style = UIExtension.StyleResource(this, "PhoneNameTextBlockStyle2");
                sp.Children.Add(tbxExceptTime);

                this.xsp.Children.Add(sp);
                // Kept in step with the rows, so itemSource matches xsp.Children order.
                itemSource.Add(item);
            }

            this.xsp.DataContext = itemSource;
        }

        /// <summary>
        /// Mirrors the check state into the Tag of the name TextBlock. This depends on each row
        /// holding the checkbox at index 0 and the name at index 1.
        /// </summary>
        private void Chk_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            (((chk.Parent as StackPanel).Children[1]) as TextBlock).Tag = chk.IsChecked.Value ? "1" : "0";
        }

        private void Chk_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            (((chk.Parent as StackPanel).Children[1]) as TextBlock).Tag = chk.IsChecked.Value ? "1" : "0";

            // Counts checked rows after this one was cleared. If none remain, the box is checked
            // again, so at least one row always stays checked.
            int selecteds = 0;
            foreach (StackPanel item in this.xsp.Children)
            {
                if ((item.Children[0] as CheckBox).IsChecked.Value)
                    selecteds++;
            }

            if (selecteds == 0)
                chk.IsChecked = true;

        }

        private void Sp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StackPanel sp = sender as StackPanel;
            CheckBox chk = sp.Children[0] as CheckBox;
            // Setting IsChecked raises Checked or Unchecked. That handler may undo the change when
            // this is the last checked row, which is why the Tag is read from the final state
            // afterwards.
            chk.IsChecked = !chk.IsChecked.Value;

            (((sp).Children[1]) as TextBlock).Tag = chk.IsChecked.Value ? "1" : "0";
        }

        private void xsv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged is forwarded only when V.IsBootomScrollView returns true for xsv.
            if (V.IsBootomScrollView(this.xsv))
                ScrollChanged?.Invoke(this, e);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            int selecteds = 0;
            var list = new List<CloudPhoneModel>();
            // The confirmed selection is rebuilt from scratch on every OK.
            CurrentSelecteds.Clear();
            foreach (StackPanel item in this.xsp.Children)
            { 
                if ((item.Children[0] as CheckBox).IsChecked.Value)
                {
                    list.Add((CloudPhoneModel)item.DataContext);
                    CurrentSelecteds.Add(item);
                    selecteds++;
                }
            }

            // Shows the count followed by the unit 台, for example "3台".
            this.xtxt.Text = $"{selecteds}台";
            this.xpopup.IsOpen = false;
            OkSelected?.Invoke(this, (selecteds, list)); 
        }

        private void btnCacel_Click(object sender, RoutedEventArgs e)
        {
            this.xpopup.IsOpen = false;
        }

        private void xpopup_Closed(object sender, EventArgs e)
        {
            // Restores the trigger icon swapped when the popup opened.
            xtrigger.Icon = "\ue80c";
        }

        public bool SelectedPhoneName(long phoneId)
        {
            foreach (StackPanel item in this.xsp.Children)
            {
                if ((item.DataContext as CloudPhoneModel).id == phoneId)
                {
                    // Toggles rather than sets the row, so an already checked row is cleared
                    // unless it is the only one. The OK step then confirms and raises OkSelected.
                    // Both handlers ignore their null arguments.
                    Sp_MouseLeftButtonDown(item, null);
                    btnOk_Click(null, null);

                    return true;
                }
            }
           
            // Returns false when no row carries that id. In that case nothing is changed.
            return false;
        }
    }
}
