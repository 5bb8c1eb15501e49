/*
 * Shows a message box with an information icon; by default it has an OK button and a fixed
 * caption.
 */
using System.Windows;

namespace ZalveLix.Foundation
{
    /// <summary>系统消息框</summary>
    public static class MsgBox
    {
        public static MessageBoxResult ShowInfo(string text, string caption = "提示", MessageBoxButton button = MessageBoxButton.OK)
        {
            return MessageBox.Show(text, caption, button, MessageBoxImage.Information);
        }
    }
}
