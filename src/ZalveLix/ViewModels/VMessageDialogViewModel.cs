/*
 * Backs a modal message dialog and offers static helpers that build and show it. Each helper fills
 * a new view model and wraps the plain content in one Run with foreground #333333 and size 16. It
 * then creates a VMessageDialogView around that view model, sets the owner and blocks in
 * ShowDialog. Ok and Close set the window's DialogResult to true or false and close it, and that
 * result is what ShowDialog hands back to the caller. HasCancelButton, IsNotTipsShow and
 * IsRedTipsShow choose which extra parts the view shows, and overloads without an owner use
 * V.MainWindow.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Views;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;

namespace ZalveLix.ViewModels
{
    /// <summary>
    /// 消息对话窗.ViewModel
    /// </summary>
    public partial class VMessageDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// 标题
        /// </summary>
        [ObservableProperty]
        private string title;

        /// <summary>
        /// 确定按钮文字
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string okBtnText = "确定";

        /// <summary>
        /// 内容段落们
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private List<Inline> inLines = new();

        /// <summary>
        /// 未来不再提示按钮
        /// </summary>
        [ObservableProperty]
        private bool isNotTipsShow;

        /// <summary>
        /// 未来不再提示的选择
        /// </summary>
        [ObservableProperty]
        private bool isNotTips;

        /// <summary>
        /// 显示取消按钮
        /// </summary>
        [ObservableProperty]
        private bool hasCancelButton = true;

        /// <summary>
        /// 显示红色bold提示
        /// </summary>
        [ObservableProperty]
        private bool isRedTipsShow;

        /// <summary>
        /// 红色bold提示内容
        /// </summary>
        [ObservableProperty]
        private string? redTipsContent;

        /// <summary>
        /// 关闭对话框
        /// </summary>
        public void Close()
        {
            // Nothing happens unless View is a Window; setting DialogResult needs that window to
            // have been opened with ShowDialog, as every helper here does, otherwise WPF throws
            // InvalidOperationException.
            if (this.View is Window window)
            {
                // false becomes the caller's ShowDialog result, so a dismissal can be told apart
                // from a confirmation.
                window.DialogResult = false;
                window.Close();
            }
        }

        /// <summary>
        /// 确认对话
        /// </summary>
        public void Ok()
        {
            if (this.View is Window window)
            {
                // true becomes the value returned by ShowDialog, marking that the user confirmed.
                window.DialogResult = true;
                window.Close();
            }
        }

        /// <summary>
        /// 弹窗对话框
        /// </summary>
        /// <param name="title">标题文字</param>
        /// <param name="content">内容</param>
        /// <param name="okBtnText">确定按钮文字</param>
        /// <returns>是否点击确认，还是关闭窗体</returns>
        public static bool? ShowDialog(Window owner, string title, string content, string okBtnText)
        {
            // 加载viewModel数据和View
            VMessageDialogViewModel messageDialogViewModel = new()
            {
                Title = title,
                OkBtnText = okBtnText
            };
            // Capacity is 1 because the content is always a single Run; the same styling steps
            // repeat in each helper that takes a content string.
            var lines = new List<Inline>(1);
            var run = new Run(content);
            run.Foreground = "#333333".Brush();
            run.FontSize = 16;
            lines.Add(run);
            messageDialogViewModel.InLines = lines;
            // The view receives the view model through its constructor; the owner set next keeps
            // the modal dialog tied to and above that window.
            VMessageDialogView vMessageDialogView = new(messageDialogViewModel);
            vMessageDialogView.Owner = owner;

            // 返回对话结果
            return vMessageDialogView.ShowDialog();
        }

        /// <summary>
        /// 弹窗对话框
        /// </summary>
        /// <param name="title">标题文字</param>
        /// <param name="content">内容</param>
        /// <param name="okBtnText">确定按钮文字</param>
        /// <returns>是否点击确认，还是关闭窗体</returns>
        public static bool? ShowDialogNoCancel(Window owner, string title, string content, string okBtnText = "确定")
        {
            // 加载viewModel数据和View
            VMessageDialogViewModel messageDialogViewModel = new()
            {
                Title = title,
                OkBtnText = okBtnText,
                HasCancelButton = false
            };
            // Same as the plain helper except that HasCancelButton is false, so only the confirm
            // button is offered; a dialog closed without Ok still returns false.
            var lines = new List<Inline>(1);

            var run = new Run(content);
            run.Foreground = "#333333".Brush();
            run.FontSize = 16;
            lines.Add(run);
            messageDialogViewModel.InLines = lines;
            VMessageDialogView vMessageDialogView = new(messageDialogViewModel);
            vMessageDialogView.Owner = owner;

            // 返回对话结果
            return vMessageDialogView.ShowDialog();
        }

        /// <summary>
        /// 弹窗对话框
        /// </summary>
        /// <param name="title">标题文字</param>
        /// <param name="content">内容</param>
        /// <returns>是否点击确认，还是关闭窗体</returns>
        public static bool? ShowDialog(Window owner, string title, string content)
        {
            // 加载viewModel数据和View
            VMessageDialogViewModel messageDialogViewModel = new()
            {
                Title = title,
            };
            // OkBtnText keeps its default text and HasCancelButton stays true, so both buttons are
            // shown.
            var lines = new List<Inline>(1);
            var run = new Run(content);
            run.Foreground = "#333333".Brush();
            run.FontSize = 16;
            lines.Add(run);
            messageDialogViewModel.InLines = lines;
            VMessageDialogView vMessageDialogView = new(messageDialogViewModel);
            vMessageDialogView.Owner = owner;

            // 返回对话结果
            return vMessageDialogView.ShowDialog();
        }

        /// <summary>
        /// 弹窗对话框
        /// </summary>
        /// <param name="title">标题文字</param>
        /// <param name="content">内容</param>
        /// <returns>是否点击确认，还是关闭窗体</returns>
        public static (bool IsNotTips, bool? DialogResult) ShowDialogForNotTipsShow(Window owner, string title, string content)
        {
            // 加载viewModel数据和View
            VMessageDialogViewModel messageDialogViewModel = new()
            {
                Title = title,
            };
            var lines = new List<Inline>(1);
            var run = new Run(content);
            run.Foreground = "#333333".Brush();
            run.FontSize = 16;
            lines.Add(run);
            messageDialogViewModel.InLines = lines;

            // Turns on the not-again option; the user's choice is read back from IsNotTips once
            // the dialog has closed.
            messageDialogViewModel.IsNotTipsShow = true;

            VMessageDialogView vMessageDialogView = new(messageDialogViewModel);
            vMessageDialogView.Owner = owner;

            // 返回对话结果
            var dialogResult = vMessageDialogView.ShowDialog();
            // IsNotTips is read after ShowDialog returns, from the same view model instance, and
            // is returned whatever the dialog result was; for example, ticking the option and
            // leaving through Close gives (true, false).
            return (messageDialogViewModel.IsNotTips, dialogResult);
        }

        /// <summary>
        /// 弹窗对话框
        /// </summary>
        /// <param name="title">标题文字</param>
        /// <param name="content">内容</param>
        /// <returns>是否点击确认，还是关闭窗体</returns>
        public static bool? ShowDialogForRedTipsShow(Window owner, string title, string content,string tips)
        {
            // 加载viewModel数据和View
            VMessageDialogViewModel messageDialogViewModel = new()
            {
                Title = title,
            };
            var lines = new List<Inline>(1);
            var run = new Run(content);
            run.Foreground = "#333333".Brush();
            run.FontSize = 16;
            lines.Add(run);
            messageDialogViewModel.InLines = lines;

            // Both the flag and the text are set; the tips string is held apart from the main
            // content run.
            messageDialogViewModel.IsRedTipsShow = true;
            messageDialogViewModel.RedTipsContent = tips;

            VMessageDialogView vMessageDialogView = new(messageDialogViewModel);
            vMessageDialogView.Owner = owner;

            // 返回对话结果
            return vMessageDialogView.ShowDialog();
        }

        /// <summary>
        /// 弹窗对话框
        /// </summary>
        /// <param name="title">标题文字</param>
        /// <param name="content">内容</param>
        /// <returns>是否点击确认，还是关闭窗体</returns>
        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedMember.Global
        public static bool? ShowDialog(string title, string content)
        {
            // Delegates to the owner overload, passing V.MainWindow as the owner.
            return ShowDialog(V.MainWindow, title, content);
        }

        /// <summary>
        /// 弹窗对话框
        /// </summary>
        /// <param name="title">标题文字</param>
        /// <param name="lines">内容段落</param>
        /// <returns>是否点击确认，还是关闭窗体</returns>
        public static bool? ShowDialog(string title, List<Inline> lines)
        {

            // The caller's Inline list is assigned as given, with no foreground or size applied
            // and no copy made, so formatting is left to the caller.
            VMessageDialogView vMessageDialogView = new(new VMessageDialogViewModel()
            {
                Title = title,
                InLines = lines
            });
            // V.MainWindow is the owner here as well, just as in the content-string overload
            // without an owner.
            vMessageDialogView.Owner = V.MainWindow;

            // 返回对话结果
            return vMessageDialogView.ShowDialog();
        }

    }
}
