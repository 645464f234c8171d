using SQLite;



namespace XamarinForms.SQLite
{
    public class Student_Notice
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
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
        public string noticeSubtyp { get; set; }
        public string user_id { get; set; }
        public bool IsRead { get; set; }
        public byte[] imgbyte { get; set; }
    }

    public class Student_News : Student_Notice
    {
    }

    public class Staff_Notice : Student_Notice
    {
    }

    public class Sql_Notice_Student_list
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Student_id { get; set; }
        public string name { get; set; }
    }
}
