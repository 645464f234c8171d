using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 11: the teacher's news, notices to them, sent notices, choosing students and the notice form.</summary>
    public class TeacherNoticeTests : PhoneTest
    {
        string Notices() => Do("item listView 4");

        void Send(string title, params string[] recipients)
        {
            Do(recipients);
            Do("type Title_Entry " + title, "type Text_Editor About " + title, "tap \"Send\"");
            Assert.Contains("Notice Sent Successfully", Phone.Screen());
            Do("answer OK");
        }

        /// <summary>The number of the row that starts with the text: a notice sent now is placed among today's by the hour.</summary>
        static string Row(string screen, string text) => Regex.Match(screen, @"(\d+)\. " + Regex.Escape(text)).Groups[1].Value;

        string AddAccount(string user, string password) =>
            Do("tap down", "tap \"Add Account\"", "type UserName " + user, "type Pwd " + password, "tap Login_btn");

        string NoticesOf(string user, string password)
        {
            AddAccount(user, password);
            return Do("tap \"Notice\"");
        }

        [Fact]
        public void NewsAreShownKeptForOfflineAndTheirFileAndLinkOpen()
        {
            SignIn("TLA0001T01", "teach123");
            var news = Notices();
            Assert.Contains("tabs: [News] | Notice | New Notice", news);
            Assert.Contains("1. School wins the state quiz | --> Our team won the state level quiz. | ", news);
            Assert.Contains("sdcard/QUASAREX/Doc/quiz.png", Do("item ListView1 1 downloads.png"));
            Assert.Contains("web: https://www.example.org/library", Do("item ListView1 2 link.png"));
            var offline = Do("back", "net off", "item listView 4");
            Assert.Contains("1. New library wing | --> The new library wing opens next week. | ", offline);
            Assert.Contains("| *image:  | *image: link.png | Notice by :- Principal", offline);
        }

        [Fact]
        public void NoticesToMeAreShownKeptForOfflineAndTheirFileOpens()
        {
            SignIn("TLA0001T01", "teach123");
            Notices();
            var mine = Do("tap \"Notice\"");
            Assert.Contains("1. Staff meeting | --> Staff meeting in the main hall at 3 pm. | ", mine);
            Assert.Contains("2. Exam duty roster", mine);
            Assert.Contains("sdcard/QUASAREX/Doc/roster.pdf", Do("item ListView1 2 downloads.png"));
            var offline = Do("net off", "item listView 4", "tap \"Notice\"");
            Assert.Contains("1. Staff meeting | --> Staff meeting in the main hall at 3 pm. | ", offline);
            Assert.Contains("| *image:  | *image:  | Notice by :- Principal", offline);
            Assert.DoesNotContain("Notice by :- Notice by", offline);
        }

        [Fact]
        public void NoticesToMeAreKeptOnceForEachAccount()
        {
            SignIn("TLA0001T02", "teach456");
            Notices();
            Do("tap \"Notice\"");
            AddAccount("TLA0001T01", "teach123");
            Notices();
            Do("tap \"Notice\"", "item listView 4", "tap \"Notice\"");
            Assert.Contains("ListView1 list: 2 rows", Do("net off", "item listView 4", "tap \"Notice\""));
        }

        [Fact]
        public void ATapWhereANoticeToMeWithoutAFileHasNoDownloadIconLeavesNoLoading()
        {
            SignIn("TLA0001T01", "teach123");
            Notices();
            Assert.DoesNotContain("-- popup LoadingPopupPage --", Do("tap \"Notice\"", "item ListView1 1 *"));
        }

        [Fact]
        public void SentNoticesAreListedAndDeleted()
        {
            SignIn("TLA0001T01", "teach123");
            Notices();
            var sent = Do("tap \"New Notice\"", "tap \"Sent Notices\"");
            Assert.Contains("1. Picnic Circular | The class picnic form is attached. Return it signed. | ", sent);
            Assert.Contains("2. Science Olympiad | Registrations for the Science Olympiad are open. | " +
                DateTime.Today.AddDays(-3).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + " 10:00:00 | V", sent);
            Assert.Contains("Do You Want To Delete ?", Do("item ListView1 1 \"Delete\""));
            Assert.Contains("Deleted Successfully", Do("answer OK"));
            sent = Do("answer OK");
            Assert.Contains("list: 1 rows", sent);
            Assert.DoesNotContain("Picnic", sent);
            Assert.DoesNotContain("Picnic", NoticesOf("TLA0001S001", "asha123"));
        }

        [Fact]
        public void PickedStudentsGetTheNoticeOnTheirNoticePageAndANotification()
        {
            SignIn("TLA0001T01", "teach123");
            Notices();
            var picked = Do("tap \"New Notice\"", "type Search_Entry ra", "tap \"Pick Students\"", "item lv 1 *", "item lv 2 *", "item lv 1 *");
            Assert.Contains("1. Asha Mohan Rao | TLA0001S001 | *image: \n", picked);
            Assert.Contains("2. Ravi Suresh Kumar | TLA0001S002 | *image: done_tick.png", picked);
            Do("tap \"Submit\"", "type Link_Entry https://www.example.org/sports");
            Send("Sports day");
            Assert.Matches(@"\d+\. Sports day \| About Sports day \| [^\n]* \| Ravi Suresh Kumar \| \[Delete\]", Do("tap \"Sent Notices\""));
            AddAccount("TLA0001S002", "ravi123");
            Relaunch();
            Assert.Contains("notification: Sports day: --> About Sports day", Do("wait 3"));
            var notices = Do("tap \"Notice\"");
            Assert.Contains(". Sports day | --> About Sports day | ", notices);
            Assert.Contains("web: https://www.example.org/sports", Do("item ListView1 " + Row(notices, "Sports day") + " link.png"));
        }

        [Fact]
        public void ANoticeReachesThePickedStudentsElseTheDivisionElseTheClass()
        {
            SignIn("TLA0001T01", "teach123");
            Notices();
            Do("tap \"New Notice\"");
            Send("Class news", "pick Medium_Pick English", "pick Class_Pick V");
            Send("Division news", "pick Div_Pick V-A");
            Send("Picked news", "type Search_Entry Ravi", "tap \"Pick Students\"", "item lv 1 *", "tap \"Submit\"");
            var kiran = NoticesOf("TLA0001S004", "kiran123");
            Assert.Contains("Class news", kiran);
            Assert.DoesNotContain("Division news", kiran);
            Assert.DoesNotContain("Picked news", kiran);
            var asha = NoticesOf("TLA0001S001", "asha123");
            Assert.Contains("Division news", asha);
            Assert.DoesNotContain("Picked news", asha);
            var ravi = NoticesOf("TLA0001S002", "ravi123");
            Assert.Contains("Picked news", ravi);
            Assert.DoesNotContain("Class news", NoticesOf("TLA0001S003", "meera123"));
        }

        [Fact]
        public void AnotherClassPickedDropsTheDivisionOfTheClassBefore()
        {
            SignIn("TLA0001T01", "teach123");
            Notices();
            Do("tap \"New Notice\"");
            Send("Class news", "pick Medium_Pick English", "pick Class_Pick VI", "pick Div_Pick VI-A", "pick Class_Pick V");
            Assert.Contains("Class news", NoticesOf("TLA0001S004", "kiran123"));
        }
    }
}
