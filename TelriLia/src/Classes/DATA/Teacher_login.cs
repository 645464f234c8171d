/*
 * Login result for staff: form_data is a list of FormData entries, each an id with a name, while
 * roll_id stays typed object.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace TelriLia.Classes.DATA
{
    public class Login_teacher
    {
        public string loginType { get; set; }
        public string user_id { get; set; }
        public object roll_id { get; set; }
        public List<FormData> form_data { get; set; }
        public string user_name { get; set; }
        public string photo_path { get; set; }
        public string name { get; set; }
    }

    public class FormData
    {
        public string form_id { get; set; }
        public string form_name { get; set; }
    }
}
