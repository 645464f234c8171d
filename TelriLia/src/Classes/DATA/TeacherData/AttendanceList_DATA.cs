/*
 * Shapes the attendance and daily-activity data a teacher works with. AttendanceList and
 * StudAttendArray hold Xamarin.Forms Color and text members next to the student values.
 * lectAttendanceDetail and Attendance_Update_POST carry the same lecture-level fields, and their
 * per-student entries have the same shape; they differ only in using an array or a List. The
 * activity types pair a header with per-student homework entries, and the edit entries add a name,
 * a roll number and selection state.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace TelriLia.Classes.DATA.TeacherData
{
    public class AttendanceList
    {
        /// <summary>
        /// ID is the only int here; every other identifier in these classes, studid included, is a
        /// string.
        /// </summary>
        public int ID { get; set; }
        public string rollno { get; set; }
		public string studid{ get; set; }
        public string name { get; set; }
		public string remark { get; set; }

		public bool ispresent { get; set; }
		public string Present_Text { get; set; }
		public Color clr { get; set; }

		public string from_date { get; set; }

		public string to_date { get; set; }

		public string reason { get; set; }
	}

	/// <summary>
	/// Has the same property names as Attendance_Update_POST. Here studAttendArray is an array of
	/// studAttendanceDetail rather than a List of StudAttendArray_Post, so renaming a field in one
	/// type does not change the other.
	/// </summary>
	public class lectAttendanceDetail
	{
		public studAttendanceDetail[] studAttendArray { get; set; }

		public string divid { get; set; }

		public string subjid { get; set; }

		public string staffid { get; set; }

		public string str_time { get; set; }

		public string end_time { get; set; }

		public string ayid { get; set; }

		public string userid { get; set; }

		public string remark { get; set; }

		public string type { get; set; }

		public string logid { get; set; }

		public string instid { get; set; }

		public string lectid { get; set; }

		public string dailyActivity { get; set; }

		public string homework { get; set; }
	}

	public class studAttendanceDetail
	{
		public string studid { get; set; }

		public string attend_date { get; set; }

		public bool ispresent { get; set; }

		public string remark { get; set; }

		public string user_id { get; set; }
	}

	/// <summary>
	/// Unlike the POST shapes, it carries display names (mediumname, classname, divname, subjname)
	/// beside the ids. It has no staffid, ayid, userid, remark, type, logid or instid.
	/// </summary>
	public class Attendance_Update {
		public List<StudAttendArray> studAttendArray { get; set; }

		public string lectid { get; set; }

		public string mediumname { get; set; }

		public string classname { get; set; }

		public string divid { get; set; }

		public string divname { get; set; }

		public string subjid { get; set; }

		public string subjname { get; set; }

		public string str_time { get; set; }

		public string end_time { get; set; }

		public string homework { get; set; }

		public string dailyActivity { get; set; }

	}

	public class StudAttendArray {
		public string studid { get; set; }

		public string studname { get; set; }

		public string rollno { get; set; }

		public bool ispresent { get; set; }

		public string remark { get; set; }

		public string logintime { get; set; }

		public string logouttime { get; set; }

		public string Present_Text { get; set; }

		public Color clr { get; set; }
		public string Remark_Text { get; set; }
		/// <summary>
		/// These three are typed object, while AttendanceList declares from_date, to_date and
		/// reason as strings. Assigning them to those string fields needs a cast or ToString.
		/// </summary>
		public object from_date { get; set; }

		public object to_date { get; set; }

		public object reason { get; set; }

		
	}

	public class Attendance_Update_POST
	{
		public List<StudAttendArray_Post> studAttendArray { get; set; }

		public string divid { get; set; }

		public string subjid { get; set; }

		public string staffid { get; set; }

		public string str_time { get; set; }

		public string end_time { get; set; }

		public string ayid { get; set; }

		public string userid { get; set; }

		public string remark { get; set; }

		public string type { get; set; }

		public string logid { get; set; }

		public string instid { get; set; }

		public string lectid { get; set; }

		public string dailyActivity { get; set; }

		public string homework { get; set; }
	}

	public class StudAttendArray_Post {
		public string studid { get; set; }

		public string attend_date { get; set; }

		public bool ispresent { get; set; }

		public string remark { get; set; }

		public string user_id { get; set; }

	}

}

namespace TelriLia.Classes.DATA.TeacherData
{
	public class Daily_Activity
	{
		public string rollno { get; set; }

		public string studid { get; set; }

		public string name { get; set; }

		public string remark { get; set; }

		public string from_date { get; set; }

		public string to_date { get; set; }

		public string reason { get; set; }

		//Local Vars
		public Xamarin.Forms.ImageSource imgsrc { get; set; }

		/// <summary>
		/// Local selection flag that sits next to imgsrc; neither member has a counterpart in
		/// studHomeworkdetails.
		/// </summary>
		public bool is_To_send { get; set; }


	}

	/// <summary>
	/// Header for posting homework and daily activity. Each per-student array entry holds only
	/// studid and personal_hw.
	/// </summary>
	public class Post_Activity
	{
		public studHomeworkdetails[] studHomeworkArray { get; set; }
		public string subjid { get; set; }

		public string staffid { get; set; }

		public string div_id { get; set; }

		public string ayid { get; set; }

		public string type { get; set; }

		public string dailyActivity { get; set; }

		public string homework { get; set; }

		public string homework_date { get; set; }

		public string subj_name { get; set; }

		public string div_name { get; set; }

		public string class_name { get; set; }

		public string medium_name { get; set; }

		public string id { get; set; }

		//Local
		public string imagePath { get; set; }

		/// <summary>
		/// Raw bytes here, while Update_students_Activity declares databyte as a string, so one
		/// cannot be assigned to the other directly.
		/// </summary>
		public byte[] databyte { get; set; }
	}

	public class studHomeworkdetails
	{
		public string studid { get; set; }

		public string personal_hw { get; set; }
	}

	/// <summary>
	/// Uses staff_id and subj_id with underscores, unlike staffid and subjid on the post and update
	/// types. Copying between them must map these names by hand.
	/// </summary>
	public class Get_Daily_Act_EDIT
	{
		public string staff_id { get; set; }

		public string ayid { get; set; }

		public string remark { get; set; }

		public string subj_id { get; set; }

		public string div_id { get; set; }

		public string id { get; set; }

		public string homework { get; set; }

		public string dailyActivity { get; set; }

		public string extra1 { get; set; }

		public string subjname { get; set; }


	}

	/// <summary>
	/// Mirrors Post_Activity field for field, with three differences: the student entries are a
	/// List named studHomeworkArrayedit, their type is StudHomeworkArrayedit, and databyte is a
	/// string.
	/// </summary>
	public class Update_students_Activity
	{
		public List<StudHomeworkArrayedit> studHomeworkArrayedit { get; set; }

		public string subjid { get; set; }

		public string div_id { get; set; }

		public string staffid { get; set; }

		public string ayid { get; set; }

		public string type { get; set; }

		public string dailyActivity { get; set; }

		public string homework { get; set; }

		public string homework_date { get; set; }

		public string subj_name { get; set; }

		public string div_name { get; set; }

		public string class_name { get; set; }

		public string medium_name { get; set; }

		public string id { get; set; }

		//Local
		public string imagePath { get; set; }

		public string databyte { get; set; }

	}

	/// <summary>
	/// Repeats the studid and personal_hw pair from studHomeworkdetails and adds stud_name and
	/// stud_roll_no, plus local selection and image members.
	/// </summary>
	public class StudHomeworkArrayedit
	{
		public string studid { get; set; }

		public string personal_hw { get; set; }

		public string stud_name { get; set; }

		public string stud_roll_no { get; set; }

		//Local Vars
		public bool is_To_send { get; set; }

		public Xamarin.Forms.ImageSource imgsrc { get; set; }


	}
}
