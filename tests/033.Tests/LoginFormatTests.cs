using dravoLia.Lite.ViewModels.Setting.Login;
using Xunit;

namespace Tests.Part033
{
    public class LoginFormatTests
    {
        // The phone sign-in sends an SMS only for an 11-digit number starting with 1; the e-mail
        // dialogs accept one address with a dotted domain.
        [Theory]
        [InlineData("13800138000", true)]
        [InlineData("23800138000", false)]
        [InlineData(null, false)]
        public void Phone_numbers(string phone, bool ok) => Assert.Equal(ok, VerifyHelper.IsMobile(phone));

        [Theory]
        [InlineData("a.b-c@mail.example.org", true)]
        [InlineData("a@localhost", false)]
        [InlineData("", false)]
        public void Email_addresses(string email, bool ok) => Assert.Equal(ok, VerifyHelper.IsEmail(email));
    }
}
