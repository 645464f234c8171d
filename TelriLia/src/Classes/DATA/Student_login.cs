/*
 * Login result shape: roll_id and form_data are typed object, so they accept any value shape,
 * unlike the teacher version's list of FormData.
 */
using Newtonsoft.Json;


namespace TelriLia.Classes.DATA
{
    public class LOGIN_STUDENT
    {
        public string loginType { get; set; }
        public string user_id { get; set; }
        public object roll_id { get; set; }
        public object form_data { get; set; }
        public string user_name { get; set; }
        public string photo_path { get; set; }
        public string name { get; set; }
    }

       
}
