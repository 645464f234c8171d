using Rg.Plugins.Popup.Pages;

namespace TelriLia.Teacher
{
    public class Attendance_Update_Tech : PopupPage
    {
        public Attendance_Update_Tech(string log_id, string date, string lect_id)
        {
        }
    }
}
