using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 3: the student profile, the attendance calendar and change password.</summary>
    public class StudentTests : PhoneTest
    {
        const string Present = "#FF00A65A", Absent = "#FFDD4B39", Holiday = "#FF00C0EF";
        static readonly DateTime Today = DateTime.Today, Month = new DateTime(Today.Year, Today.Month, 1);

        static string Calendar(string screen) => Regex.Match(screen, "Cal calendar [^\n]*").Value;
        static string Colour(string screen, DateTime day) => Regex.Match(Calendar(screen), " " + day.Day + ":(#\\w+)").Groups[1].Value;
        static int Marked(string screen, string colour) => Regex.Matches(Calendar(screen), colour).Count;
        static string Counts(string screen) => string.Join(" ", new[] { "present", "absent", "holiday" }.Select(n => Regex.Match(screen, n + " \"(\\d+)\"").Groups[1].Value));
        static string Pick(DateTime day) => "pick Cal " + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        static string Title(DateTime month) => "[<] " + month.ToString("MMM yyyy", CultureInfo.InvariantCulture) + " [>]";

        [Fact]
        public void ProfileShowsTheServerDetailsAndTheSameFromItsTablesWithTheNetworkOff()
        {
            SignIn("TLA0001S001", "asha123");
            var profile = Do("item listView 3");
            Assert.Contains("UserName \"Asha Mohan Rao\"", profile);
            Assert.Contains("Gr_No \"GR-501\"", profile);
            Assert.Contains("ListView1 list: 3 rows", profile);
            Assert.Contains("sub \"Mathematics\"", profile);
            Assert.Contains("ListView1 list: 3 rows", Do("item listView 5", "back"));
            var offline = Do("net off", "item listView 3");
            Assert.Equal(profile.Substring(profile.IndexOf("(Profile)")), offline.Substring(offline.IndexOf("(Profile)")));
        }

        [Fact]
        public void ProfileWithTheNetworkOffShowsOnlyTheSignedInStudentsRows()
        {
            SignIn("TLA0001S001", "asha123");
            Do("item listView 3", "tap down", "tap \"Add Account\"", "type UserName TLA0001S003", "type Pwd meera123", "tap Login_btn");
            Assert.Contains("class_Name \"VI\"", Do("item listView 3"));
            var offline = Do("tap down", "tap \"Manage Accounts\"", "item ListView1 1", "net off", "item listView 3");
            Assert.Contains("class_Name \"V\"", offline);
            Assert.Contains("ListView1 list: 3 rows", offline);
        }

        [Fact]
        public void AttendanceMarksTheMonthWithItsCountsTheArrowsTurnItAndADateShowsItsHolidays()
        {
            SignIn("TLA0001S001", "asha123");
            var month = Do("item listView 2");
            Assert.Contains(Title(Month), month);
            Assert.Equal(Holiday, Colour(month, Month.AddDays(1)));
            Assert.Equal(Marked(month, Present) + " " + Marked(month, Absent) + " " + Marked(month, Holiday), Counts(month));
            Assert.Contains("1. Founders Day", Do(Pick(Month.AddDays(1))));
            var last = Do("tap \"Close\"", "tap \"<\"");
            Assert.Contains(Title(Month.AddMonths(-1)), last);
            Assert.Equal(Holiday, Colour(last, Month.AddMonths(-1).AddDays(13)));
            Assert.Equal(Marked(last, Present) + " " + Marked(last, Absent) + " " + Marked(last, Holiday), Counts(last));
            Assert.Contains("1. Harvest Festival", Do(Pick(Month.AddMonths(-1).AddDays(13))));
            var next = Do("tap \"Close\"", "tap \">\"", "tap \">\"");
            Assert.Contains(Title(Month.AddMonths(1)), next);
            Assert.Equal("0 0 0", Counts(next));
            Assert.DoesNotContain("popup selDATE", Do(Pick(Month.AddMonths(1))));
        }

        [Fact]
        public void AttendanceShownAgainKeepsEachHolidayOnceAlsoWithTheNetworkOff()
        {
            SignIn("TLA0001S001", "asha123");
            Do("item listView 2", "item listView 3", "back");
            Assert.Contains("-- popup selDATE --\n    ListView1 list: 1 rows", Do(Pick(Month.AddDays(1))));
            Assert.Contains("-- popup selDATE --\n    ListView1 list: 1 rows", Do("tap \"Close\"", "net off", "item listView 2", "answer OK", Pick(Month.AddDays(1))));
        }

        [Fact]
        public void ADayIsPresentByItsRfidRecordAbsentWithoutOneAndEveryPastDayIsMarked()
        {
            // Ravi (TLA0001S002) was away today, 2 and 9 days ago; Asha was at school on those days.
            var day = new[] { 0, 2, 9 }.Select(n => Today.AddDays(-n)).First(d => d.DayOfWeek != DayOfWeek.Sunday && d.Day != 2 && d.Day != 14 && d.Day != 22);
            var turn = day.Month == Today.Month ? "screen" : "tap \"<\"";
            SignIn("TLA0001S001", "asha123");
            Assert.Equal(Present, Colour(Do("item listView 2", turn), day));
            Do("tap down", "tap \"Add Account\"", "type UserName TLA0001S002", "type Pwd ravi123", "tap Login_btn");
            Assert.Equal(Absent, Colour(Do("item listView 2", turn), day));
            Assert.DoesNotContain("popup selDATE", Do(Pick(day)));
            var last = Do(turn == "screen" ? "tap \"<\"" : "screen");
            Assert.Equal(DateTime.DaysInMonth(Month.AddMonths(-1).Year, Month.AddMonths(-1).Month), Counts(last).Split(' ').Sum(int.Parse));
            Assert.Equal(Holiday, Colour(last, Month.AddMonths(-1).AddDays(13)));
        }

        [Fact]
        public void AMonthOfTheSchoolYearBeforeLastMonthIsMarkedByItsRecords()
        {
            var month = Month.AddMonths(-2);
            SignIn("TLA0001S001", "asha123");
            var screen = Do("item listView 2", "tap \"<\"", "tap \"<\"");
            Assert.Contains(Title(month), screen);
            Assert.Equal(month >= YearStart, Marked(screen, Present) > 0);
        }

        [Fact]
        public void ChangePasswordAlertsOnEmptyFieldsAWrongOldPasswordAndADifferentConfirmation()
        {
            SignIn("TLA0001S001", "asha123");
            Assert.Contains("Please Fill All The Details !!!", Do("item listView 6", "tap \"Sumit\""));
            Do("answer OK", "type old_pwd asha999", "type new_pwd asha456", "type cnf_pwd asha456");
            Assert.Contains("Old Password is not matching", Do("tap \"Sumit\""));
            Assert.Contains("Confirm password is not matching", Do("answer OK", "type old_pwd asha123", "type cnf_pwd asha457", "tap \"Sumit\""));
            Do("answer OK");
            Assert.Contains("Invalid USERNAME or PASSWORD", Do("tap down", "tap \"Logout\"", "answer OK", "type UserName TLA0001S001", "type Pwd asha456", "tap \"Sign In\""));
        }

        [Theory]
        [InlineData("TLA0001S001", "asha123", "HOME (HomePage)")]
        [InlineData("TLA0001T01", "teach123", "HOME (Home_Tech)")]
        public void AChangedPasswordTakesTheUserToSignInWhereOnlyTheNewOneSignsIn(string user, string old, string home)
        {
            SignIn(user, old);
            Do("item listView 6", "type old_pwd " + old, "type new_pwd new789", "type cnf_pwd new789");
            var signIn = Do("tap \"Sumit\"");
            Assert.Contains("(Login)", signIn);
            Assert.Contains("Password is successfully changed !!!", signIn);
            Assert.Contains("Invalid USERNAME or PASSWORD", Do("answer OK", "type UserName " + user, "type Pwd " + old, "tap \"Sign In\""));
            Assert.Contains(home, Do("answer OK") + SignIn(user, "new789"));
        }
    }
}
