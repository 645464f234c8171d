using SQLite;



namespace XamarinForms.SQLite
{
    public class DailActivity_Sql
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string log_id { get; set; }
        public string staff_id { get; set; }
        public string activity { get; set; }
        public string homework { get; set; }
        public string lect_id { get; set; }
        public bool is_present { get; set; }
        public string stud_remark { get; set; }
        public string activity_date { get; set; }
        public string str_time { get; set; }
        public string end_time { get; set; }
        public string id1 { get; set; }
        public string subj_id { get; set; }
        public string extra1 { get; set; }
        public string extra2 { get; set; }
        public string homework_date { get; set; }
        public string teacher_Name { get; set; }
        public string subject_Name { get; set; }
        public string user_id { get; set; }
    }

    public class Daily_Act_date_Sql
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string dates { get; set; }
        public string user_id { get; set; }
    }

    public class Teacher_Daily_Ayid
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Ayid_sql { get; set; }
        public string user_id { get; set; }
    }
}
