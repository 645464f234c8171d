using SQLite;



namespace XamarinForms.SQLite
{
    public class Sql_Event
    {
        [PrimaryKey, AutoIncrement]
        public int ID1 { get; set; }
        public string eventName { get; set; }
        public string eventStrDateTime { get; set; }
        public string eventEndDateTime { get; set; }
        public string dmltype { get; set; }
        public string user_id { get; set; }
    }
}
