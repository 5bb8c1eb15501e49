/*
 * Orders strings in natural order, with null before any string. It first tries the Windows
 * StrCmpLogical call. On any exception it falls back to a managed comparison that splits each
 * string into digit and text runs and compares them run by run.
 */
using System.Text;
using Windows.Win32;
namespace ZalveLix.Foundation
{
    public class VNaturalSortComparer : IComparer<string?>
    {
        public static readonly VNaturalSortComparer Instance = new();

        public int Compare(string? x, string? y)
        {
            // Two nulls are equal.
            return (x, y) switch
            {
                (null, null) => 0,
                (null, _) => -1,
                (_, null) => 1,
                _ => CompareNatural(x, y)
            };
        }

        private static int CompareNatural(string x, string y)
        {
            try
            {
                return PInvoke.StrCmpLogical(x, y);
            }
            catch
            {
                return NaturalCompare(x, y);
            }
        }

        // 自然排序实现
        private static int NaturalCompare(string x, string y)
        {
            var xParts = SplitIntoNumbersAndText(x);
            var yParts = SplitIntoNumbersAndText(y);

            // Compares only as many runs as the shorter list has; if all are equal, fewer runs
            // sorts first: "a1" gives [a,1] and "a1b" gives [a,1,b], so the result is -1.
            int maxParts = Math.Min(xParts.Count, yParts.Count);

            for (int i = 0; i < maxParts; i++)
            {
                int result = CompareParts(xParts[i], yParts[i]);
                if (result != 0)
                    return result;
            }

            return xParts.Count.CompareTo(yParts.Count);
        }

        private static List<object> SplitIntoNumbersAndText(string input)
        {
            var parts = new List<object>();
            var current = new StringBuilder();
            bool isNumeric = false;

            foreach (char c in input)
            {
                bool charIsNumeric = char.IsDigit(c);

                // A new run starts whenever the character class changes, so "file10b" becomes
                // ["file", 10, "b"].
                if (charIsNumeric != isNumeric && current.Length > 0)
                {
                    // Leading zeros vanish once the run is parsed, so "a007" and "a7" compare
                    // equal.
                    parts.Add(isNumeric ? int.Parse(current.ToString()) : current.ToString());
                    current.Clear();
                }

                current.Append(c);
                isNumeric = charIsNumeric;
            }

            if (current.Length > 0)
            {
                parts.Add(isNumeric ? int.Parse(current.ToString()) : current.ToString());
            }

            return parts;
        }

        /// <summary>
        /// At the same position a number sorts before text, so "2" against "a" gives -1; text runs
        /// ignore case.
        /// </summary>
        private static int CompareParts(object x, object y) => (x, y) switch
        {
            (int a, int b) => a.CompareTo(b),
            (string a, string b) => string.Compare(a, b, StringComparison.OrdinalIgnoreCase),
            (int, string) => -1,
            (string, int) => 1,
            _ => 0
        };
    }
}
