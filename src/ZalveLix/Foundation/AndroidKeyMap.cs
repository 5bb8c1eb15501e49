/*
 * Translates PC keys and toolbar button names into integer key codes for the cloud phone, and
 * returns 0 for anything unmapped. Key events with Alt held are redirected to their SystemKey
 * before lookup, and the I32 methods return the same results as GetKeyCode.
 */
using System.Windows.Input;

namespace ZalveLix.Foundation;

/// <summary>发给云手机的 Android 键码</summary>
public enum KeyCode
{
    KEYCODE_HOME = 3,
    KEYCODE_BACK = 4,
    KEYCODE_VOLUME_UP = 24,
    KEYCODE_VOLUME_DOWN = 25,
    KEYCODE_DEL = 67,
    KEYCODE_APP_SWITCH = 187,
}

/// <summary>PC 按键与工具栏按钮名转 Android 键码（0 即 KEYCODE_UNKNOWN）</summary>
public static class AndroidKeyMap
{
    /// <summary>
    /// Names are matched case-sensitively. The toolbar name "Home" yields 3, while the keyboard
    /// Key.Home yields 122.
    /// </summary>
    public static int GetKeyCode(string name) => name switch
    {
        "Home" => (int)KeyCode.KEYCODE_HOME,
        "Back" => (int)KeyCode.KEYCODE_BACK,
        "Switch" => (int)KeyCode.KEYCODE_APP_SWITCH,
        _ => 0,
    };

    /// <summary>按住 Alt 时 WPF 给出 Key.System，实际按键在 SystemKey</summary>
    public static int GetKeyCode(Key key, Key systemKey) => GetKeyCode(key == Key.System ? systemKey : key);

    /// <summary>
    /// The range cases rely on those Key members being consecutive in the WPF Key enum. C gives 29
    /// + 2 = 31, D5 gives 12, NumPad3 gives 147 and F5 gives 131 + 4 = 135, while F13 and higher
    /// fall through to 0.
    /// </summary>
    public static int GetKeyCode(Key key) => key switch
    {
        >= Key.A and <= Key.Z => 29 + (key - Key.A),
        >= Key.D0 and <= Key.D9 => 7 + (key - Key.D0),
        >= Key.NumPad0 and <= Key.NumPad9 => 144 + (key - Key.NumPad0),
        >= Key.F1 and <= Key.F12 => 131 + (key - Key.F1),
        Key.Back => (int)KeyCode.KEYCODE_DEL,
        Key.Enter => 66,
        Key.Tab => 61,
        Key.Space => 62,
        Key.Escape => 111,
        Key.Delete => 112,
        Key.Up => 19,
        Key.Down => 20,
        Key.Left => 21,
        Key.Right => 22,
        Key.PageUp => 92,
        Key.PageDown => 93,
        Key.Home => 122,
        Key.End => 123,
        Key.Insert => 124,
        Key.LeftAlt => 57,
        Key.RightAlt => 58,
        Key.LeftShift => 59,
        Key.RightShift => 60,
        Key.LeftCtrl => 113,
        Key.RightCtrl => 114,
        Key.CapsLock => 115,
        Key.OemTilde => 68,
        Key.OemMinus => 69,
        Key.OemPlus => 70,
        Key.OemOpenBrackets => 71,
        Key.OemCloseBrackets => 72,
        Key.OemPipe => 73,
        Key.OemSemicolon => 74,
        Key.OemQuotes => 75,
        Key.OemQuestion => 76,
        Key.OemComma => 55,
        Key.OemPeriod => 56,
        Key.Divide => 154,
        Key.Multiply => 155,
        Key.Subtract => 156,
        Key.Add => 157,
        Key.Decimal => 158,
        Key.VolumeUp => (int)KeyCode.KEYCODE_VOLUME_UP,
        Key.VolumeDown => (int)KeyCode.KEYCODE_VOLUME_DOWN,
        Key.VolumeMute => 164,
        _ => 0,
    };

    public static int GetKeyCodeI32(Key key) => GetKeyCode(key);

    public static int GetKeyCodeI32(Key key, Key systemKey) => GetKeyCode(key, systemKey);
}
