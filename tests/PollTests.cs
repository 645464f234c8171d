using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 9: a teacher asks a poll, the students it is for answer, the teacher sees the counts.</summary>
    public class PollTests : PhoneTest
    {
        string SignInAgain(string user, string password)
        {
            Do("tap down", "tap \"Logout\"", "answer OK");
            return SignIn(user, password);
        }

        /// <summary>The teacher's Poll tile: To send "Other", medium English, the picks given, two options, Save.</summary>
        string Ask(string question, params string[] picks)
        {
            Do("tap \"Poll\"", "pick Pick Other", "pick Medium_Pick English");
            foreach (var p in picks) Do(p);
            return Do("type Poll_que " + question, "type op1 Yes", "type op2 No", "tap save_poll");
        }

        string Answer(int row, string option) =>
            Do("item ListView1 " + row + " pick \"Select Option\" " + option, "item ListView1 " + row + " \"Submit\"");

        [Fact]
        public void TeacherSavesAPollOnlyWithWhoItIsFor()
        {
            SignIn("TLA0001T01", "teach123");
            Assert.Contains("Please select 'To send'", Do("tap \"Poll\"", "tap save_poll"));
            Do("answer Ok", "back");
            Assert.Contains("Uploaded Successfully", Ask("Bring an umbrella?", "pick Class_Pick V"));
            var page = Do("answer OK");
            Assert.Contains("Poll_que entry: \n", page);
            Assert.Contains("Div_Pick picker: (Select Division) {V-A|V-B}", page);
            Assert.Contains("Subjects_Pick picker: (Select Subject) {Mathematics|English|Science}", page);
            Assert.Contains("Bring an umbrella?", Do("back", "tap \"Poll Status\""));
        }

        [Fact]
        public void StudentAnswersThePollInItsRowUntilNoneIsLeft()
        {
            SignIn("TLA0001S001", "asha123");
            var polls = Do("tap \"Poll\"");
            Assert.Contains("1. Created By :Sunita Ramesh Sharma | Poll Date :", polls);
            Assert.Contains("TO : Other | Which day suits the class picnic? | picker:  {Friday|Saturday} | [Submit]", polls);
            Assert.Contains("Please select any Option", Do("item ListView1 1 \"Submit\""));
            Do("answer OK");
            Assert.Contains("Uploaded Successfully", Answer(1, "Friday"));
            Assert.Contains("No Poll", Do("answer OK"));
        }

        [Fact]
        public void PullingThePollListToRefreshEndsTheRefresh()
        {
            SignIn("TLA0001S001", "asha123");
            Do("tap \"Poll\"");
            var list = (Xamarin.Forms.ListView)global::Phone.Screen.Find("ListView1");
            Phone.Loop.Post(list.BeginRefresh);
            Phone.Loop.RunUntilIdle();
            Assert.False(list.IsRefreshing);
        }

        [Fact]
        public void TeacherSeesTheCountAndShareOfEachAnswer()
        {
            SignIn("TLA0001T01", "teach123");
            var status = Do("tap \"Poll Status\"", "item ListView1 1 \"View.png\"");
            Assert.Contains("que_Text \"Poll Question : Which day suits the class picnic?\"", status);
            Assert.Contains("1. Poll Options | Friday | Total Response | 0 | Total Response in Percentage | 0 | %", status);
            Assert.Contains("2. Poll Options | Saturday | Total Response | 1 | Total Response in Percentage | 100 | %", status);
        }

        [Fact]
        public void APollToAllReachesEveryStudent()
        {
            SignIn("TLA0001T02", "teach456");
            Do("tap \"Poll\"", "pick Pick All", "type Poll_que Sports on Saturday?", "type op1 Yes", "type op2 No", "tap save_poll", "answer OK");
            SignInAgain("TLA0001S003", "meera123");
            Assert.Contains("TO : All | Sports on Saturday? | picker:  {Yes|No}", Do("tap \"Poll\""));
        }

        [Fact]
        public void TeacherWithNoNetworkGoesBackToTheTeacherHome()
        {
            SignIn("TLA0001T01", "teach123");
            Assert.Contains("No Internet", Do("tap \"Poll\"", "net off", "tap save_poll"));
            Assert.Contains("HOME (Home_Tech)", Do("answer OK"));
        }

        [Fact]
        public void TeacherIsToldWhenTheServerFailsAfterTheMediumIsPicked()
        {
            SignIn("TLA0001T01", "teach123");
            Do("tap \"Poll\"", "pick Pick Other");
            ServerDown();
            Assert.Contains("No Data", Do("pick Medium_Pick English"));
        }

        [Fact]
        public void TeacherIsToldWhenTheServerFailsAfterTheClassIsPickedAndOnSave()
        {
            SignIn("TLA0001T01", "teach123");
            Do("tap \"Poll\"", "pick Pick Other", "pick Medium_Pick English");
            ServerDown();
            Assert.Contains("No Data", Do("pick Class_Pick V"));
            Assert.Contains("No Data", Do("answer OK"));
            Do("answer OK", "type Poll_que Bring an umbrella?", "type op1 Yes", "type op2 No");
            Assert.Contains("Error while Uploading Please Try Again", Do("tap save_poll"));
        }

        [Fact]
        public void OnlyTheStudentsOfThePickedDivisionAndSubjectSeeThePoll()
        {
            SignIn("TLA0001T02", "teach456");
            Ask("Extra English class?", "pick Class_Pick V", "pick Div_Pick V-B", "pick Subjects_Pick English");
            Do("answer OK");
            SignInAgain("TLA0001S004", "kiran123");
            Assert.Contains("1. Created By :Prakash Venkat Iyer | Poll Date :", Do("tap \"Poll\""));
            Assert.Contains("Extra English class? | picker:  {Yes|No}", Phone.Screen());
            SignInAgain("TLA0001S001", "asha123");
            Assert.DoesNotContain("Extra English class?", Do("tap \"Poll\""));
        }

        [Fact]
        public void CountsAndSharesComeFromTheAnswersGiven()
        {
            SignIn("TLA0001T01", "teach123");
            Ask("Quiz on Friday?", "pick Class_Pick V");
            Do("answer OK");
            foreach (var (user, password, option) in new[] { ("TLA0001S001", "asha123", "No"), ("TLA0001S004", "kiran123", "No"), ("TLA0001S002", "ravi123", "Yes") })
            {
                SignInAgain(user, password);
                Do("tap \"Poll\"");
                Answer(1, option);
                Do("answer OK");
            }
            SignInAgain("TLA0001T01", "teach123");
            var status = Do("tap \"Poll Status\"", "item ListView1 1 \"View.png\"");
            Assert.Contains("Yes | Total Response | 1 | Total Response in Percentage | 33.33 | %", status);
            Assert.Contains("No | Total Response | 2 | Total Response in Percentage | 66.67 | %", status);
            Do("back");
            SignInAgain("TLA0001S003", "meera123");
            Assert.DoesNotContain("Quiz on Friday?", Do("tap \"Poll\""));
        }
    }
}
