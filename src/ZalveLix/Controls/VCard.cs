/*
 * A content control with a white background. Change callbacks copy VHeight into Height and VSpace
 * into a uniform Padding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalveLix.Controls
{
    /// <summary>白色卡片：VHeight 为高度，VSpace 为内容到边缘的间距</summary>
    public class VCard : ContentControl
    {
        /// <summary>
        /// The callback runs only when the value changes, so the NaN default is never pushed, and
        /// Height keeps its own default.
        /// </summary>
        public static readonly DependencyProperty VHeightProperty =
            DependencyProperty.Register(nameof(VHeight), typeof(double), typeof(VCard), new PropertyMetadata(double.NaN, (d, e) => ((VCard)d).Height = (double)e.NewValue));

        /// <summary>
        /// A VSpace of 12 becomes Thickness(12) on all four sides.
        /// </summary>
        public static readonly DependencyProperty VSpaceProperty =
            DependencyProperty.Register(nameof(VSpace), typeof(double), typeof(VCard), new PropertyMetadata(0d, (d, e) => ((VCard)d).Padding = new Thickness((double)e.NewValue)));

        public VCard()
        {
            Background = Brushes.White;
        }

        public double VHeight
        {
            get => (double)GetValue(VHeightProperty);
            set => SetValue(VHeightProperty, value);
        }

        public double VSpace
        {
            get => (double)GetValue(VSpaceProperty);
            set => SetValue(VSpaceProperty, value);
        }
    }
}
