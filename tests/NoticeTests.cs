using System.Text.RegularExpressions;
using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 6: the student's notices and news, the picture view and the Android notifications.</summary>
    public class NoticeTests : PhoneTest
    {
        static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        [Fact]
        public void NoticesAreShownKeptForOfflineAndTheirFileIsFetchedOnceAndTheirLinkOpens()
        {
            SignIn("TLA0001S001", "asha123");
            var notices = Do("tap \"Notice\"");
            Assert.Contains("1. Picnic Circular | --> The class picnic form is attached. Return it signed. | ", notices);
            Assert.Contains("| *image: downloads.png | *image:  | Notice by :- Sunita Ramesh Sharma", notices);
            Assert.Contains("4. Science Olympiad", notices);
            Assert.Contains("opened: content://", Do("item ListView1 1 downloads.png"));
            Assert.Contains("web: https://www.example.org/olympiad", Do("item ListView1 4 link.png"));
            var offline = Do("back", "net off", "back", "tap \"Notice\"");
            Assert.Contains("4. Picnic Circular", offline);
            Assert.Contains("| *image:  | *image:  | Notice by :- Principal", offline);
            Assert.DoesNotContain("Notice by :- Notice by", offline);
            Assert.Equal(2, Count(Do("item ListView1 4 downloads.png"), "picnic.pdf"));
        }

        [Fact]
        public void ATapWhereANoticeWithoutAFileHasNoDownloadIconLeavesNoLoading()
        {
            SignIn("TLA0001S001", "asha123");
            Assert.DoesNotContain("-- popup LoadingPopupPage --", Do("tap \"Notice\"", "item ListView1 2 *"));
            Assert.DoesNotContain("-- popup LoadingPopupPage --", Do("back", "tap \"News\"", "item ListView1 2 *"));
        }

        [Fact]
        public void NewsAreShownKeptForOfflineAndTheirFileOpens()
        {
            SignIn("TLA0001S003", "meera123");
            var news = Do("tap \"News\"");
            Assert.Contains("1. School wins the state quiz | --> Our team won the state level quiz. | ", news);
            Assert.Contains("2. New library wing", news);
            Assert.Contains("sdcard/QUASAREX/Doc/quiz.png", Do("item ListView1 1 downloads.png"));
            Assert.Contains("web: https://www.example.org/library", Do("item ListView1 2 link.png"));
            var offline = Do("back", "net off", "back", "tap \"News\"");
            Assert.Contains("1. New library wing | --> The new library wing opens next week. | ", offline);
            Assert.Contains("| *image:  | *image: link.png | Notice by :- Principal", offline);
        }

        [Fact]
        public void ANoticeWithAPictureOpensThePictureView()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap \"Notice\"");
            Assert.DoesNotContain("-- popup Notice_ImgShow --", Do("item ListView1 1"));
            var picture = Do("item ListView1 3");
            Assert.Contains("-- popup Notice_ImgShow --\n    img image: (picture)", picture);
            Do("back", "net off");
            Assert.Contains("img image: (picture)", Do("item ListView1 3"));
        }

        [Fact]
        public void TodaysUnreadNoticesAndNewsEachGetOneNotification()
        {
            SignIn("TLA0001S001", "asha123");
            Relaunch();
            var shade = Do("wait 3");
            Assert.Contains("notification: Picnic Circular: --> The class picnic form is attached. Return it signed.\n", shade);
            Assert.Contains("notification: Fee Reminder: --> Please pay the term fee before the end of this month.\n", shade);
            Assert.Contains("notification: School wins the state quiz: --> Our team won the state level quiz. (picture)", shade);
            Assert.DoesNotContain("Well done", shade);
            Assert.DoesNotContain("Olympiad", shade);
            Assert.DoesNotContain("library", shade);
            Relaunch();
            Assert.DoesNotContain("notification:", Do("wait 2"));
        }

        [Fact]
        public void NoticesSeenOnThePageGetNoneAndAreNewForAnotherAccount()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap \"Notice\"");
            Relaunch();
            var shade = Do("wait 3");
            Assert.Contains("notification: School wins the state quiz", shade);
            Assert.Equal(1, Count(shade, "notification:"));
            Do("tap down", "tap \"Add Account\"", "type UserName TLA0001S004", "type Pwd kiran123", "tap Login_btn");
            Relaunch();
            shade = Do("wait 3");
            Assert.Contains("notification: Fee Reminder", shade);
            Assert.Contains("notification: School wins the state quiz", shade);
            Assert.DoesNotContain("Picnic", shade);
        }

        [Fact]
        public void ASignedOutPhonePostsNone()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap down", "tap \"Logout\"", "answer OK");
            Relaunch();
            Assert.DoesNotContain("notification:", Do("wait 2"));
        }
    }
}
