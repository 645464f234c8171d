using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 8: homework (daily activity) posted with a picture, edited and deleted by the teacher, seen by the student.</summary>
    public class HomeworkTests : PhoneTest
    {
        static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd"), Yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
        static string Shown(string day) => DateTime.Parse(day).ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);

        readonly string picture = Path.Combine(Path.GetTempPath(), "hw" + Guid.NewGuid().ToString("N")[..6] + ".png");

        public HomeworkTests() => File.WriteAllBytes(picture, new byte[] { 1, 2, 3 });

        /// <summary>The teacher fills Daily Activity up to Next; returns the students' screen.</summary>
        string Fill(string subject, string day, string homework, bool withPicture = false)
        {
            Do("tap \"Daily Activity\"", "pick Medium_Pick English", "pick Class_Pick V", "pick Div_Pick V-A", "pick Subjects_Pick " + subject,
                "pick Date_Pick " + day, "type Hw " + homework, "type DA Practice");
            if (withPicture) Assert.Contains("FileName_Entry entry: " + Path.GetFileName(picture), Do("tap \"Choose Picture\"", "file " + picture));
            return Do("tap \"Next\"");
        }

        string Save() { Assert.Contains("Updated Successfully", Do("tap \"Save\"")); return Do("answer OK"); }

        string Open(string day) => Do("tap \"Edit Daily Activity\"", "pick Date_Pick " + day, "tap \"Get Data\"", "item ListView1 1");

        [Fact]
        public void TeacherPostsHomeworkWithAPictureAndNotes()
        {
            SignIn("TLA0001T01", "teach123");
            Assert.Contains("2. 2 | Ravi Suresh Kumar | entry: ", Fill("Mathematics", Today, "Read chapter 5", true));
            Do("item lv 2 type Bring the ruler");
            Assert.Contains("HOME (Home_Tech)", Save());
            var popup = Open(Today);
            Assert.Contains("HomeWork_txt entry: Read chapter 5", popup);
            Assert.Contains("2. Ravi Suresh Kumar | 2 | entry: Bring the ruler", popup);
            var url = Environment.GetEnvironmentVariable("TELRILIA_SERVER") + "/School_portal/staff/homework/TLA0001T01_" + Path.GetFileName(picture);
            Assert.Contains("Img_To_disp image: " + url, popup);
            Assert.Equal(new byte[] { 1, 2, 3 }, new HttpClient().GetByteArrayAsync(url).Result);
        }

        [Fact]
        public void TeacherChoosingAMediumWhileTheServerIsDownIsToldNoData()
        {
            SignIn("TLA0001T01", "teach123");
            Do("tap \"Daily Activity\"");
            ServerDown();
            Assert.Contains("alert: Notification: No Data [OK]", Do("pick Medium_Pick English"));
        }

        [Fact]
        public void TeacherChoosingAClassWhileTheServerIsDownIsToldNoDataAndTheLoadingCloses()
        {
            SignIn("TLA0001T01", "teach123");
            Do("tap \"Daily Activity\"", "pick Medium_Pick English");
            ServerDown();
            Assert.Contains("alert: Notification: No Data [OK]", Do("pick Class_Pick V"));
            Assert.DoesNotContain("LoadingPopupPage", Do("answer OK", "answer OK"));
        }

        [Fact]
        public void TeacherEditsHomeworkThenDeletesIt()
        {
            SignIn("TLA0001T01", "teach123");
            Assert.Contains("Img_To_disp image: " + Environment.GetEnvironmentVariable("TELRILIA_SERVER") + "/School_portal/staff/homework/TLA0001T01_fractions.png", Open(Yesterday));
            Do("type HomeWork_txt Exercise 4.3", "item lv 2 type See me", "tap \"Browse\"", "file " + picture, "tap \"Update\"", "answer OK");
            var popup = Do("item ListView1 1");
            Assert.Contains("HomeWork_txt entry: Exercise 4.3", popup);
            Assert.Contains("1. Asha Mohan Rao | 1 | entry: Revise lesson 3 as well", popup);
            Assert.Contains("2. Ravi Suresh Kumar | 2 | entry: See me", popup);
            Assert.Contains("TLA0001T01_" + Path.GetFileName(picture), popup);
            Do("tap \"delete\"", "answer OK", "answer OK");
            Assert.Contains("No Activity For This Day", Do("tap \"Get Data\""));
        }

        [Fact]
        public void StudentSeesHomeworkDatesAndTheirDayAlsoOffline()
        {
            SignIn("TLA0001S001", "asha123");
            Assert.Contains("1. " + Shown(Yesterday), Do("tap \"Daily Activity\""));
            var line = "1. Mathematics | Sunita Ramesh Sharma | Fractions revision | Exercise 4.2, questions 1 to 10 | Revise lesson 3 as well";
            Assert.Contains(line, Do("item ListView1 1"));
            Do("back", "back", "back", "net off");
            Assert.Contains("1. " + Shown(Yesterday), Do("tap \"Daily Activity\""));
            Assert.Contains(line, Do("item ListView1 1"));
        }

        [Fact]
        public void StudentKeepsTheirHomeworkOfflineWhenTheServerIsDown()
        {
            SignIn("TLA0001S001", "asha123");
            Assert.Contains("1. " + Shown(Yesterday), Do("tap \"Daily Activity\""));
            Do("back");
            ServerDown();
            Assert.Contains("alert: Notification: No Data !!! [OK]", Do("tap \"Daily Activity\""));
            Do("answer OK", "net off");
            Assert.Contains("1. " + Shown(Yesterday), Do("tap \"Daily Activity\""));
            Assert.Contains("Mathematics | Sunita Ramesh Sharma | Fractions revision", Do("item ListView1 1"));
        }

        [Fact]
        public void HomeworkIsGroupedByDateNewestFirst()
        {
            SignIn("TLA0001T01", "teach123");
            Fill("Science", Yesterday, "Draw a leaf");
            Save();
            Fill("Mathematics", Today, "Table of 7");
            Save();
            Do("tap down", "tap \"Logout\"", "answer OK");
            SignIn("TLA0001S002", "ravi123");
            var dates = Do("tap \"Daily Activity\"");
            Assert.Contains("list: 2 rows", dates);
            Assert.True(dates.IndexOf(Shown(Today)) < dates.IndexOf(Shown(Yesterday)));
            var day = Do("item ListView1 2");
            Assert.Contains("list: 2 rows", day[day.IndexOf("DailyActivity_View")..]);
            Assert.Contains("Mathematics | Sunita Ramesh Sharma | Fractions revision", day);
            Assert.Contains("Science | Sunita Ramesh Sharma | Practice | Draw a leaf", day);
        }

        [Fact]
        public void EachStudentGetsTheirOwnNote()
        {
            SignIn("TLA0001T01", "teach123");
            var rows = Fill("Mathematics", Yesterday, "Exercise 4.2");
            Assert.Contains("1. 1 | Asha Mohan Rao | entry: Revise lesson 3 as well", rows);
            Assert.Contains("2. 2 | Ravi Suresh Kumar | entry: \n", rows.Replace("\r", ""));
            Do("item lv 2 type Finish the chart");
            Save();
            Do("tap down", "tap \"Logout\"", "answer OK");
            SignIn("TLA0001S002", "ravi123");
            var day = Do("tap \"Daily Activity\"", "item ListView1 1");
            Assert.Contains("1. Mathematics | Sunita Ramesh Sharma | Practice | Exercise 4.2 | Finish the chart", day);
            Assert.DoesNotContain("2. Mathematics", day);
            Assert.DoesNotContain("Revise lesson 3", day);
        }
    }
}
