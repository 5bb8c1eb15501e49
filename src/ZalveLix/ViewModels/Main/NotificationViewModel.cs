/*
 * Pages through a list of notices one at a time. Each notice's HTML goes to the view through
 * LoadHtml, and the shown item is marked IsChecked. The view supplies LoadHtml and CloseView, and
 * each call is skipped when its delegate is null. Next and Previous wrap around the list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.ViewModels.Main
{
    /// <summary>
    /// 通知界面
    /// </summary>
    public partial class NotificationViewModel : ViewModelBase
    {
        int index = 0;
        [ObservableProperty]
        private NoticePopupItemViewModel model;

        [ObservableProperty]
        private System.Collections.ObjectModel.ObservableCollection<NoticePopupItemViewModel> models;

        public NotificationViewModel([NotNull]List<NoticePopupItemViewModel> list)
        {
            // First throws on an empty list, so at least one notice is required. The index starts
            // at 0 to match.
            model = list.First();
            models = list.AsEnumerable().AddRange().ToObservableCollection();

        }

        public Action<string> LoadHtml { get; internal set; }

        public Action CloseView { get; internal set; }

        public void Loaded()
        {
            Model.IsChecked = true;
            LoadHtml?.Invoke(Model.Notice.newPopupContent ?? string.Empty);
        }

        public void Close()
        {
            CloseView?.Invoke();
        }

        public void Next()
        {
            Model.IsChecked = false;
            // With 3 items, index 2 wraps to 0.
            index = (index + 1) % Models.Count;
            Model = Models[index];
            Model.IsChecked = true;
            LoadHtml?.Invoke(Model.Notice.newPopupContent ?? string.Empty);
        }

        public void Previous()
        {
            Model.IsChecked = false;

            // Adding Count before the modulo keeps the index non-negative: with 3 items, index 0
            // becomes (0-1+3)%3 = 2.
            index = (index - 1 + Models.Count) % Models.Count;
            Model = Models[index];
            Model.IsChecked = true;
            LoadHtml?.Invoke(Model.Notice.newPopupContent ?? string.Empty);

        }
    }
}
