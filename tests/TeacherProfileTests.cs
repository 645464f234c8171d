using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 12: the teacher's profile and the teacher's look-up of a student's fees.</summary>
    public class TeacherProfileTests : PhoneTest
    {
        [Fact]
        public void ProfileShowsTheTeachersDetailsAndAcademicRowsOnceOnEachAppearance()
        {
            SignIn("TLA0001T01", "teach123");
            var profile = Do("item listView 3");
            Assert.Contains("UserName \"Sunita Ramesh Sharma\"", profile);
            Assert.Contains("Staff_Id \"TLA0001T01\"", profile);
            Assert.Contains("DOB \"10-Jun-1985\"", profile);
            Assert.Contains("dept \"Science\"", profile);
            Assert.Contains("ListView1 list: 3 rows", profile);
            Assert.Contains("1. Science | Senior Teacher", profile);
            Assert.Contains("ListView1 list: 3 rows", Do("item listView 6", "back"));
        }

        [Fact]
        public void FeesLookUpShowsTheStudentsYearsAndAYearsTransactionsWithTheirItems()
        {
            SignIn("TLA0001T01", "teach123");
            var years = Do("tap \"Fees\"", "type Std_id_Entry TLA0001S003", "tap \"Get\"");
            Assert.Contains("Full_Name \"Meera Anil Nair\"", years);
            Assert.Contains("1. " + YearStart.Year + "-" + (YearStart.Year + 1) + " | VI | [View]", years);
            var history = Do("item ListView1 1 \"View\"");
            Assert.Contains("(FeesHistory_Tech)", history);
            Assert.Contains("| 16000 | Cheque | R-0002 | Paid\n", history);
            Assert.Contains("| R-0002 | Paid | Tuition Fee | 13000 | Term Fee | 3000\n", Do("item MainList 1 \"16000\""));
        }

        [Theory]
        [InlineData("")]
        [InlineData("TLA0001S009")]
        public void LookUpOfAnIdTheServerDoesNotKnowIsRefused(string id)
        {
            SignIn("TLA0001T01", "teach123");
            Do("tap \"Fees\"", "type Std_id_Entry TLA0001S001", "tap \"Get\"");
            var screen = Do("type Std_id_Entry " + id, "tap \"Get\"");
            Assert.Contains("alert: Notification: Invalid Student Id !!! Please Provide Proper Student Id", screen);
            Assert.Contains("ListView1 list: 0 rows", screen);
        }

        [Fact]
        public void LookUpWithoutNetworkSaysSo()
        {
            SignIn("TLA0001T01", "teach123");
            Assert.Contains("alert: Notification: No Internet", Do("tap \"Fees\"", "type Std_id_Entry TLA0001S001", "net off", "tap \"Get\""));
            Do("answer OK", "net on", "tap \"Get\"", "net off");
            Assert.Contains("alert: Notification: No Internet", Do("item ListView1 1 \"View\""));
        }
    }
}
