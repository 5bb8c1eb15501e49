/*
 * Shows one service-use record and keeps the record's IsChecked equal to its checkbox.
 */
using System;
using System.Windows.Controls;
using ZalveLix.Models;

namespace ZalveLix.Pages.Vas
{
    /// <summary>
    /// VasRecordListItem.xaml 的交互逻辑
    /// </summary>
    public partial class VasRecordListItem : UserControl
    {
        public AddedValueServiceRecordModel model;
        public VasRecordListItem(AddedValueServiceRecordModel _model)
        {
            InitializeComponent();
            DataContext = model = _model;
        }
        /// <summary>
        /// Receives the new checked state after the model is updated, so a listener can count
        /// selected records.
        /// </summary>
        public Action<bool> IsCheckedAction { set; get; }
        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            model.IsChecked = true;
            IsCheckedAction?.Invoke(true);

        }

        private void CheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            model.IsChecked = false;
            IsCheckedAction?.Invoke(false);
        }
    }
}
