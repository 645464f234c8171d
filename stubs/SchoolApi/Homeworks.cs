// Stands in for the school server's homework (daily activity): a division's students for a new homework
// (homework?divid=&ayid=&subid=&date=), a homework posted (POST homework/), a teacher's homework of a date
// (homework?ayid=&dated=&staff_id=), one homework to edit (homeworkEdit?hwid=), updated (POST homeworkEdit/) or
// deleted (POST homeworkEdit?type=delete&hwid=&staffid=), and a student's homework by date (dailyActivity?stud_id=).
// A picture is kept as the portal file staff/homework/{staff id}_{file name}.
using System.Text.Json.Nodes;

public static class Homeworks
{
    public static void Map(Api api)
    {
        var db = api.Db;

        api.Get("homework", r =>
        {
            if (r.Q("divid") != "")
            {
                var date = Db.ParseDate(r.Q("date"))?.Date ?? DateTime.Today;
                var hw = db.homework.FirstOrDefault(h => h.div_id == r.Q("divid") && h.subj_id == r.Q("subid") && h.date == date);
                return db.StudentsOf(r.Q("divid")).Select(s =>
                {
                    var l = db.LeaveOn(s.studid, date);
                    return new
                    {
                        rollno = s.roll_no, s.studid, name = db.Name(s.studid), remark = hw?.personal.GetValueOrDefault(s.studid) ?? "",
                        from_date = l == null ? "" : Db.D(l.fromDate), to_date = l == null ? "" : Db.D(l.toDate), reason = l?.reason ?? "",
                    };
                }).ToList();
            }
            var dated = Db.ParseDate(r.Q("dated"))?.Date;
            return db.homework.Where(h => h.staff_id == r.Q("staff_id") && h.date == dated && (r.Q("ayid") == "" || h.ayid == r.Q("ayid")))
                .Select(h => new
                {
                    h.staff_id, h.ayid, remark = db.Div(h.div_id).name, h.subj_id, h.div_id, h.id, h.homework, h.dailyActivity,
                    extra1 = h.imagePath, subjname = db.Subj(h.subj_id).name,
                }).ToList();
        });

        api.Post("homework", (r, b) =>
        {
            var date = Db.ParseDate(b.S("homework_date"));
            if (b.S("type") != "save" || db.StaffMember(b.S("staffid")) == null || db.Div(b.S("div_id")) == null || db.Subj(b.S("subjid")) == null || date == null)
                return Ask.Error;
            // A division's subject has one homework a day: posting again for it replaces it (the page shows its notes).
            var h = db.homework.FirstOrDefault(x => x.div_id == b.S("div_id") && x.subj_id == b.S("subjid") && x.date == date.Value.Date);
            if (h == null) db.homework.Add(h = new Homework { id = db.NewId(), staff_id = b.S("staffid"), div_id = b.S("div_id"), subj_id = b.S("subjid"), date = date.Value.Date });
            h.ayid = b.S("ayid") != "" ? b.S("ayid") : db.year.id;
            h.homework = b.S("homework");
            h.dailyActivity = b.S("dailyActivity");
            Fill(db, h, b);
            return Ask.Success;
        });

        api.Get("homeworkEdit", r =>
        {
            var h = db.homework.FirstOrDefault(x => x.id == r.Q("hwid"));
            if (h == null) return Ask.Error;
            var d = db.Div(h.div_id);
            var c = db.Class(d.class_id);
            return new
            {
                studHomeworkArrayedit = db.StudentsOf(d.id).Select(s => new
                {
                    s.studid, personal_hw = h.personal.GetValueOrDefault(s.studid) ?? "", stud_name = db.Name(s.studid), stud_roll_no = s.roll_no,
                }).ToList(),
                subjid = h.subj_id, h.div_id, staffid = h.staff_id, h.ayid, type = "", h.dailyActivity, h.homework, homework_date = Db.D(h.date),
                subj_name = db.Subj(h.subj_id).name, div_name = d.name, class_name = c.name, medium_name = db.Medium(c.medium_id).name, h.id,
                h.imagePath, databyte = (string)null,
            };
        });

        api.Post("homeworkEdit", (r, b) =>
        {
            if (r.Q("type") == "delete")
            {
                var old = db.homework.FirstOrDefault(x => x.id == r.Q("hwid") && x.staff_id == r.Q("staffid"));
                if (old == null) return Ask.Error;
                db.homework.Remove(old);
                return Ask.Success;
            }
            var h = db.homework.FirstOrDefault(x => x.id == b.S("id") && x.staff_id == b.S("staffid"));
            if (b.S("type") != "update" || h == null) return Ask.Error;
            h.homework = b.S("homework");
            h.dailyActivity = b.S("dailyActivity");
            Fill(db, h, b);
            return Ask.Success;
        });

        api.Get("dailyActivity", r =>
        {
            var s = db.Student(r.Q("stud_id"));
            if (s == null) return Ask.Error;
            var list = db.homework.Where(h => h.div_id == s.div_id).OrderByDescending(h => h.date).ToList();
            return new
            {
                date = list.Select(h => Db.D(h.date)).Distinct().ToList(), dt = (string)null,
                activity = list.Select(h => new
                {
                    log_id = "", h.staff_id, activity = h.dailyActivity, h.homework, lect_id = "", is_present = db.Present(s, h.date),
                    stud_remark = h.personal.GetValueOrDefault(s.studid) ?? "", activity_date = Db.D(h.date), str_time = "", end_time = "",
                    h.id, h.subj_id, extra1 = h.imagePath == "" ? "" : "../staff/homework/" + h.staff_id + "_" + h.imagePath, extra2 = "",
                    homework_date = Db.D(h.date), teacher_Name = db.Name(h.staff_id), subject_Name = db.Subj(h.subj_id).name,
                }).ToList(),
            };
        });
    }

    // The students' own notes, and the picture when one is sent.
    static void Fill(Db db, Homework h, JsonNode b)
    {
        foreach (var x in b.A("studHomeworkArray")) h.personal[x.S("studid")] = x.S("personal_hw");
        var bytes = b.Bytes("databyte");
        if (bytes != null && b.S("imagePath") != "")
        {
            h.imagePath = Path.GetFileName(b.S("imagePath"));
            Portal.Keep(db, "staff/homework", h.staff_id + "_" + h.imagePath, bytes);
        }
    }
}
