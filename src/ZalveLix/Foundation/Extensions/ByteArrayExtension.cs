/*
 * Formats bytes as uppercase two-digit hex pairs joined by colons, so {0x0A, 0xFF} gives "0A:FF".
 * An empty array gives an empty string.
 */
namespace ZalveLix.Foundation.Extensions
{
    public static class ByteArrayExtension
    {
        public static string ToMacAddress(this byte[] macBytes)
        {
            var strMac = new System.Text.StringBuilder();

            for (int i = 0; i < macBytes.Length; ++i)
            {
                strMac.Append(macBytes[i].ToString("X2"));

                if (i != macBytes.Length - 1)
                {
                    strMac.Append(":");
                }
            }

            return strMac.ToString();
        }
    }
}
