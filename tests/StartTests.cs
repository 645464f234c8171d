using Xunit;

namespace TelriLia.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void LaunchShowsSignInThenTheSignedInHome()
        {
            Assert.Contains("(Login)", Phone.Screen());
            var home = SignIn("TLA0001S001", "asha123");
            Assert.Contains("HOME (HomePage)", home);
            Assert.Contains("Full_Name \"Asha Mohan Rao\"", home);
            Assert.Contains("div_tx \"V-A\"", Relaunch());
        }
    }
}
