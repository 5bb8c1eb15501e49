/*
 * Models one joystick-style key mapping: four direction keys, W, S, A and D by default, each with
 * its own caption property, plus a center point and eight surrounding points in Android
 * coordinates. InputBoxPreviewKey captures a key for the direction box that raised the event, and
 * CalculateAndroidPoint fills all nine points from one view point.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.ViewModels.Controls;

public partial class JoystickControlViewModel : VirtualKeyMappingViewModel
{
    /// <summary>
    /// Offset from the center to each axis point, in Android coordinates.
    /// </summary>
    private const int distance = 140; //距离

    [ObservableProperty] private string upText = "W";

    [ObservableProperty]
    private string downText = "S";

    [ObservableProperty]
    private string leftText = "A";

    [ObservableProperty]
    private string rightText = "D";

    public Key UpKey { get; set; } = Key.W;
    public Key DownKey { get; set; } = Key.S;
    public Key LeftKey { get; set; } = Key.A;
    public Key RightKey { get; set; } = Key.D;
    public Point CenterPoint { get; set; }
    public Point UpAndroidPoint { get; set; }
    public Point DownAndroidPoint { get; set; }
    public Point LeftAndroidPoint { get; set; }
    public Point RightAndroidPoint { get; set; }
    public Point LeftTopAndroidPoint { get; set; }
    public Point RightTopAndroidPoint { get; set; }
    public Point LeftBottomAndroidPoint { get; set; }
    public Point RightBottomAndroidPoint { get; set; }

    public void RemoveSelf()
    {
        // Passes this mapping's Id to RemoveChild; nothing happens when no handler is set.
        RemoveChild?.Invoke(Id);
    }

    public override void InputBoxPreviewKey(KeyEventArgs e)
    {
        base.InputBoxPreviewKey(e);
        // Keys the base class consumed are not captured as a direction.
        if (e.Handled) return;
        //根据点击UpText DownText LeftText RightText判断按的是哪个键 其他按键不允许重复
        if (e.Source is System.Windows.Controls.TextBox txtBox)
        {
            if (txtBox.Name.Contains("Up"))
            {
                // The assignment marks a key already used by another direction as handled and
                // rejects it, so the box keeps its old key and text.
                if (e.Handled = DownKey == e.Key || LeftKey == e.Key || RightKey == e.Key) return;
                UpKey = e.Key;
            }

            if (txtBox.Name.StartsWith("Down"))
            {
                if (e.Handled = UpKey == e.Key || LeftKey == e.Key || RightKey == e.Key) return;
                DownKey = e.Key;
            }

            if (txtBox.Name.Contains("Left"))
            {
                if (e.Handled = UpKey == e.Key || DownKey == e.Key || RightKey == e.Key) return;
                LeftKey = e.Key;
            }

            if (txtBox.Name.Contains("Right"))
            {
                if (e.Handled = UpKey == e.Key || DownKey == e.Key || LeftKey == e.Key) return;
                RightKey = e.Key;
            }

            // Marking the event handled afterwards stops the TextBox from inserting the typed
            // character over this text.
            txtBox.Text = KeyToText(e.Key);
        }
        else
        {
            return;
        }

        e.Handled = true;
    }

    public override void CalculateAndroidPoint(Point point, double aw, double ah)
    {
        // Without the conversion delegate every point keeps its previous value.
        if (GetAndroidPoint is null) return;
        CenterPoint = GetAndroidPoint(point, aw, ah);
        // Y grows downward: center (500, 300) gives up (500, 160), down (500, 440), left (360,
        // 300), right (640, 300).
        UpAndroidPoint = CenterPoint + new Vector(0, -distance);
        DownAndroidPoint = CenterPoint + new Vector(0, distance);
        LeftAndroidPoint = CenterPoint + new Vector(-distance, 0);
        RightAndroidPoint = CenterPoint + new Vector(distance, 0);
        LeftTopAndroidPoint = V.CalculateFarthestPoint(CenterPoint, LeftAndroidPoint, UpAndroidPoint);
        RightTopAndroidPoint = V.CalculateFarthestPoint(CenterPoint, RightAndroidPoint, UpAndroidPoint);
        LeftBottomAndroidPoint = V.CalculateFarthestPoint(CenterPoint, LeftAndroidPoint, DownAndroidPoint);
        RightBottomAndroidPoint = V.CalculateFarthestPoint(CenterPoint, RightAndroidPoint, DownAndroidPoint);
    }
}
