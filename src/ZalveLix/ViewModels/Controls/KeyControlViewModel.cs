/*
 * Models one keyboard mapping on the mapping surface. It records the key pressed in its input box,
 * shows a short label for that key, and stores the Android point computed by the supplied
 * GetAndroidPoint delegate.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace ZalveLix.ViewModels.Controls;

public partial class KeyControlViewModel : VirtualKeyMappingViewModel
{
    public Key Key { get; set; }
    [ObservableProperty]
    private string keyText;
    public Point AndroidPoint { get; set; }

    public void RemoveSelf()
    {
        RemoveChild?.Invoke(this.Id);
    }

    public override void InputBoxPreviewKey(KeyEventArgs e)
    {
        base.InputBoxPreviewKey(e);

        // Returns early when the base has already consumed the key, which happens for Ctrl+A.
        if (e.Handled)
        {
            return;
        }
        Key = e.Key;
        KeyText = KeyToText(e.Key);
        e.Handled = true;
    }

    public override void CalculateAndroidPoint(Point point, double aw, double ah)
    {
        if (GetAndroidPoint == null)
        {
            return;
        }
        AndroidPoint = GetAndroidPoint(point, aw, ah);
    }

}
