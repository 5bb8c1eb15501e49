using System.Windows;

namespace ZalveLix.Foundation
{
    /// <summary>Plain system message boxes.</summary>
    public static class MsgBox
    {
        public static MessageBoxResult ShowInfo(string text, string caption = "提示", MessageBoxButton button = MessageBoxButton.OK)
        {
            return MessageBox.Show(text, caption, button, MessageBoxImage.Information);
        }
    }
}
