/*
 * TextBlock whose Icon value, turned into a string with ToString, becomes its Text, drawn in the
 * font from the IconFont resource with a hand cursor. A null Icon clears the text. The font is set
 * as a resource reference, so it follows later replacement of that resource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalveLix
{
    /// <summary>图标字体绘制的图标（Icon：字形字符串或其资源）</summary>
    public class VIconFont : TextBlock
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(object), typeof(VIconFont), new PropertyMetadata(null, (d, e) => ((VIconFont)d).Text = e.NewValue?.ToString()));

        public VIconFont()
        {
            SetResourceReference(FontFamilyProperty, "IconFont");
            Cursor = System.Windows.Input.Cursors.Hand;
        }

        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
