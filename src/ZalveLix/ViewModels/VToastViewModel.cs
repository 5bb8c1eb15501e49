/*
 * Shows short-lived toast messages. Each static Show overload builds a VToastView and gives it a
 * new view model whose background defaults to #29292B and whose inlines hold the text runs. It
 * then shows the toast through VDialogPageView, waits ms milliseconds and closes it. The overloads
 * are async void, so callers get control back at the delay and the toast closes on its own.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading.Tasks;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Views;

namespace ZalveLix.ViewModels
{
    /// <summary>
    /// vmedia彩蛋
    /// </summary>
    public class VToastViewModel : ViewModelBase
    {
        /// <summary>
        /// The collection is observable so the view can bind to it; the static Show methods fill it
        /// directly before the view model becomes the DataContext.
        /// </summary>
        private ObservableCollection<Inline> inlines = new();
        public ObservableCollection<Inline> Inlines {
            get => inlines;
            set => SetProperty(ref inlines, value);
        }
        

        private Brush background = "#29292B".Brush();
        public Brush Background {
            get => background;
            set => SetProperty(ref background, value);
        }
        

        /// <summary> 展示一个带动画的toast
        /// 
        /// </summary>
        /// <param name="owner">id归属窗口，其它窗口见不到它</param>
        /// <param name="content">文本</param>
        /// <param name="foreground">前景色</param>
        /// <param name="background">背景</param>
        /// <param name="fontSize">文本大小</param>
        /// <param name="ms">显示时长，默认2秒</param>
        public static async void Show(Window owner, string content, Brush? foreground = null, Brush? background = null, double fontSize = 14, int ms = 2000)
        {
            VToastView vToastView = new VToastView();
            // The initializer writes the private field and skips SetProperty; no change
            // notification is needed because nothing is bound yet.
            VToastViewModel vm = new VToastViewModel()
            {
                background = background ?? "#29292B".Brush(),
            };
            vm.inlines.Add(new Run(content)
            {
                Foreground = foreground ?? Brushes.White,
                FontSize = fontSize
            });
            // DataContext is set only after the run has been added, so the view binds to the
            // already filled collection.
            vToastView.DataContext = vm;
            VDialogPageView.Show(owner, vToastView);
            // With the default ms of 2000 the toast stays for two seconds; when Show is called on
            // the UI thread, the code after the delay resumes there to close the window.
            await Task.Delay(ms);
            // Get looks the toast up again by its view; if it returns null, nothing is closed.
            VDialogPageView.Get(vToastView)?.Close();

        }

        /// <summary> 展示一个带动画的toast
        /// 
        /// </summary>
        /// <param name="content">文本</param>
        /// <param name="foreground">前景色</param>
        /// <param name="background">背景</param>
        /// <param name="fontSize">文本大小</param>
        /// <param name="ms">显示时长，默认2秒</param>
        public static async void Show(string content, Brush? foreground = null, Brush? background = null, double fontSize = 14, int ms = 2000)
        {
            VToastView vToastView = new VToastView();
            VToastViewModel vm = new VToastViewModel()
            {
                background = background ?? "#29292B".Brush(),
            };
            vm.inlines.Add(new Run(content)
            {
                Foreground = foreground ?? Brushes.White,
                FontSize = fontSize
            });
            vToastView.DataContext = vm;
            // Unlike the first overload, no owner is passed here.
            VDialogPageView.Show(vToastView);
            await Task.Delay(ms);
            VDialogPageView.Get(vToastView)?.Close();

        }

        /// <summary>
        /// Runs are added as given, so their foreground and size come from the caller; this
        /// overload has no fontSize parameter.
        /// </summary>
        public static async void Show(IEnumerable<Run> runs, Brush? background = null, int ms = 2000)
        {
            VToastView vToastView = new VToastView();
            VToastViewModel vm = new VToastViewModel()
            {
                background = background ?? "#29292B".Brush(),
            };
            foreach (Run run in runs)
            {
                vm.inlines.Add(run);
            }
            vToastView.DataContext = vm;
            VDialogPageView.Show(vToastView);
            await Task.Delay(ms);
            VDialogPageView.Get(vToastView)?.Close();
        }

    }
}
