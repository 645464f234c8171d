using System.Text;
using System.Text.Json;
using Xamarin.Forms;
using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 7: chat between students and teachers.</summary>
    public class ChatTests : PhoneTest
    {
        /// <summary>The other side's phone sends a message (send_date in the app's own form).</summary>
        static void Send(string from, string to, string text, string date = "")
        {
            var body = JsonSerializer.Serialize(new { user_id = from, to_id = to, text, send_date = date });
            using var client = new HttpClient();
            var answer = client.PostAsync(Environment.GetEnvironmentVariable("TELRILIA_SERVER") + "/Portal_API/api/teacherComm/",
                new StringContent(body, Encoding.UTF8, "text/json")).Result;
            Assert.Equal("\"success\"", answer.Content.ReadAsStringAsync().Result);
        }

        /// <summary>The conversation as the server keeps it.</summary>
        static string Talk(string from, string to)
        {
            using var client = new HttpClient();
            return client.GetStringAsync(Environment.GetEnvironmentVariable("TELRILIA_SERVER") + "/Portal_API/api/chatRetrieval?from_id=" + from + "&to_id=" + to).Result;
        }

        static int Count(string text, string part) => text.Split(part).Length - 1;

        /// <summary>Taps send, then types another message and taps send again before the first post is answered.</summary>
        void SendTwiceQuickly(string second)
        {
            var field = (Entry)global::Phone.Screen.Find("SendMsg_Text");
            var send = (View)global::Phone.Screen.Find("Send_Img");
            var tap = send.GestureRecognizers.OfType<TapGestureRecognizer>().Single();
            Phone.Loop.Post(() => { tap.SendTapped(send); field.Text = second; tap.SendTapped(send); });
            Phone.Loop.RunUntilIdle();
        }

        [Fact]
        public void StudentSeesTheirTeachersOpensOneWithItsHistoryAndSends()
        {
            SignIn("TLA0001S001", "asha123");
            var contacts = Do("tap \"Contacts\"");
            Assert.Contains("ListView1 list: 2 rows", contacts);
            Assert.Contains("1. Sunita Ramesh Sharma", contacts);
            Assert.Contains("2. Prakash Venkat Iyer", contacts);
            var talk = Do("item ListView1 1");
            Assert.Contains("1. Good evening ma'am, is the maths test on Monday? | 18:05", talk);
            Assert.Contains("2. Yes, chapters 3 and 4.", talk);
            Assert.Contains("3. Thank you ma'am.", Do("type SendMsg_Text Thank you ma'am.", "tap Send_Img"));
            Relaunch();
            Assert.Contains("3. Thank you ma'am.", Do("net off", "tap \"Contacts\"", "item ListView1 1"));
        }

        /// <summary>Signs in the first student, lists their teachers, adds the second student's account and lists theirs.</summary>
        void ContactsOfTwoStudents(string first, string password, string second, string password2)
        {
            SignIn(first, password);
            Do("tap \"Contacts\"", "back", "tap down", "tap \"Add Account\"", "type UserName " + second, "type Pwd " + password2, "tap Login_btn", "tap \"Contacts\"", "back");
        }

        [Fact]
        public void OfflineContactsKeepEveryTeacherOfTheLastList()
        {
            ContactsOfTwoStudents("TLA0001S004", "kiran123", "TLA0001S001", "asha123");
            var contacts = Do("net off", "tap \"Contacts\"");
            Assert.Contains("ListView1 list: 2 rows", contacts);
            Assert.Contains("1. Sunita Ramesh Sharma", contacts);
            Assert.Contains("2. Prakash Venkat Iyer", contacts);
        }

        [Fact]
        public void OfflineContactsKeepNoTeacherOfAnEarlierLongerList()
        {
            ContactsOfTwoStudents("TLA0001S001", "asha123", "TLA0001S004", "kiran123");
            var contacts = Do("net off", "tap \"Contacts\"");
            Assert.Contains("ListView1 list: 1 rows", contacts);
            Assert.Contains("1. Prakash Venkat Iyer", contacts);
        }

        [Fact]
        public void AFirstConversationAsksForTheFirstMessageAndTheTeacherGetsIt()
        {
            SignIn("TLA0001S002", "ravi123");
            Assert.Contains("ListView1 list: 0 rows -                Send Your First Message", Do("tap \"Contacts\"", "item ListView1 1"));
            var talk = Do("type SendMsg_Text Good morning ma'am.", "tap Send_Img");
            Assert.DoesNotContain("Send Your First Message", talk);
            Assert.Contains("1. Good morning ma'am.", talk);
            Do("back", "back", "tap down", "tap \"Add Account\"", "type UserName TLA0001T01", "type Pwd teach123", "tap Login_btn");
            Assert.Contains("1. Ravi Suresh Kumar | Good morning ma'am.", Do("tap \"Contacts\""));
        }

        [Fact]
        public void TeacherSeesWhoWroteWithTheLastMessageAndReplies()
        {
            SignIn("TLA0001T01", "teach123");
            var contacts = Do("tap \"Contacts\"");
            Assert.Contains("1. Asha Mohan Rao | Yes, chapters 3 and 4.", contacts);
            Assert.Contains("2. Lakshmi Menon | The lab keys are with me.", contacts);
            Assert.Contains("3. Prakash Venkat Iyer | Can you take my class on Friday?", contacts);
            Assert.Contains("1. Good evening ma'am, is the maths test on Monday?", Do("item ListView1 1"));
            Assert.Contains("3. Bring your geometry box.", Do("type SendMsg_Text Bring your geometry box.", "tap Send_Img"));
            Assert.Contains("1. Asha Mohan Rao | Bring your geometry box.", Do("back", "back", "tap \"Contacts\""));
        }

        [Fact]
        public void StudentSeesTheTeachersNewMessageWhileTheConversationIsOpen()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap \"Contacts\"", "item ListView1 1");
            Send("TLA0001T01", "TLA0001S001", "Also revise chapter 2.");
            Assert.Contains("3. Also revise chapter 2.", Do("wait 6"));
        }

        [Fact]
        public void TeacherSeesTheStudentsNewMessageWhileTheConversationIsOpen()
        {
            SignIn("TLA0001T01", "teach123");
            Do("tap \"Contacts\"", "item ListView1 1");
            Send("TLA0001S001", "TLA0001T01", "Okay ma'am.");
            Assert.Contains("3. Okay ma'am.", Do("wait 6"));
        }

        [Fact]
        public void AConversationOpenedAgainStillSeesNewMessages()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap \"Contacts\"", "item ListView1 1", "back", "wait 3", "item ListView1 1");
            Send("TLA0001T01", "TLA0001S001", "Also revise chapter 2.");
            Assert.Contains("3. Also revise chapter 2.", Do("wait 6"));
        }

        [Theory]
        [InlineData("TLA0001S001", "asha123", "TLA0001T01", "Also revise chapter 2.")]
        [InlineData("TLA0001T01", "teach123", "TLA0001S001", "Okay ma'am.")]
        public void AConversationLeftByTheMenuAndOpenedAgainShowsTheNewMessage(string user, string password, string other, string message)
        {
            SignIn(user, password);
            Do("tap \"Contacts\"", "item ListView1 1", "item listView 1", "tap \"Contacts\"", "item ListView1 1");
            Send(other, user, message);
            var talk = Do("wait 6");
            Assert.Contains("ListView1 list: 3 rows", talk);
            Assert.Contains("3. " + message, talk);
        }

        [Theory]
        [InlineData("TLA0001S001", "asha123", "TLA0001T01", "Thank you ma'am.", "See you on Monday.")]
        [InlineData("TLA0001T01", "teach123", "TLA0001S001", "Bring your geometry box.", "And a ruler.")]
        public void AMessageSentWhileThePreviousIsPostingReachesTheOtherSideOnce(string user, string password, string other, string first, string second)
        {
            SignIn(user, password);
            Do("tap \"Contacts\"", "item ListView1 1", "type SendMsg_Text " + first);
            SendTwiceQuickly(second);
            Do("tap Send_Img");
            var talk = Talk(other, user);
            Assert.Equal(1, Count(talk, first));
            Assert.Equal(1, Count(talk, second));
        }

        [Fact]
        public void MessageSentOfflineGoesToItsOwnTeacherWhenAnotherConversationOpensOnline()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap \"Contacts\"", "item ListView1 1", "net off");
            Assert.Contains("3. I was absent today.", Do("type SendMsg_Text I was absent today.", "tap Send_Img"));
            Do("back", "net on", "item ListView1 2");
            Do("back", "back", "tap down", "tap \"Add Account\"", "type UserName TLA0001T01", "type Pwd teach123", "tap Login_btn");
            Assert.Contains("1. Asha Mohan Rao | I was absent today.", Do("tap \"Contacts\""));
        }

        [Fact]
        public void ServerMessagesAreOrderedByDateNotByTheirText()
        {
            Send("TLA0001T01", "TLA0001S002", "Holiday homework is on the portal.", "2025-Jan-31 10:00:00");
            Send("TLA0001T01", "TLA0001S002", "School reopens on Monday.", "2025-Feb-1 9:00:5:80");
            Send("TLA0001T01", "TLA0001S002", "Bring the atlas.", "2025-Feb-1 9:00:5:160");
            SignIn("TLA0001S002", "ravi123");
            var talk = Do("tap \"Contacts\"", "item ListView1 1");
            Assert.Contains("1. Holiday homework is on the portal.", talk);
            Assert.Contains("2. School reopens on Monday.", talk);
            Assert.Contains("3. Bring the atlas.", talk);
        }

        [Fact]
        public void NewMessagesJoinTheKeptHistoryInDateOrder()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap \"Contacts\"", "item ListView1 1");
            Relaunch();
            Send("TLA0001T01", "TLA0001S001", "Test marks are out.", "2025-Jan-31 10:00:00");
            Send("TLA0001T01", "TLA0001S001", "Well done, Asha.", "2025-Feb-1 9:00:00");
            var talk = Do("tap \"Contacts\"", "item ListView1 1", "wait 6");
            Assert.Contains("3. Test marks are out.", talk);
            Assert.Contains("4. Well done, Asha.", talk);
        }
    }
}
