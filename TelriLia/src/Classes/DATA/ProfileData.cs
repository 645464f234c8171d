/*
 * Describes a student profile and its per-year academic records. ProfileData carries personal,
 * contact and parent details as strings, and it nests an array of StudentAcademicDetail with one
 * element for each academic entry.
 */
namespace TelriLia.Classes.DATA
{
    public class ProfileData
    {

        public string studid { get; set; }
        public  string fname { get; set; }
        public string mname { get; set; }
        public string lname { get; set; }
        public string gender { get; set; }
        public string studemail { get; set; }
        public string studmob { get; set; }
        public string dob { get; set; }
        public string category { get; set; }
        public string caste { get; set; }
        public string studbloodgrp { get; set; }
        public string address1 { get; set; }
        public string pincode { get; set; }
        public string city { get; set; }

        public string state { get; set; }

        public string fatherfname { get; set; }

        public string motherfname { get; set; }

        public string parentemail { get; set; }

        public string parentmob { get; set; }

        /// <summary>
        /// Typed object rather than string, so it holds whatever value is assigned, including a
        /// number or null. Callers must check its runtime type before they treat it as text.
        /// </summary>
        public object remark { get; set; }

        public string currentAcademic { get; set; }

        public string photo_path { get; set; }

        public string sign_path { get; set; }

        /// <summary>
        /// An array, so it is null until something sets it. Code that indexes it must check for
        /// null and for its length first.
        /// </summary>
        public StudentAcademicDetail[] studAcademicArray { get; set; }

    }

    public class StudentAcademicDetail
    {
		public string academic { get; set; }

		public string grno { get; set; }

		public string academicID { get; set; }

		public string div_name { get; set; }

		public string div_ID { get; set; }

		public string roll_no { get; set; }

		public string class_name { get; set; }

		public string class_ID { get; set; }

		public string medium_name { get; set; }

		public string medium_ID { get; set; }

		public string subject_name { get; set; }

		public string subject_ID { get; set; }

		public string remark { get; set; }

		/// <summary>
		/// Both identifiers are strings stored on each academic entry, not on ProfileData itself.
		/// </summary>
		public string tagNo { get; set; }

		public string faceID { get; set; }

	}
}
