/*
 * Base for controls placed on a surface that map input to points on an Android screen.
 * CalculateCoordinates finds a control's center in its parent's coordinates, records whether the
 * parent is wider than tall, and passes both to the overridable CalculateAndroidPoint, which does
 * nothing here. The display and input pair swaps a TextBlock for a TextBox while editing and
 * copies the text back on focus loss, so DisplayTextDown runs before InputBoxLostFocus. KeyToText
 * turns a WPF Key into a short label and falls back to the enum name.
 */
using System;
using ZalveLix.Foundation;
using System.Windows.Input;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalveLix.ViewModels.Controls;

public partial class VirtualKeyMappingViewModel : ViewModelBase
{
    [ObservableProperty]
    private Thickness margin;
    public bool IsHorizontal { get; set; }

    /// <summary>
    /// Identity handed to RemoveChild so the owner can remove this entry.
    /// </summary>
    public VUniqueId Id { get; init; }
    public Action<VUniqueId> RemoveChild { get; init; }
    public Func<Point, double, double, Point> GetAndroidPoint { get; set; }

    public virtual void CalculateAndroidPoint(Point point, double aw, double ah)
    {
    }

    public void CalculateCoordinates(FrameworkElement current, FrameworkElement parent)
    {
        // Takes the control's own center, so a 40 by 20 control gives (20, 10) before it is
        // transformed into the parent's space.
        var x = current.ActualWidth / 2;
        var y = current.ActualHeight / 2;
        var refPoint = new Point(x, y);
        // TransformToAncestor throws if parent is not an ancestor of current in the visual tree.
        var point = current.TransformToAncestor(parent).Transform(refPoint);
        IsHorizontal = parent.ActualWidth > parent.ActualHeight;
        CalculateAndroidPoint(point, parent.ActualWidth, parent.ActualHeight);
    }

    public void DisplayTextDown(TextBlock displayText, TextBox inputBox)
    {
        displayText.Visibility = Visibility.Hidden;
        inputBox.Visibility = Visibility.Visible;
        inputBox.Text = displayText.Text;
        inputBox.Focus();
    }

    public void InputBoxLostFocus(TextBlock displayText, TextBox inputBox)
    {
        inputBox.Visibility = Visibility.Hidden;
        displayText.Visibility = Visibility.Visible;
        displayText.Text = inputBox.Text;
    }

    public void InputBoxPreviewInput(TextCompositionEventArgs e)
    {
        var inputBox = e.Source as TextBox;
    }

    public virtual void InputBoxKeyDown(KeyEventArgs e)
    {
        var inputBox = e.Source as TextBox;
    }

    public virtual void InputBoxPreviewKey(KeyEventArgs e)
    {
        // Swallows Ctrl+A only when Control is the sole modifier, so derived classes that check
        // Handled skip it.
        if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.A)
        {
            e.Handled = true;
        }
    }

    protected string KeyToText(Key key)
    {
        switch (key)
        {
            case Key.Enter:
                return "Enter";
            case Key.D0:
            case Key.D1:
            case Key.D2:
            case Key.D3:
            case Key.D4:
            case Key.D5:
            case Key.D6:
            case Key.D7:
            case Key.D8:
            case Key.D9:
                // Strips the D prefix, so D7 becomes 7.
                return Enum.GetName(key)?.Replace("D", "");

            case Key.NumPad0:
            case Key.NumPad1:
            case Key.NumPad2:
            case Key.NumPad3:
            case Key.NumPad4:
            case Key.NumPad5:
            case Key.NumPad6:
            case Key.NumPad7:
            case Key.NumPad8:
            case Key.NumPad9:
                // Drops Pad, so NumPad7 becomes Num7.
                return Enum.GetName(key)?.Replace("Pad", "");

            case Key.LeftShift:
                return "LShift";
            case Key.RightShift:
                return "RShift";
            case Key.LeftCtrl:
                return "LCtrl";
            case Key.RightCtrl:
                return "RCtrl";
            case Key.System:
                // WPF reports Alt as Key.System. The current left Alt state picks the label, and
                // every other case reads as right Alt.
                return Keyboard.IsKeyDown(Key.LeftAlt) ? "LAlt" : "RAlt";
            case Key.Oem3:
                return "`";
            case Key.Oem4:
                return "[";
            case Key.Oem5:
                return "\\";
            case Key.Oem6:
                return "]";
            case Key.Oem2:
                return "/";
            case Key.Decimal:
            case Key.OemPeriod:
                return ".";
            case Key.OemComma:
                return ",";
            case Key.Add:
                return "+";
            case Key.Subtract:
                return "-";
            case Key.Multiply:
                return "*";
            case Key.Divide:
                return "/";
            case Key.OemPlus:
                return "=";
            case Key.OemMinus:
                return "-";
            default:
                break;
        }
        // Unlisted keys use their enum name, so Key.F5 gives F5 and Key.A gives A.
        return Enum.GetName(key);
    }
}
