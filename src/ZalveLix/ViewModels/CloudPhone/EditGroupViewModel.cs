/*
 * Backs a dialog that either creates a monitor group or renames an existing one, depending on
 * whether Group was set before the dialog opened. Ok checks the name, calls the matching VLogic
 * operation, and on success writes the result into Group, marks the dialog result true and closes
 * it. On failure it shows a toast over the dialog instead.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using WatsonWebsocket;
using System.Windows.Controls;
using ZalveLix.Models;
using System.Windows.Input;
using ZalveLix.ViewModels;
using Microsoft.Web.WebView2.Core;
using ZalveLix.Views;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class EditGroupViewModel : ViewModelBase
    {
        /// <summary>
        /// Null means create mode; after a successful add it holds the new group so the opener can
        /// read its id and name.
        /// </summary>
        public MultiWinMonitorGroupViewModel Group { get; set; }


        [ObservableProperty]
        string title;


        [ObservableProperty]
        string name = "";

        public void PreviewTextInput(TextCompositionEventArgs e)
        {
            
        }
        public void PreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Marking Space handled keeps it out of the bound text box, so spaces cannot be
                // typed into the name.
                e.Handled = true;
                return;
            }
        }

        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }
        public async void Ok()
        {

            // Empty or whitespace-only names stop here, before any server call.
            if (string.IsNullOrWhiteSpace(this.Name.Trim()))
            {
                VToastViewModel.Show("请填写名称");
                return;
            }
            ApiResult ret;
            if (Group == null)
            {
                 ret = await VLogic.AddMultiWindowMonitorGroupOp(Name);
                if (ret?.IsSuccess == true)
                {
                    // The new group's id is read from the response's data field.
                    var grupId = ret.As<int>("data");
                    this.Group = new MultiWinMonitorGroupViewModel { GroupId = grupId, GroupName = Name };
                }
            }
            else
            {
                 ret = await VLogic.UpdateMultiWindowMonitorGroupOp(Group.GroupId, Name);
                if (ret?.IsSuccess == true) this.Group.GroupName = Name;
            }

            if (ret?.IsSuccess == true)
            {
                var view = VDialogPageView.Get(View);
                // DialogResult is set before closing so the opener sees a true result.
                view.DialogResult = true;
                this.Close();
                WindowViews.VToastBox.ShowSuccess(ret.msg ?? "操作成功");
            }
            else
            {
                WindowViews.VToastBox.Show(VDialogPageView.Get(View), ret?.msg ?? "操作失败", 60, 170);
            }
        }
    }
}
