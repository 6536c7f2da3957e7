/*
 * Static format checks used by the login dialogs; null or empty input is rejected before any regex
 * runs.
 */
namespace dravoLia.Lite.ViewModels.Setting.Login
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// 字符串验证类.
    /// </summary>
    public class VerifyHelper
    {
        /// <summary>
        /// Matches exactly 11 digits starting with 1: "12345678901" matches, while a 10-digit
        /// string fails.
        /// </summary>
        private const string Mobile = @"^(1)\d{10}$";

        private const string Email = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

        /// <summary>
        /// 验证字符串是否为手机号.
        /// </summary>
        /// <param name="mobile">字符.</param>
        /// <returns>true表示是手机,false表示不是.</returns>
        public static bool IsMobile(string mobile)
        {
            if (string.IsNullOrEmpty(mobile))
            {
                return false;
            }
            return Regex.IsMatch(mobile, Mobile);
        }

        public static bool IsEmail(string mobile)
        {
            if (string.IsNullOrEmpty(mobile))
            {
                return false;
            }
            return Regex.IsMatch(mobile, Email);
        }


    }
}
