/*
 * Describes a staff profile with personal and contact fields as strings, plus an array of
 * staffAcademicDetail holding one element for each academic entry.
 */
namespace TelriLia.Classes.DATA.TeacherData
{
    public class ProfileData_Tech
    {

        public string staffid { get; set; }
		public string fname { get; set; }
		public string mname { get; set; }
		public string lname { get; set; }
		public string gender { get; set; }
		public string email { get; set; }
		public string mob { get; set; }
		public string dob { get; set; }
		public string address1 { get; set; }
		public string pincode { get; set; }
		public string city { get; set; }
		public string currentAcademic { get; set; }
		public staffAcademicDetail[] staffAcademicArray { get; set; }
	}

	public class staffAcademicDetail
	{
		public string academic { get; set; }
		public string qualification { get; set; }
		public string designation { get; set; }
		public string department { get; set; }
		public string subject_name { get; set; }

		/// <summary>
		/// Pascal-cased TagNo and FaceID, unlike tagNo and faceID on StudentAcademicDetail, so
		/// matching these by exact name fails between the two types.
		/// </summary>
		public string TagNo { get; set; }
		public string FaceID { get; set; }
	}

}
