using SQLite;



namespace XamarinForms.SQLite
{
    public class Student_Profile
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string studid { get; set; }
        public string fname { get; set; }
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
        public string currentAcademic { get; set; }
        public string user_id { get; set; }
    }

    public class StudentAcademicDetailsql
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string academic { get; set; }
        public string grno { get; set; }
        public string div_name { get; set; }
        public string roll_no { get; set; }
        public string class_name { get; set; }
        public string medium_name { get; set; }
        public string subject_name { get; set; }
        public string remark { get; set; }
        public string TagNo { get; set; }
        public string FaceID { get; set; }
        public string user_id { get; set; }
    }
}
