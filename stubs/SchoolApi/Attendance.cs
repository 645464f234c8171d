// Stands in for the school server's attendance: the students' RFID attendance with the holidays
// (attendance/getRfidAttend), a teacher's lectures of a date (attendance/getLecture), a lecture's attendance
// taken and updated (attendance), and the staff log (staffLog).

public static class Attendance
{
    public static void Map(Api api)
    {
        var db = api.Db;

        // From the academic year's start to today (Db.Present).
        api.Get("attendance/getRfidAttend", r =>
        {
            var s = db.Student(r.Q("studid"));
            if (s == null) return Ask.Error;
            var today = DateTime.Today;
            var days = new List<DateTime>();
            for (var d = db.yearStart; d <= today; d = d.AddDays(1))
                if (db.Present(s, d)) days.Add(d);
            return new
            {
                attendance = days.Select(d => new
                {
                    stud_id = s.studid, is_present = true, in_time = "08:50:00", out_time = "14:30:00",
                    day = d.Day.ToString(), month = d.Month.ToString(), year = d.Year.ToString(),
                }),
                holiday = db.holidays.OrderBy(h => h.date).Select(h => new
                {
                    holiday_date = Db.D(h.date), holiday_name = h.name,
                    day = h.date.Day.ToString(), month = h.date.Month.ToString(), year = h.date.Year.ToString(),
                }),
            };
        });

        // The teacher's timetable lectures on the date (every day), with times carrying that date.
        api.Get("attendance/getLecture", r =>
        {
            var date = Db.ParseDate(r.Q("date"))?.Date ?? DateTime.Today;
            return db.lectures.Where(l => l.staff_id == r.Q("staffid")).OrderBy(l => l.str_time).Select(l =>
            {
                var d = db.Div(l.div_id);
                var c = db.Class(d.class_id);
                var m = db.Medium(c.medium_id);
                return new
                {
                    l.lect_id, medium_id = m.id, medium_name = m.name, class_id = c.id, class_name = c.name, div_id = d.id, div_name = d.name,
                    subject_id = l.subject_id, subject_name = db.Subj(l.subject_id).name,
                    str_time = Db.DT(date.Add(TimeSpan.Parse(l.str_time))), end_time = Db.DT(date.Add(TimeSpan.Parse(l.end_time))),
                    attend_done = Taken(db, l.lect_id, date) == null ? 0 : 1,
                };
            }).ToList();
        });

        api.Get("attendance", r =>
        {
            if (r.Q("logid") != "" || r.Q("lectid") != "") return Update(db, r);
            var date = Db.ParseDate(r.Q("date"))?.Date ?? DateTime.Today;
            return db.StudentsOf(r.Q("divid")).Select(s =>
            {
                var l = db.LeaveOn(s.studid, date);
                return new
                {
                    rollno = s.roll_no, s.studid, name = db.Name(s.studid), remark = "",
                    from_date = l == null ? "" : Db.D(l.fromDate), to_date = l == null ? "" : Db.D(l.toDate), reason = l?.reason ?? "",
                };
            }).ToList();
        });

        // type "save": a lecture's attendance (again for the same lecture and date: replaces it); type "update": by logid.
        api.Post("attendance", (r, b) =>
        {
            StaffLog log;
            if (b.S("type") == "update")
            {
                log = db.staff_logs.FirstOrDefault(l => l.logtype == "Attendance" && l.log_id == b.S("logid"));
                if (log == null) return Ask.Error;
            }
            else
            {
                var start = Db.ParseDate(b.S("str_time"));
                var end = Db.ParseDate(b.S("end_time"));
                if (start == null || end == null || db.Div(b.S("divid")) == null) return Ask.Error;
                log = Taken(db, b.S("lectid"), start.Value.Date);
                if (log == null)
                    db.staff_logs.Add(log = new StaffLog
                    {
                        log_id = db.NewId(), staffid = b.S("staffid"), logtype = "Attendance", ayid = b.S("ayid"), start = start.Value, end = end.Value,
                        lect_id = b.S("lectid"), div_id = b.S("divid"), subj_id = b.S("subjid"),
                    });
            }
            if (b.S("remark") != "") log.remark = b.S("remark");
            if (b.S("homework") != "") log.homework = b.S("homework");
            if (b.S("dailyActivity") != "") log.dailyActivity = b.S("dailyActivity");
            foreach (var m in b.A("studAttendArray"))
            {
                log.marks.RemoveAll(x => x.studid == m.S("studid"));
                log.marks.Add(new Mark { studid = m.S("studid"), ispresent = m.B("ispresent"), remark = m.S("remark") });
            }
            return Ask.Success;
        });

        api.Get("staffLog", r =>
        {
            var staffid = r.Q("staff_id");
            if (r.Q("logid") != "")
                return db.staff_logs.Where(l => l.log_id == r.Q("logid") && (staffid == "" || l.staffid == staffid)).Select(l => Out(db, l)).ToList();
            var date = Db.ParseDate(r.Q("dated"))?.Date;
            return db.staff_logs.Where(l => l.staffid == staffid && l.start.Date == date && (r.Q("ayid") == "" || l.ayid == r.Q("ayid")))
                .OrderBy(l => l.start).Select(l => Out(db, l)).ToList();
        });

        // dmltype "save" (times in the form "d-MMM-yyyy HH:mm:ss"), "update" (the remark) or "delete", by log_id.
        api.Post("staffLog", (r, b) =>
        {
            if (b.S("dmltype") == "save")
            {
                var start = Db.ParseDate(b.S("str_time"));
                var end = Db.ParseDate(b.S("end_time"));
                if (start == null || end == null || db.StaffMember(b.S("staffid")) == null) return Ask.Error;
                db.staff_logs.Add(new StaffLog
                {
                    log_id = db.NewId(), staffid = b.S("staffid"), logtype = "Log", ayid = b.S("ayid"), start = start.Value, end = end.Value, remark = b.S("remark"),
                });
                return Ask.Success;
            }
            var log = db.staff_logs.FirstOrDefault(l => l.log_id == b.S("log_id") && l.staffid == b.S("staffid"));
            if (log == null) return Ask.Error;
            if (b.S("dmltype") == "update") log.remark = b.S("remark");
            else if (b.S("dmltype") == "delete") db.staff_logs.Remove(log);
            else return Ask.Error;
            return Ask.Success;
        });
    }

    static StaffLog Taken(Db db, string lectId, DateTime date) =>
        db.staff_logs.FirstOrDefault(l => l.logtype == "Attendance" && l.lect_id == lectId && l.start.Date == date);

    static object Out(Db db, StaffLog l)
    {
        bool lecture = l.logtype == "Attendance";
        var about = lecture ? db.Subj(l.subj_id)?.name + " - " + db.Div(l.div_id)?.name : "";
        return new
        {
            l.logtype, l.staffid, str_time = lecture ? "" : Db.DT(l.start), end_time = lecture ? "" : Db.DT(l.end),
            lectstr_time = lecture ? Db.DT(l.start) : "", lectend_time = lecture ? Db.DT(l.end) : "", l.ayid,
            remark = l.remark != "" ? l.remark : about, l.lect_id, l.log_id, dmltype = "",
        };
    }

    // A taken lecture's attendance (by logid, or by lectid and date) for Attendance_Update.
    static object Update(Db db, HttpRequest r)
    {
        var log = r.Q("logid") != ""
            ? db.staff_logs.FirstOrDefault(l => l.logtype == "Attendance" && l.log_id == r.Q("logid"))
            : Taken(db, r.Q("lectid"), Db.ParseDate(r.Q("date"))?.Date ?? DateTime.Today);
        if (log == null) return Ask.Error;
        var d = db.Div(log.div_id);
        var c = db.Class(d.class_id);
        return new
        {
            studAttendArray = db.StudentsOf(d.id).Select(s =>
            {
                var m = log.marks.FirstOrDefault(x => x.studid == s.studid);
                var l = db.LeaveOn(s.studid, log.start);
                return new
                {
                    s.studid, studname = db.Name(s.studid), rollno = s.roll_no, ispresent = m?.ispresent ?? false, remark = m?.remark ?? "",
                    logintime = "", logouttime = "", from_date = l == null ? "" : Db.D(l.fromDate), to_date = l == null ? "" : Db.D(l.toDate),
                    reason = l?.reason ?? "",
                };
            }).ToList(),
            lectid = log.lect_id, mediumname = db.Medium(c.medium_id).name, classname = c.name, divid = d.id, divname = d.name,
            subjid = log.subj_id, subjname = db.Subj(log.subj_id)?.name, str_time = Db.DT(log.start), end_time = Db.DT(log.end),
            log.homework, log.dailyActivity,
        };
    }
}
