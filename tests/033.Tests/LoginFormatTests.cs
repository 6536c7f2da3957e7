using dravoLia.Lite.ViewModels.Setting.Login;
using Xunit;

namespace Tests.Part033
{
    public class LoginFormatTests
    {
        // The phone sign-in sends an SMS only for an 11-digit number starting with 1; the e-mail
        // dialogs accept one address with a dotted domain.
        [Fact]
        public void Sign_in_dialogs_take_only_well_formed_numbers_and_addresses()
        {
            Assert.True(VerifyHelper.IsMobile("13800138000"));
            Assert.False(VerifyHelper.IsMobile("1380013800"));
            Assert.True(VerifyHelper.IsEmail("a.b-c@mail.example.org"));
            Assert.False(VerifyHelper.IsEmail("a@localhost"));
        }
    }
}
