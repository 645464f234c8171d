using SQLite;



namespace XamarinForms.SQLite
{
    public class Message_To_ID
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string TO_ID_SQL { get; set; }
        public string user_id { get; set; }
    }

    public class CHAT_HISTORY_SQL
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string count { get; set; }
        public string user_id { get; set; }
        public string stud_id { get; set; }
        public string chat_id { get; set; }
        public string from_id { get; set; }
        public string to_id { get; set; }
        public string group_id { get; set; }
        public string text { get; set; }
        public string file_path { get; set; }
        public string link { get; set; }
        public string send_date { get; set; }
        public string seen_by { get; set; }
        public string del_flag { get; set; }
        public string del_by { get; set; }
        public string del_date { get; set; }
        public string fname { get; set; }
        public string photo_path { get; set; }
        public string Horiz_Opt { get; set; }
        public string FrameBackClr { get; set; }
        public string Imgsrc { get; set; }
        public string TextColor { get; set; }
        public bool IS_ON_Server { get; set; }
    }

    public class Student_contact
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string staff_id { get; set; }
        public string fname { get; set; }
        public string photoPath { get; set; }
        public string subject_id { get; set; }
        public string subject_name { get; set; }
        public string count { get; set; }
        public string user_id { get; set; }
    }
}
