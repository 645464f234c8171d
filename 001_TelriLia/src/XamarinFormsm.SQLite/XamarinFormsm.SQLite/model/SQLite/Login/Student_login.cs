using SQLite;



namespace XamarinFormsm.SQLite
{
    public class Notice_ID
    {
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

		public string gender { get; set; }

		public string semail { get; set; }

		public string mobile { get; set; }

		public string temp_password { get; set; }

		public string form_name { get; set; }
	}
}
