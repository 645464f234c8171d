using System.Globalization;
using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 10: a lecture's attendance taken and updated, the staff log added, a date's logs viewed.</summary>
    public class TeacherAttendanceTests : PhoneTest
    {
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");
        static string Shown(int days) => DateTime.Today.AddDays(days).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);

        string Attendance()
        {
            SignIn("TLA0001T01", "teach123");
            return Do("item listView 2");
        }

        [Fact]
        public void TakingALecturesAttendanceShowsItDone()
        {
            var lectures = Attendance();
            Assert.Contains("1. Mathematics | V-A | " + Shown(0) + " 09:00:00", lectures);
            Assert.Contains("3. Science | V-A", lectures);
            Assert.DoesNotContain("Attendance Done", lectures);
            Assert.Contains("1 | Asha Mohan Rao | [P]", Do("item ListView1 1"));
            Assert.Contains("1 | Asha Mohan Rao | [A]", Do("item lv 1 \"P\""));
            Assert.Contains("Uploaded Successfully", Do("tap \"Save\""));
            lectures = Do("answer OK");
            Assert.Contains("1. Mathematics | V-A | " + Shown(0) + " 09:00:00 | " + Shown(0) + " 09:45:00 | Attendance Done", lectures);
            Assert.Contains("2. Mathematics | VI-A | " + Shown(0) + " 10:45:00 | " + Shown(0) + " 11:30:00\n", lectures);
        }

        [Fact]
        public void SavingAttendanceWithTheServerDownAsksToTryAgain()
        {
            Attendance();
            Do("item ListView1 1");
            ServerDown();
            Assert.Contains("Error while Uploading Please Try Again", Do("tap \"Save\""));
        }

        [Fact]
        public void UpdatingALecturesAttendanceKeepsItsActivityHomeworkAndNewMarks()
        {
            Attendance();
            Do("type DA Fractions", "type Hw Page 12", "item ListView1 1", "tap \"Save\"", "answer OK", "tap \"Attendance/Log\"");
            Assert.Contains("1. Attendance | " + Shown(0) + " 09:00:00 | " + Shown(0) + " 09:45:00 | Mathematics - V-A", Do("tap \"Get Data\""));
            var update = Do("item ListView1 1");
            Assert.Contains("DA_Lbl \"Daily Activity : Fractions\"", update);
            Assert.Contains("Hw_Lbl \"Home Work : Page 12\"", update);
            Assert.Contains("2 | Ravi Suresh Kumar | [A] | +", update);
            Do("item lv 2 \"A\"", "item lv 1 \"+\"", "type Entry_Remark Came late", "tap \"OK\"");
            Assert.Contains("Updated Successfully", Do("tap \"Update\""));
            update = Do("answer OK", "item ListView1 1");
            Assert.Contains("1 | Asha Mohan Rao | [P] | !", update);
            Assert.Contains("2 | Ravi Suresh Kumar | [P] | +", update);
            Assert.Contains("Hw_Lbl \"Home Work : Page 12\"", update);
        }

        [Fact]
        public void AStaffLogIsAddedOnItsDateWithItsTimes()
        {
            Attendance();
            Do("tap \"Log Entry\"", "pick Date_Pick " + Day(-2), "pick startTime_Pick_HH 10", "pick startTime_Pick_MM 15",
                "pick endTime_Pick_HH 11", "pick endTime_Pick_MM 05", "type Log_Text Met the parents");
            Assert.Contains("Uploaded Successfully", Do("tap \"Save\""));
            Do("answer OK", "tap \"Attendance/Log\"", "pick Date_Pick " + Day(-2));
            Assert.Contains("1. Log | " + Shown(-2) + " 10:15:00 | " + Shown(-2) + " 11:05:00 | Met the parents", Do("tap \"Get Data\""));
        }

        [Fact]
        public void UpdatingAttendanceWithTheServerDownAsksToTryAgainAndClosesTheForm()
        {
            Attendance();
            Do("item ListView1 1", "tap \"Save\"", "answer OK", "tap \"Attendance/Log\"", "tap \"Get Data\"", "item ListView1 1");
            ServerDown();
            Assert.Contains("Error while Updating Please Try Again", Do("tap \"Update\""));
            Assert.DoesNotContain("Attendance_Update_Tech", Do("answer OK"));
        }

        [Fact]
        public void SavingAStaffLogWithTheServerDownAsksToTryAgainAndKeepsTheForm()
        {
            Attendance();
            Do("tap \"Log Entry\"", "pick startTime_Pick_HH 10", "pick startTime_Pick_MM 15", "pick endTime_Pick_HH 11", "pick endTime_Pick_MM 05",
                "type Log_Text Met the parents");
            ServerDown();
            Assert.Contains("Error while Uploading Please Try Again", Do("tap \"Save\""));
            Assert.Contains("Log_Text editor: Met the parents", Do("answer OK"));
        }

        [Fact]
        public void ADatesLogOpensToUpdateItsRemarkOrToBeDeleted()
        {
            Attendance();
            var day = Do("tap \"Attendance/Log\"", "pick Date_Pick " + Day(-1), "tap \"Get Data\"");
            Assert.Contains("1. Log | " + Shown(-1) + " 14:00:00 | " + Shown(-1) + " 15:00:00 | Prepared the unit test papers", day);
            Assert.Contains("St_Time \"" + Shown(-1) + " 14:00:00\"", Do("item ListView1 1"));
            Assert.Contains("Updated Successfully", Do("type Log_Text Checked papers", "tap \"Update\""));
            Assert.Contains("1. Log | " + Shown(-1) + " 14:00:00 | " + Shown(-1) + " 15:00:00 | Checked papers", Do("answer OK", "tap \"Get Data\""));
            Do("item ListView1 1", "tap \"Delete\"");
            Assert.Contains("Deleted Successfully", Do("answer OK"));
            Assert.Contains("No Attendance/Log.", Do("answer OK", "tap \"Get Data\""));
        }

        [Fact]
        public void AStudentOnLeaveIsShownAbsentOnlyWithinTheLeave()
        {
            Attendance();
            Assert.Contains("2 | Ravi Suresh Kumar | [A]", Do("item ListView1 1"));
            Do("back", "pick Date_Pick " + Day(2), "tap \"Get Lecture\"");
            var later = Do("item ListView1 1");
            Assert.Contains("1 | Asha Mohan Rao | [P]", later);
            Assert.Contains("2 | Ravi Suresh Kumar | [P]", later);
        }

        [Fact]
        public void MarksAreSavedForTheirLectureAndDateOnly()
        {
            Attendance();
            Do("item ListView1 1", "item lv 1 \"P\"", "item lv 1 \"A\"", "item lv 2 \"A\"", "tap \"Save\"", "answer OK");
            Assert.DoesNotContain("Attendance Done", Do("pick Date_Pick " + Day(1), "tap \"Get Lecture\""));
            Do("tap \"Attendance/Log\"", "tap \"Get Data\"");
            var update = Do("item ListView1 1");
            Assert.Contains("1 | Asha Mohan Rao | [P]", update);
            Assert.Contains("2 | Ravi Suresh Kumar | [P]", update);
        }

        [Fact]
        public void ALogNeedsItsStartAndEndTimes()
        {
            Attendance();
            Do("tap \"Log Entry\"", "pick startTime_Pick_HH 10", "pick startTime_Pick_MM 15", "pick endTime_Pick_HH 11");
            Assert.Contains("Please Select All The Fields", Do("tap \"Save\""));
            Assert.Contains("No Attendance/Log.", Do("answer OK", "tap \"Attendance/Log\"", "tap \"Get Data\""));
        }
    }
}
