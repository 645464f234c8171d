using SQLite;



namespace XamarinForms.SQLite
{
    public class Student_Attendance
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string stud_id { get; set; }
        public bool is_present { get; set; }
        public string in_time { get; set; }
        public string out_time { get; set; }
        public string day { get; set; }
        public string month { get; set; }
        public string year { get; set; }
        public string user_id { get; set; }
    }

    public class Student_Holidays243
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string holiday_date { get; set; }
        public string holiday_name { get; set; }
        public string day { get; set; }
        public string month { get; set; }
        public string year { get; set; }
        public string user_id { get; set; }
    }
}
