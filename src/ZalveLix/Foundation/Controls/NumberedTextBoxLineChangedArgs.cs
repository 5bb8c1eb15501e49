/*
 * Immutable event arguments carrying one integer, Lines, fixed when the instance is constructed.
 */
namespace ZalveLix.Foundation.Controls
{
    public class NumberedTextBoxLineChangedArgs : EventArgs
    {
        public NumberedTextBoxLineChangedArgs(int _lines)
        {
            Lines = _lines;
        }

        public int Lines { get; }
    }
}
