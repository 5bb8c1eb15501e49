using System.Windows.Controls;

namespace ZalveLix.Controls
{
    /// <summary>An icon whose drawing comes from its style (tick marks of the pickers).</summary>
    public class VIconXaml : ContentControl
    {
    }
}
