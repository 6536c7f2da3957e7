/*
 * Static checks that tell whether login input is a mobile number or an email address using regular
 * expressions. Null or empty input returns false before any match is tried.
 */
using System.Text.RegularExpressions;
namespace torveNex.App.ViewModels.Login
{
    public class VerifyHelper
    {

        #region 正则验证

        private const string Email = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

        public static bool IsMobile(string mobile)
        {
            //手机正则验证
            if (string.IsNullOrEmpty(mobile))
            {
                return false;
            }
            // Matches exactly eleven digits, the first of which is 1.
            return Regex.IsMatch(mobile, @"^(1)\d{10}$");
        }


        public static bool IsEmail(string mobile)
        {
            //邮箱正则验证
            if (string.IsNullOrEmpty(mobile))
            {
                return false;
            }
            return Regex.IsMatch(mobile, Email);
        }

        #endregion

    }
}
