/*
 * GetHolidays describes a holiday with a name, date, remark and id; monthAttendance keeps only a
 * holiday name and date, all as strings.
 */
using System;


namespace TelriLia.Classes.DATA
{
    public class GetHolidays
    {
        public String holidayName { get; set; }
        public String holidayDate { get; set; }
        public String remark { get; set; }
        public String holidayId { get; set; }
    }

    public class monthAttendance
    {
        public String Holoiday_Name { get; set; }
        public String Holiday_date { get; set; }
    }
}
