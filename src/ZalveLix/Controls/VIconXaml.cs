using System.Windows.Controls;

namespace ZalveLix.Controls
{
    /// <summary>图形由样式给出的图标（选择框的勾选标记）</summary>
    public class VIconXaml : ContentControl
    {
    }
}
