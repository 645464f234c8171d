using Xamarin.Forms;

namespace TelriLia.Teacher
{
    public class Attendance_Tabbed_Page_Tech : TabbedPage
    {
        public Attendance_Tabbed_Page_Tech()
        {
            Title = "ATTENDANCE";
            Children.Add(new Lecture_Tech());
            Children.Add(new Attendance_view_Tech());
            Children.Add(new Attendance_Log_Tech());
        }
    }
}
