/*
 * Handles the shutdown dialog for a cloud phone. One command with an integer argument sets Result
 * and the DialogResult of the window that hosts the view. Argument 0 only closes. Argument 1 also
 * sends a downline request for the phone's id. Any other value cancels with a null result.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using ZalveLix.Business;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone;

/// <summary>
/// 云机关机窗口viewmodel
/// </summary>
public class CloudStreamWindowCloseViewModel : ViewModelBase
{
    public RelayCommand<int> CloseCommand { get; set; }

    #region 属性
    System.Windows.Window Window => Views.VDialogPageView.Get(View);

    /// <summary>
    /// 选择结果：仅关闭窗口 false，下机 true，取消 null
    /// </summary>
    public bool? Result { get; private set; }
    #endregion

    public CloudStreamWindowCloseViewModel(CloudPhoneModel phoneObj)
    {
        CloseCommand = new RelayCommand<int>(async x =>
        {
            if (x == 0)
            {
                Window.DialogResult = Result = false;
            }
            else if (x == 1)
            {
                Window.DialogResult = Result = true;
                // The request is sent after DialogResult is set, which in WPF ends a modal dialog.
                await Http.GetAsync($"{ApiUri.DownlineTime}?userCardId={phoneObj.id}", V.AuthorizationHeader);
            }
            else
            {
                Window.DialogResult = null;
                Window.Close();
            }
        });
    }
}
