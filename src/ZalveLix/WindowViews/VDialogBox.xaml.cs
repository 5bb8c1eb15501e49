/*
 * Shows a modal message box with a custom title and button texts in an OK-only or Yes/No layout,
 * and returns true only when the OK button closed it. Every convenience overload routes into one
 * of two core Show methods, one for plain text and one for a Run array. The overload taking a
 * message, title and button texts wraps its text in a single Run. Any exception while building or
 * showing the dialog is logged, and the result recorded so far is returned, false by default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZalveLix.WindowViews
{
    public partial class VDialogBox : Window
    {

        private Action<bool> OkOrCancel;
         

        private VDialogBox()
        {
            this.InitializeComponent();
            
        }

        /// <summary>
        /// Defaults to false, so closing the dialog any way other than OK yields false.
        /// </summary>
        private bool VDialogResult { get; set; }

        private MessageBoxButton VMessageBoxButton { get; set; }

        /// <summary>
        /// Uses V.MainWindow as owner, while the other owner-less overloads use
        /// Application.Current.MainWindow.
        /// </summary>
        public static bool Show(string msg,string[] btnTexts)
        {
            return Show(V.MainWindow, msg, "系统消息", MessageBoxButton.OKCancel, btnTexts);
        }

        public static bool Show(
          Window owner,
          string msg,
          string title = "系统消息",
          MessageBoxButton button = MessageBoxButton.OKCancel,
          string[] btnTexts = null,
          Action<bool> okOrCancel = null)
        {
            VDialogBox vdialogBox = new VDialogBox();
            try {
            vdialogBox.lblContent.Text = msg;
            vdialogBox.xTitle.Content = title;
            // An exception from assigning Owner is swallowed, so the dialog still opens, just
            // without an owner.
            try
            {
                vdialogBox.Owner = owner;
            }
            catch
            { }

            vdialogBox.VMessageBoxButton = button;
            // The first text labels OK and the second labels Cancel; further entries are ignored,
            // and a one-element array leaves Cancel's default label.
            if (btnTexts != null && btnTexts.Length != 0)
            {
                vdialogBox.btnOK.Content = btnTexts[0];
                if (btnTexts.Length > 1)
                    vdialogBox.btnCancel.Content = btnTexts[1];
            }
            // OK collapses Cancel so it takes no layout space. YesNo supplies 是/否 labels only when
            // no custom texts were given, and every other button value keeps the default pair.
            switch (button)
            {
                case MessageBoxButton.OK:
                    vdialogBox.btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo when btnTexts == null:
                    vdialogBox.btnCancel.Content = "否";
                    vdialogBox.btnOK.Content = "是";
                    break;
            }
            vdialogBox.OkOrCancel = okOrCancel;
            
                // Blocks until a handler closes the window; VDialogResult is read only after that.
                vdialogBox.ShowDialog();
            } catch (Exception ex) { Serilog.Log.Error(ex, nameof(ZalveLix)); }
            return vdialogBox.VDialogResult;
        }

        public static bool Show(
          Window owner,
          Run[] messages,
          string title = "系统消息",
          MessageBoxButton button = MessageBoxButton.OKCancel,
          string[] btnTexts = null,
          Action<bool> okOrCancel = null)
        {
            VDialogBox vdialogBox = new VDialogBox();
            try
            {
                // Runs are appended as inlines, so one message can mix formatting.
                vdialogBox.lblContent.Inlines.AddRange(messages);
                
                vdialogBox.xTitle.Content = title;
                try
                {
                    vdialogBox.Owner = owner;
                }
                catch
                { }


                vdialogBox.VMessageBoxButton = button;
                if (btnTexts != null && btnTexts.Length != 0)
                {
                    vdialogBox.btnOK.Content = btnTexts[0];
                    if (btnTexts.Length > 1)
                        vdialogBox.btnCancel.Content = btnTexts[1];
                }
                switch (button)
                {
                    case MessageBoxButton.OK:
                        vdialogBox.btnCancel.Visibility = Visibility.Collapsed;
                        break;
                    case MessageBoxButton.YesNo when btnTexts == null:
                        vdialogBox.btnCancel.Content = "否";
                        vdialogBox.btnOK.Content = "是";
                        break;
                }
                vdialogBox.OkOrCancel = okOrCancel;

                vdialogBox.ShowDialog();
            }
            catch (Exception ex) { Serilog.Log.Error(ex, nameof(ZalveLix)); }
            return vdialogBox.VDialogResult;
        }




        public static bool Show(
          System.Windows.Controls.Page owner,
          string msg,
          string title = "系统消息",
          MessageBoxButton button = MessageBoxButton.OKCancel)
        {
            // Window.GetWindow returns null when the control isn't hosted in a window, and the
            // dialog then opens unowned.
            return Show(System.Windows.Window.GetWindow(owner), msg, title, button);
        }

        public static bool Show(
          UserControl owner,
          string msg,
          string title = "系统消息",
          MessageBoxButton button = MessageBoxButton.OKCancel)
        {
            return Show(System.Windows.Window.GetWindow(owner), msg, title, button);
        }

        public static bool Show(string msg, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel)
        {
            return Show(System.Windows.Application.Current.MainWindow, msg, title, button);
        }

        public static bool Show(Run[] msgs, string title = "系统消息", MessageBoxButton button = MessageBoxButton.OKCancel, string[] btnTexts = null)
        {
            return Show(System.Windows.Application.Current.MainWindow, msgs, title, button, btnTexts);
        }
        public static bool Show(string msgs, string title, string[] btnTexts)
        {
            return Show(System.Windows.Application.Current.MainWindow, new Run[] { new Run(msgs) }, title, MessageBoxButton.OKCancel, btnTexts);
        }

        /// <summary>
        /// Cancel and the title-bar close both set false explicitly, matching the default.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            VDialogResult = false;
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            VDialogResult = true;
            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            VDialogResult = false;
            Close();
        }
    }
}
