/*
 * String helpers in three groups. Lenient parsers return 0 or false instead of throwing. Regex
 * format checks first reject null or whitespace, and converters produce WPF colors, brushes,
 * images and masked display text. Each check builds a new Regex per call, and most patterns are
 * anchored at both ends, so the whole string must fit. Masking goes through GetStarString, which
 * replaces the middle of a string with four asterisks.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZalveLix.Foundation.Extensions
{
    /// <summary>
    /// StringExtension
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// 十六进制string转int
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int HexToInt32(this string str)
        {
            // Parses base-16 text such as "ff" into 255. Any exception from Convert, such as one
            // for an invalid digit, is swallowed and 0 is returned, so a result of 0 cannot tell
            // "0" apart from bad input.
            int ret = 0;
            try
            {
                ret = Convert.ToInt32(str, 16);
            }
            catch
            {
            }
            return ret;
        }

        public static uint ToUInt32(this string str)
        {
            // TryParse leaves result at its default on failure, so this parser and the ones below
            // return 0 for null, empty or malformed text. The double and decimal versions parse
            // with the current culture.
            uint.TryParse(str, out uint result);
            return result;
        }

        public static double ToDouble(this string str)
        {
            double.TryParse(str, out double result);
            return result;
        }

        public static decimal ToDecimal(this string str)
        {
            decimal.TryParse(str, out decimal result);
            return result;
        }

        public static int ToInt32(this string str)
        {
            int.TryParse(str, out int result);
            return result;
        }

        public static bool ToBool(this string str)
        {
            // Only "true" or "false", ignoring case, give a real value; anything else yields
            // false.
            bool.TryParse(str, out bool result);
            return result;
        }

        public static long ToInt64(this string str)
        {
            long.TryParse(str, out long result);
            return result;
        }

        /// <summary>
        /// 字符串是否为空或空格
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsEmpty(this string str)
        {
            // Null, empty and whitespace-only text all count as empty, so "  ".IsEmpty() is true.
            return string.IsNullOrWhiteSpace(str);
        }

        public static bool IsBase64String(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }

            // The length must be a multiple of 4, and the characters must come from the Base64
            // alphabet with up to three trailing '='. The buffer of s.Length bytes exceeds any
            // decoded size, so TryFromBase64String fails only on malformed input. A 6-character
            // string is rejected at once on its length.
            if (s.Length % 4 == 0 && Regex.IsMatch(s, "^[a-zA-Z0-9\\+/]*={0,3}$", RegexOptions.None))
            {
                Span<byte> buffer = new(new byte[s.Length]);
                return Convert.TryFromBase64String(s, buffer, out _);
            }
            return false;
        }

        /// <summary>
        /// 字符串是否为一位数字，0-9
        /// </summary>
        /// <param name="hm"></param>
        /// <returns></returns>
        public static bool IsNumber(this string hm)
        {
            if (string.IsNullOrWhiteSpace(hm))
            {
                return false;
            }

            // Exactly one digit character, so "7" matches while "07" and "-1" do not.
            Regex rx = new("^\\d$");
            return rx.IsMatch(hm);
        }

        /// <summary>
        /// 字符串是否为六位数数字验证码
        /// </summary>
        /// <param name="hm"></param>
        /// <returns></returns>
        public static bool IsVerifyCode(this string hm)
        {
            if (string.IsNullOrWhiteSpace(hm))
            {
                return false;
            }

            // Exactly six digits, with leading zeros allowed, so "012345" matches.
            Regex rx = new("^\\d{6}$");
            return rx.IsMatch(hm);
        }

        /// <summary>
        /// 字符串是否为数字，1-99999999
        /// </summary>
        /// <param name="hm"></param>
        /// <returns></returns>
        public static bool IsNumberF0(this string hm)
        {
            if (string.IsNullOrWhiteSpace(hm))
            {
                return false;
            }

            // A first digit from 1 to 9, then up to seven more digits. So "1" through "99999999"
            // match, while "0", "012" and any nine-digit number fail.
            Regex rx = new("^[1-9]{1}[0-9]{0,7}$");
            return rx.IsMatch(hm);
        }

        public static bool IsAdderss(this string adderss, int mode = 0)
        {
            if (string.IsNullOrWhiteSpace(adderss))
            {
                return false;
            }
            string str;
            if (mode == 1)
            {
                str = @"^(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])$";
            }
            else if (mode == 2)
            {
                // The port accepts 0 to 9, and 10 to 59999 written without a leading zero. It also
                // accepts five-digit values starting with 6 whose remaining digits fit
                // [0-5][0-5][0-3][0-5].
                str = @"^\:([0-9]|[1-9]\d{1,3}|[1-5]\d{4}|6[0-5]{2}[0-3][0-5])$";
            }
            else
            {
                str = @"^(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\:([0-9]|[1-9]\d{1,3}|[1-5]\d{4}|6[0-5]{2}[0-3][0-5])$";
            }

            Regex rx = new(str);
            return rx.IsMatch(adderss);
        }

        /// <summary>
        /// 字符串是否为email
        /// </summary>
        /// <param name="hm"></param>
        /// <returns></returns>
        public static bool IsPhone(this string hm)
        {
            if (string.IsNullOrWhiteSpace(hm))
            {
                return false;
            }

            // The pattern has an email shape: a local part, '@', a domain, and a last label of at
            // least two letters.
            Regex rx = new("^[a-zA-Z0-9._%+\\-]+@[a-zA-Z0-9.\\-]+\\.[a-zA-Z]{2,}$");
            return rx.IsMatch(hm);
        }

        /// <summary>
        /// 字符串是否为email
        /// </summary>
        /// <param name="hm"></param>
        /// <returns></returns>
        public static bool IsEmail(this string hm)
        {
            // Delegates to IsPhone, whose pattern is this email-shaped check, so both methods
            // always give the same answer.
            return IsPhone(hm);
        }

        /// <summary>
        /// 字符串是否为密码
        /// </summary>
        /// <param name="hm"></param>
        /// <returns></returns>
        public static bool IsPassword(this string hm)
        {
            if (string.IsNullOrWhiteSpace(hm))
            {
                return false;
            }

            // Accepts any non-empty run of ASCII letters and digits, with no length limit. A space
            // or a symbol makes it fail.
            Regex rx = new("^[a-zA-Z0-9]*$");
            return rx.IsMatch(hm);
        }

        /// <summary>
        /// 字符串是否为密码 8-16位
        /// </summary>
        /// <param name="hm"></param>
        /// <returns></returns>
        public static bool IsPassword8_16(this string hm)
        {
            if (string.IsNullOrWhiteSpace(hm))
            {
                return false;
            }

            // Same alphabet as IsPassword but limited to 8 to 16 characters, so "abc12345" passes
            // and "abc1234" fails.
            Regex rx = new("^[a-zA-Z0-9]{8,16}$");
            return rx.IsMatch(hm);
        }

        /// <summary>
        /// 字符串是否为固定电话
        /// </summary>
        /// <param name="hm"></param>
        /// <returns></returns>
        public static bool IsTel(this string hm)
        {
            if (string.IsNullOrWhiteSpace(hm))
            {
                return false;
            }

            // A 0, then two or three digits, a hyphen and seven or eight digits, as in
            // "010-12345678".
            Regex rx = new("^0\\d{2,3}-\\d{7,8}$");
            return rx.IsMatch(hm);
        }

        /// <summary>
        /// 字符串是否为身份证
        /// </summary>
        /// <param name="hm"></param>
        /// <returns></returns>
        public static bool IsIDCard(this string hm)
        {
            if (string.IsNullOrWhiteSpace(hm))
            {
                return false;
            }

            // From the start of the string it checks: a non-zero digit, five digits, a year
            // beginning 18, 19, 2 or 3 plus two digits, month 01 to 12, a day from 01 to 31, three
            // digits, and a digit or X. With no end anchor, longer text whose first 18 characters
            // fit also matches.
            Regex rx = new("^[1-9]\\d{5}(18|19|([23]\\d))\\d{2}((0[1-9])|(10|11|12))(([0-2][1-9])|10|20|30|31)\\d{3}[0-9Xx]");
            return rx.IsMatch(hm);
        }

        /// <summary>
        /// 转换为颜色
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static Color Color(this string hex)
        {
            // ColorConverter reads forms such as "#RRGGBB", "#AARRGGBB" or a named color, and the
            // result is unboxed straight to Color.
            return (Color)ColorConverter.ConvertFromString(hex);
        }

        /// <summary>
        /// 转换为笔刷
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static SolidColorBrush Brush(this string hex)
        {
            return Brush<SolidColorBrush>(hex);
        }

        /// <summary>
        /// 转换为笔刷
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static T Brush<T>(this string hex) where T : Brush
        {
            // Non-blank text goes through BrushConverter, and the result is cast to T. Blank or
            // null text gives the shared, frozen Brushes.Transparent, which the cast accepts only
            // when T is SolidColorBrush or Brush.
            var brushConverter = new BrushConverter();
            if (!string.IsNullOrWhiteSpace(hex))
            {
                return (T)brushConverter.ConvertFromString(hex);
            }
            else
            {
                return (T)(object)Brushes.Transparent;
            }
        }

        /// <summary>
        /// 转换成图片
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public static BitmapImage Image(this string imagePath)
        {
            BitmapImage image = new();
            // A missing file returns an empty, uninitialized BitmapImage instead of throwing.
            if (File.Exists(imagePath))
            {
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream into memory, so the using block can
                // close the file right afterwards. Freeze lets the image be used from other
                // threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                using (Stream stream = File.OpenRead(imagePath))
                {
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                }
            }
            return image;
        }

        /// <summary>
        /// 加密显示手机与手机验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public static string GetStarPhone(this string phone)
        {
            // Keeps the first 3 and the last 4 characters, so "13812345678" becomes "138****5678".
            return phone.GetStarString(3, 4);
        }

        /// <summary>
        /// 加密显示邮箱
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static string GetStarEmail(this string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return string.Empty;
            }
            // Text with no '@', or with '@' as its first character, is returned unchanged. The
            // same holds for a local part of three characters or fewer.
            var idx = email.IndexOf('@');
            if (idx <= 0)
            {
                return email;
            }

            var name = email.Substring(0, idx);
            var suffix = email.Substring(idx);
            if (name.Length <= 3)
            {
                return email;
            }
            // A local part "abcdef" becomes "abc***", followed by the unchanged '@' and domain.
            // The fixed three asterisks hide how long the rest of the name was.
            return name.Substring(0, 3) + "***" + suffix;
        }

        public static string GetStarString(this string str, int before = 4, int after = 4)
        {
            str ??= "";
            // The greedy .* backtracks so the second group keeps exactly `after` characters; with
            // the defaults, "1234567890" becomes "1234****7890". Text shorter than before plus
            // after does not match and comes back unchanged, and null is treated as "".
            return Regex.Replace(str, $@"(.{{{before}}}).*(.{{{after}}})", "$1****$2");
        }
    }
}
