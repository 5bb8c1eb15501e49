/*
 * Backs the dialog shown when a cloud phone's paid time runs out, offering either renewal or
 * dismissal.
 */
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using ZalveLix.Business;
using ZalveLix.Models;
using ZalveLix.Views;

namespace ZalveLix.ViewModels.CloudPhone;

public class CloudPhoneTimeExpiredViewModel : ViewModelBase
{
    private Window Window => VDialogPageView.Get(View);

    #region 命令

    /// <summary>
    /// 续费
    /// </summary>
    public RelayCommand TimeExpiredCommand { get; set; }

    /// <summary>
    /// 放弃续费
    /// </summary>
    public RelayCommand CloseWindowCommand { get; set; }

    #endregion


    /// <param name="phoneObj">续费到期当前云机</param>
    public CloudPhoneTimeExpiredViewModel(CloudPhoneModel phoneObj)
    {
        TimeExpiredCommand = new(async () =>
        {
            // Setting this to 1 makes BuyViewModel.Loaded open the renewal tab, so it must be set
            // before navigating.
            BuyViewModel.ToPage = 1;
            V.MainWindow.VM.ToBuy();
            Window.Close();
            // This request is sent only after the dialog closes, carrying the phone's id, and its
            // result is not used.
            await Http.GetAsync($"{ApiUri.DownlineTime}?userCardId={phoneObj.id}", V.AuthorizationHeader);
        });

        CloseWindowCommand = new(() =>
        {
            Window.Close();
        });
    }
}
