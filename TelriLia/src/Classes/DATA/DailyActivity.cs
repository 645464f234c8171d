/*
 * Two data shapes: DailyActivitydata bundles a list of date strings, one dt string and a list of
 * Activity entries, and each Activity is one logged item with staff, lecture and subject ids, text
 * and an attendance flag.
 */
using System;
using System.Collections.Generic;

namespace TelriLia.Classes.DATA
{
    public class DailyActivitydata
    {
        public List<string> date { get; set; }
        public string dt { get; set; }
        public List<Activity> activity { get; set; }
    }
    public class Activity
    {
        public string log_id { get; set; }
        public string staff_id { get; set; }
        public string activity { get; set; }
        public string homework { get; set; }
        public string lect_id { get; set; }
        /// <summary>
        /// is_present is the only non-string value; every date and time here is kept as text, so
        /// ordering or comparing them needs parsing first.
        /// </summary>
        public bool is_present { get; set; }
        public string stud_remark { get; set; }
        public string activity_date { get; set; }
        public string str_time { get; set; }
        public string end_time { get; set; }
        public string id { get; set; }
        public string subj_id { get; set; }
        public string extra1 { get; set; }
        public string extra2 { get; set; }
        public string homework_date { get; set; }
        public String teacher_Name { get; set; }
        public String subject_Name { get; set; }
    }
}
