/*
 * One student's attendance for a lecture: a presence flag, subject, remark and times, with the
 * date split into day, month and year strings.
 */
using System;

namespace TelriLia.Classes.DATA
{
    public class lectureAttendance
    {
        public string studid { get; set; }
        public Boolean isPresent { get; set; }
        public string subject { get; set; }
        public string remark { get; set; }
        public string strTime { get; set; }
        public string endTime { get; set; }
        public string day { get; set; }
        public string month { get; set; }
        public string year { get; set; }
    }
}
