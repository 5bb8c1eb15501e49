/*
 * Joins dictionary entries into a query string such as "k1=v1&k2=v2", in the dictionary's
 * enumeration order. Keys are never encoded. ToUriQueryEncode passes each value's ToString through
 * HttpUtility.UrlEncode, so a value "a b" becomes "a+b".
 */
using System.Web;

namespace ZalveLix.Foundation.Extensions
{
    /// <summary>
    /// IDictionaryExtension
    /// </summary>
    public static class IDictionaryExtension
    {
        public static string ToUriQuery(this IDictionary<string, object> obj)
        {
            string str = "";
            try
            {
                foreach (var item in obj)
                {
                    str += $"{item.Key}={item.Value.ToString()}&";
                }
                // Trim removes the trailing separator, and also any '&' at the start of the first
                // key or the end of the last value. On an exception, the text built so far is
                // returned.
                str = str.Trim('&');
            }
            catch
            {
            }
            return str;
        }

        public static string ToUriQueryEncode(this IDictionary<string, object> obj)
        {
            string str = "";
            try
            {
                foreach (var item in obj)
                {
                    str += $"{item.Key}={HttpUtility.UrlEncode(item.Value.ToString())}&";
                }
                str = str.Trim('&');
            }
            catch
            {
            }
            return str;
        }
    }
}
