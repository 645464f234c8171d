/*
 * Holds the lookup lists and notice records used when a teacher posts notices. There are id/name
 * lookups for medium, class, subject and division, plus department and designation lookups with an
 * extra name2. It also defines two post shapes, a GetNotice record and a Student_list entry with
 * selection state.
 */
namespace TelriLia.Classes.DATA.TeacherData
{
    namespace Notice
    {

		/// <summary>
		/// Distinct from the identically named types in TeacherData.Attendance, so code that
		/// imports both namespaces must qualify these names.
		/// </summary>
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

		public class department

		{

			public string id { get; set; }

			public string name { get; set; }

			public string name2 { get; set; }

		}

		public class designation

		{

			public string id { get; set; }

			public string name { get; set; }

			public string name2 { get; set; }

		}

		

		/// <summary>
		/// Every field is a string except databyte, which holds raw bytes next to noticefileurl and
		/// noticefilename.
		/// </summary>
		public class PostNotice_Staff
		{

			public string staffid { get; set; }

			public string noticetype { get; set; }

			public string noticetitle { get; set; }

			public string noticetext { get; set; }

			public string noticedate { get; set; }

			public string noticeid { get; set; }

			public string noticefileurl { get; set; }

			public string noticefilename { get; set; }

			public byte[] databyte { get; set; }

			public string noticelink { get; set; }

			public string mediumid { get; set; }

			public string classid { get; set; }

			public string divid { get; set; }

			public string subjid { get; set; }

			public string studid { get; set; }

			public string dmltype { get; set; }

			public string tostaffid { get; set; }

			public string subtype { get; set; }

			public string departmentid { get; set; }

			public string designationid { get; set; }

		}

		/// <summary>
		/// Has the same fields as PostNotice_Staff plus noticesubtype. Both noticesubtype and
		/// subtype exist here as separate strings, so setting one leaves the other null.
		/// </summary>
		public class PostNotice
		{

			public string staffid { get; set; }

			public string noticetype { get; set; }

			public string noticesubtype { get; set; }

			public string noticetitle { get; set; }

			public string noticetext { get; set; }

			public string noticedate { get; set; }

			public string noticeid { get; set; }

			public string noticefileurl { get; set; }

			public string noticefilename { get; set; }

			public byte[] databyte { get; set; }

			public string noticelink { get; set; }

			public string mediumid { get; set; }

			public string classid { get; set; }

			public string divid { get; set; }

			public string subjid { get; set; }

			public string studid { get; set; }

			public string dmltype { get; set; }

			public string tostaffid { get; set; }

			public string subtype { get; set; }

			public string departmentid { get; set; }

			public string designationid { get; set; }

		}

		/// <summary>
		/// Matches the student-side Notice_Data fields, except that it has no noticeSubtyp and no
		/// ImageSource members.
		/// </summary>
		public class GetNotice
		{

			public string noticeid { get; set; }

			public string noticetype { get; set; }

			public string noticetitle { get; set; }

			public string noticetext { get; set; }

			public string noticedate { get; set; }

			public string datetime { get; set; }

			public string noticefileurl { get; set; }

			public string noticelink { get; set; }

			public string noticetoid { get; set; }

			public string noticetovalue { get; set; }

			public string noticeby { get; set; }

			public string year { get; set; }

		}

		public class Student_list
		{

			public string studid { get; set; }

			public string name { get; set; }

			public Xamarin.Forms.ImageSource img { get; set; }

			/// <summary>
			/// Selection flag kept for each student next to its img. The posted PostNotice shape
			/// has no such flag and takes a single studid string instead.
			/// </summary>
			public bool is_To_Send { get; set; }
		}


	}
}
