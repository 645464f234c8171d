using SQLite;



namespace XamarinForms.SQLite
{
    public class Sql_Accounts
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string LoginType { get; set; }
        public string form_id { get; set; }
        public string form_name { get; set; }
        public string user_id { get; set; }
        public string password { get; set; }
        public string user_name { get; set; }
        public string INS_ID { get; set; }
        public string Full_Name { get; set; }
        public string Email { get; set; }
        public string classes { get; set; }
        public string Div { get; set; }
        public string DOB { get; set; }
        public string Gender { get; set; }
        public string GR { get; set; }
        public string Roll { get; set; }
        public string photo_path { get; set; }
        public string gov_Id { get; set; }
        public byte[] DBytes { get; set; }
    }
}
