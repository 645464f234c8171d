/*
 * Groups RFID attendance data. RootObject pairs a list of Attendance records with a list of
 * Holiday records, and both record types keep day, month and year as separate strings.
 */
using System.Collections.Generic;

namespace TelriLia.Classes.DATA
{
    namespace RFID_Attendance
    {
        public class Attendance
        {
            public string stud_id { get; set; }
            /// <summary>
            /// The only non-string field in these types; in_time and out_time stay as unparsed
            /// strings.
            /// </summary>
            public bool is_present { get; set; }
            public string in_time { get; set; }
            public string out_time { get; set; }
            public string day { get; set; }
            public string month { get; set; }
            public string year { get; set; }
        }

        public class Holiday
        {
            public string holiday_date { get; set; }
            public string holiday_name { get; set; }
            public string day { get; set; }
            public string month { get; set; }
            public string year { get; set; }
        }

        public class RootObject
        {
            public List<Attendance> attendance { get; set; }
            public List<Holiday> holiday { get; set; }
        }
    }
}
