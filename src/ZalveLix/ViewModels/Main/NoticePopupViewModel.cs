/*
 * Drives a notice dialog that shows a notice's HTML in the view's web control. Loaded displays the
 * first notice. Display sets the title and notice type, blanks the web control, waits one second,
 * then loads the HTML. ToPage acts on the stored type and then calls Close. When IsTips is set,
 * Close saves NoticePopupNotTips in settings before closing the hosting window. The newest
 * instance is kept in the static Self.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.ViewModels;
using ZalveLix.Views;
using ZalveLix.Views.Main;

namespace ZalveLix.ViewModels.Main
{
    public partial class NoticePopupViewModel : ViewModelBase
    {
        int noticeType;
        public static NoticePopupViewModel Self { get; set; }
        [ObservableProperty]
        private string popupContent;
        [ObservableProperty]
        private string title;
        [ObservableProperty]
        private bool isTips;
        public ObservableCollection<NoticePopupModel> Model { get; set; } = new();
        /// <summary>
        /// The hosting window is looked up from View on each access, so View must be set before
        /// Close runs.
        /// </summary>
        private System.Windows.Window Window => VDialogPageView.Get(View);
        public NoticePopupViewModel(IEnumerable<NoticePopupModel> m)
        {
            Self = this;
            Model = m.AddRange();
        }

        public async void Loaded()
        {
            if (Model.Any())
            {
                await Display(Model.First());
            }
        }

        public void Close()
        {
            if (IsTips)
            {
                var settings = ZalveLix.Foundation.VSettings.Get();
                settings.NoticePopupNotTips = true;
                settings.Save();
            }
            Window.Close();
        }

        public void ToPage() 
        {
            // Type 2 opens customer service with the user's token, and types 3 and 4 both go to
            // messages. Any other type just closes the dialog.
            switch (noticeType)
            {
                case 2:
                    ZalveLix.Foundation.WindowsShell.Start(ApiUri.ApiCombine("h5/customer-service?autoopen=true&token=" + V.User.token) ?? "");
                    break;
                case 3:
                    V.MainWindow.VM.ToMessage();
                    break;
                case 4:
                    V.MainWindow.VM.ToMessage();
                    break;
            }
            Close();
        }

        public async Task Display(NoticePopupModel model)
        {
            if (model == null)
            {
                return;
            }
            Title = model.title;
            noticeType = model.noticeType;

            ((Views.Main.NoticePopupView)View).wv2.Source = new Uri("about:blank");
            await Task.Delay(1000);

            ((Views.Main.NoticePopupView)View).wv2.NavigateToHtml(model.popupContent ?? "");
        }
    }
}
