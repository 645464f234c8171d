/*
 * Declares the local SQLite tables. Each class has an auto-incremented integer ID as its primary
 * key plus string columns, and Student_login also stores a byte array. FormMaster reads the
 * Student_login row with ID 1 and checks its form_name.
 */
using SQLite;



namespace XamarinForms.SQLite
{
    public class Notice_ID
    {
        /// <summary>
        /// sqlite-net assigns this ID on insert, so callers leave it unset before inserting.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string notice_id { get; set; }
    }

    public class Login_type  
    {
        
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string L_type { get; set; }


    }

    public class App_version_saved
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
		public string Credential_id { get; set; }

		public string Avl_Version { get; set; }
	}

	/// <summary>
	/// FormMaster looks up ID 1, so access checks depend on the first inserted row still existing.
	/// AUTOINCREMENT never reuses a deleted ID, so a login inserted again gets a higher one.
	/// </summary>
	public class Student_login
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
		public string Credential_id { get; set; }

		public string Para_Forget_id { get; set; }

		public string Para_Key { get; set; }

		public string Para_Instance_id { get; set; }

		public string Para_renewal_date { get; set; }

		public string Student_id { get; set; }

		public string first_name { get; set; }

		public string middle_name { get; set; }

		public string last_name { get; set; }

		public string Gender { get; set; }

		public string semail { get; set; }

		public string mobile { get; set; }

		public string temp_password { get; set; }

		/// <summary>
		/// GetAccess reads this value as text to search, and it grants a form whose name appears
		/// anywhere within it.
		/// </summary>
		public string form_name { get; set; }

		public string user_id { get; set; }

		public string LoginType { get; set; }

		public string form_id { get; set; }

		public string password { get; set; }

		public string user_name { get; set; }

		public string INS_ID { get; set; }

		public string Full_Name { get; set; }

		public string Email { get; set; }

		public string classes { get; set; }

		public string Div { get; set; }

		public string DOB { get; set; }

		public string GR { get; set; }

		public string Roll { get; set; }

		public string photo_path { get; set; }

		public string gov_Id { get; set; }

		public byte[] DBytes { get; set; }
	}
}
