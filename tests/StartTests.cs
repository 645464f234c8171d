using System.Text.RegularExpressions;
using System.Text.RegularExpressions;
using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 2: the start, sign-in, forgot password, accounts and the menus.</summary>
    public class StartTests : PhoneTest
    {
        [Fact]
        public void LaunchShowsSignInThenTheSignedInHomeWithItsHeaderAndTurningCarousel()
        {
            Assert.Contains("(Login)", Phone.Screen());
            var home = SignIn("TLA0001S001", "asha123");
            Assert.Contains("HOME (HomePage)", home);
            Assert.Contains("Full_Name \"Asha Mohan Rao\"", home);
            home = Relaunch();
            Assert.Contains("div_tx \"V-A\"", home);
            Assert.Contains("rn_tx \"1\"", home);
            var slide = Regex.Match(home, @"slider\d\.jpg").Value;
            Assert.NotEqual("", slide);
            Assert.Contains(new[] { Do("wait 1"), Do("wait 1"), Do("wait 1"), Do("wait 1") }, s => !s.Contains(slide));
        }

        [Fact]
        public void SignInIsCheckedByTheServer()
        {
            Assert.Contains("Please Enter Proper Credentials", Do("type UserName TLA0001T01", "tap \"Sign In\""));
            Do("answer OK");
            Assert.Contains("Invalid USERNAME or PASSWORD", SignIn("TLA0001T01", "teach999"));
            Do("answer OK");
            var home = SignIn("TLA0001T01", "teach123");
            Assert.Contains("HOME (Home_Tech)", home);
            Assert.Contains("department_tx \"Science\"", home);
            Assert.Contains("qualification_tx \"M.Sc, B.Ed\"", Relaunch());
        }

        [Fact]
        public void APasswordWithAnAmpersandSignsInOnTheSignInPageAndInAddAccount()
        {
            SignIn("TLA0001T01", "teach123");
            Do("item listView 6", "type old_pwd teach123", "type new_pwd teach&123", "type cnf_pwd teach&123", "tap \"Sumit\"", "answer OK");
            Assert.Contains("HOME (Home_Tech)", SignIn("TLA0001T01", "teach&123"));
            Do("tap down", "tap \"Logout\"", "answer OK");
            SignIn("TLA0001S001", "asha123");
            Do("tap down", "tap \"Add Account\"", "type UserName TLA0001T01", "type Pwd teach&123");
            Assert.Contains("Full_Name \"Sunita Ramesh Sharma\"", Do("tap Login_btn"));
        }

        [Fact]
        public void ForgotPasswordShowsThePasswordOnlyWhenAllDetailsMatch()
        {
            Do("tap \"Forget Password ?\"");
            Assert.Contains("Please Fill All The Details !!!", Do("type username TLA0001S001", "tap \"Submit\""));
            Do("answer OK", "pick DOB 2015-03-14", "type mob 9800000001");
            Assert.Contains("Your Password is : asha123", Do("tap \"Submit\""));
            Do("answer OK", "tap \"Forget Password ?\"", "type mob 9800000009");
            Assert.Contains("Please Try Again !!!", Do("tap \"Submit\""));
        }

        [Fact]
        public void AccountsAreAddedSwitchedAndLoggedOut()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap down", "tap \"Add Account\"", "type UserName TLA0001T01", "type Pwd teach123");
            Assert.Contains("Full_Name \"Sunita Ramesh Sharma\"", Do("tap Login_btn"));
            var list = Do("tap down", "tap \"Manage Accounts\"");
            Assert.Contains("1. Asha Mohan Rao | TLA0001S001", list);
            Assert.Contains("2. Sunita Ramesh Sharma | TLA0001T01", list);
            Assert.Contains("HOME (HomePage)", Do("item ListView1 1"));
            Do("tap down", "tap \"Logout\"");
            var accounts = Do("answer OK");
            Assert.Contains("-- popup manage_account --", accounts);
            Assert.Contains("Sunita Ramesh Sharma | TLA0001T01", accounts);
        }

        [Fact]
        public void AnAccountSavedOnThePhoneStillNeedsItsPassword()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap down", "tap \"Add Account\"", "type UserName TLA0001T01", "type Pwd teach123", "tap Login_btn");
            Do("tap down", "tap \"Logout\"", "answer OK", "tap \"Add Account\"");
            Assert.Contains("Invalid USERNAME or PASSWORD", SignIn("TLA0001S001", "asha999"));
        }

        [Fact]
        public void LogoutWithOneAccountGoesBackToSignIn()
        {
            SignIn("TLA0001T01", "teach123");
            Do("tap down", "tap \"Logout\"");
            Assert.Contains("(Login)", Do("answer OK"));
            Assert.Contains("(Login)", Relaunch());
        }

        [Theory]
        [InlineData("TLA0001S001", "asha123", 6, new[] { "Notice", "News", "Contacts", "Daily Activity", "Gallery", "Poll" })]
        [InlineData("TLA0001T01", "teach123", 6, new[] { "Contacts", "Fees", "Daily Activity", "Edit Daily Activity", "Poll", "Poll Status" })]
        public void EveryMenuItemAndHomeTileOpensItsPage(string user, string password, int items, string[] tiles)
        {
            SignIn(user, password);
            for (int n = 2; n <= items; n++)
            {
                var before = Phone.Screen();
                Assert.NotEqual(before, Do("item listView " + n));
                Do("back", "back", "item listView 1");
            }
            foreach (var tile in tiles)
            {
                Assert.DoesNotContain("HOME (", Do("tap \"" + tile + "\""));
                Do("back", "back", "item listView 1");
            }
        }
    }
}
