/*
 * Holds lookup, log and lecture records for attendance. YEAR, Medium, class_SubCourse, subject and
 * Div each hold only an id and a name string. Log and Get_Log describe a staff log entry, with
 * Get_Log adding display text and a frame Color. getLecture describes one lecture slot.
 */
namespace TelriLia.Classes.DATA.TeacherData
{
	namespace Attendance {

		/// <summary>
		/// These five id/name types have identical members but are not interchangeable. The Notice
		/// namespace declares its own Medium, class_SubCourse, subject and Div with the same names.
		/// </summary>
		public class YEAR

		{

			public string id { get; set; }

			public string name { get; set; }
		}

		public class Medium

		{

			public string id { get; set; }

			public string name { get; set; }

		}

		public class class_SubCourse

		{

			public string id { get; set; }

			public string name { get; set; }

		}

		public class subject

		{

			public string id { get; set; }

			public string name { get; set; }

		}

		public class Div

		{

			public string id { get; set; }

			public string name { get; set; }

		}

		public class Log
		{
			public string logtype { get; set; }

			public string staffid { get; set; }

			public string str_time { get; set; }

			public string end_time { get; set; }

			public string lectstr_time { get; set; }

			public string lectend_time { get; set; }

			public string ayid { get; set; }

			public string remark { get; set; }

			public string lect_id { get; set; }

			public string log_id { get; set; }

			public string dmltype { get; set; }

		}

		/// <summary>
		/// Has the same eleven fields as Log plus Text_Start, Text_End and FrameClr. Log has none
		/// of those three, so a Log value must be copied into it field by field.
		/// </summary>
		public class Get_Log
		{
			public string logtype { get; set; }
			public string staffid { get; set; }
			public string str_time { get; set; }
			public string end_time { get; set; }
			public string lectstr_time { get; set; }
			public string lectend_time { get; set; }
			public string ayid { get; set; }
			public string remark { get; set; }
			public string lect_id { get; set; }
			public string log_id { get; set; }
			public string dmltype { get; set; }
			public string Text_Start { get; set; }
			public string Text_End { get; set; }
			public Xamarin.Forms.Color FrameClr { get; set; }
		}

		public class getLecture
		{
			

			public string lect_id { get; set; }

			public string medium_id { get; set; }
			public string medium_name { get; set; }
			public string class_id { get; set; }
			public string class_name { get; set; }
			public string div_id { get; set; }
			public string div_name { get; set; }
			public string subject_id { get; set; }
			public string subject_name { get; set; }
			public string str_time { get; set; }
			public string end_time { get; set; }
			/// <summary>
			/// The only numeric field in these types; the times and ids stay strings.
			/// </summary>
			public int attend_done { get; set; }
		}

	}
}
