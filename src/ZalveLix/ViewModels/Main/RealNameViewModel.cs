/*
 * Shows the user's identity details, masked, and submits them for real-name verification; editing
 * is disabled once the account is verified.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using ZalveLix.Business;
using ZalveLix.Models;
using ZalveLix.Pages.User;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.Main;

public class RealNameViewModel : ViewModelBase
{
    private string cardNumber = "";
    private string name = "";
    private bool isEnabled = true;

    public string CardNumber
    {
        get => cardNumber;
        set => SetProperty(ref cardNumber, value);
    }

    public string Name
    {
        get => name;
        set => SetProperty(ref name, value);
    }

    public bool IsEnabled
    {
        get => isEnabled;
        set => SetProperty(ref isEnabled, value);
    }

    public void Close() => VDialogPageView.Get(View)?.Close();

    public async void Loaded()
    {
        string url = ApiUri.UserInfo;
        var result = await Http.GetAsync<ApiResult<PersonalInfoModel>>(url, V.AuthorizationHeader);
        var model = result.As();
        if (model == null) return;
        IsEnabled = !model.identityVerification;
        // The pattern keeps the first 3 and last 4 of each 11-digit run, so 12345678901 becomes
        // 123****8901; the name gets the same pass, which only alters text containing such a run.
        CardNumber = Regex.Replace(model.IdentityCode ?? "", @"(\d{3})\d{4}(\d{4})", "$1****$2");
        Name = Regex.Replace(model.IdentityName ?? "", @"(\d{3})\d{4}(\d{4})", "$1****$2");
    }

    public async void Verify()
    {
        // Both fields are sent as Base64 of their UTF-8 bytes; the dialog closes only when the
        // result reports success.
        var result = await VLogic.IdentityVerification(Convert.ToBase64String(Encoding.UTF8.GetBytes(CardNumber)), Convert.ToBase64String(Encoding.UTF8.GetBytes(Name)));
        VToastViewModel.Show(result?.msg ?? "");

        if (result is {IsSuccess: true}) Close();
    }
}
