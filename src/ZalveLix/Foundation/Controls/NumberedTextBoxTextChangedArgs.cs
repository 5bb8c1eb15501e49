/*
 * Immutable event arguments carrying one WPF TextBox reference, set once by the constructor.
 */
using System.Windows.Controls;

namespace ZalveLix.Foundation.Controls
{
    public class NumberedTextBoxTextChangedArgs : EventArgs
    {
        public NumberedTextBoxTextChangedArgs(TextBox textBox) => TextBox = textBox;

        public TextBox TextBox { get; }
    }
}
