/*
 * Fills the key and joystick editors from a saved mapping. Each stored key is copied and its
 * display text is derived with KeyToText.
 */
using System.Windows.Input;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.Controls;

/// <summary>按键设置打开时按已保存的映射填入按键和文字</summary>
public partial class KeyControlViewModel
{
    public void SetKey(Key key)
    {
        Key = key;
        KeyText = KeyToText(key);
    }
}

public partial class JoystickControlViewModel
{
    /// <summary>
    /// The four keys are set before their texts so that each text comes from the key just assigned.
    /// </summary>
    public void SetKeys(JoystickKeyConfig keys)
    {
        UpKey = keys.UpKey;
        DownKey = keys.DownKey;
        LeftKey = keys.LeftKey;
        RightKey = keys.RightKey;
        UpText = KeyToText(UpKey);
        DownText = KeyToText(DownKey);
        LeftText = KeyToText(LeftKey);
        RightText = KeyToText(RightKey);
    }
}
