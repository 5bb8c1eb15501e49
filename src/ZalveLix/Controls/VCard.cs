using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalveLix.Controls
{
    /// <summary>A white card of a given height whose content keeps a given space from its edges.</summary>
    public class VCard : ContentControl
    {
        public static readonly DependencyProperty VHeightProperty =
            DependencyProperty.Register(nameof(VHeight), typeof(double), typeof(VCard), new PropertyMetadata(double.NaN, (d, e) => ((VCard)d).Height = (double)e.NewValue));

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
