// Stands in for the school server's notices: notices to students and news (notice/{id}?type=student|News|sent,
// posted and deleted through notice/), notices to staff (staffNotice/{id}?type=self|sent, staffNotice/), and the
// teacher's class, subject and division lists under notice/{id}?ddID=. Notice files are portal files under
// uploads/notice/.
//
// Who receives a notice to students: the students named in studid if any; else the students of the divisions in
// divid; else of the classes in classid; else of the mediums in mediumid; else every student. News goes to
// everyone. A notice to staff: the staff in tostaffid; else of departmentid; else of designationid; else all staff.
using System.Text.Json.Nodes;

public static class Notices
{
    public static void Map(Api api)
    {
        var db = api.Db;

        api.Get("notice/{id}", r =>
        {
            string id = (string)r.RouteValues["id"], type = r.Q("type");
            if (r.Q("ddID") != "") return Masters.ForStaff(db, id, r.Q("ddID"), r.Q("staffid"));
            var s = db.Student(id);
            IEnumerable<Notice> list = type.ToLower() switch
            {
                "student" => db.notices.Where(n => !n.staff && n.noticetype != "News" && s != null && Reaches(db, n, s)),
                "news" => db.notices.Where(n => !n.staff && n.noticetype == "News"),
                "sent" => db.notices.Where(n => !n.staff && n.staffid == id),
                _ => null,
            };
            return list == null ? Ask.Error : Out(db, list);
        });

        api.Get("staffNotice/{id}", r =>
        {
            string id = (string)r.RouteValues["id"];
            var t = db.StaffMember(id);
            IEnumerable<Notice> list = r.Q("type").ToLower() switch
            {
                "self" => db.notices.Where(n => n.staff && t != null && Reaches(n, t)),
                "sent" => db.notices.Where(n => n.staff && n.staffid == id),
                _ => null,
            };
            return list == null ? Ask.Error : Out(db, list);
        });

        api.Post("notice", (r, b) => Post(db, b, false));
        api.Post("staffNotice", (r, b) => Post(db, b, true));
    }

    // dmltype "save" (with the file's bytes in databyte and its name in noticefilename) or "delete" (by noticeid,
    // only the teacher who posted it).
    static object Post(Db db, JsonNode b, bool staff)
    {
        if (db.StaffMember(b.S("staffid")) == null) return Ask.Error;
        if (b.S("dmltype") == "delete")
        {
            var old = db.notices.FirstOrDefault(n => n.staff == staff && n.noticeid == b.S("noticeid") && n.staffid == b.S("staffid"));
            if (old == null) return Ask.Error;
            db.notices.Remove(old);
            return Ask.Success;
        }
        if (b.S("dmltype") != "save" || b.S("noticetitle") == "" && b.S("noticetext") == "") return Ask.Error;
        var n = new Notice
        {
            noticeid = db.NewId(), noticetype = b.S("noticetype").ToLower() == "news" ? "News" : b.S("noticetype") != "" ? b.S("noticetype") : "Notice",
            noticesubtype = b.S("noticesubtype") != "" ? b.S("noticesubtype") : b.S("subtype"), title = b.S("noticetitle"), text = b.S("noticetext"),
            link = b.S("noticelink"), staffid = b.S("staffid"), studid = b.S("studid"), mediumid = b.S("mediumid"), classid = b.S("classid"),
            divid = b.S("divid"), subjid = b.S("subjid"), tostaffid = b.S("tostaffid"), departmentid = b.S("departmentid"),
            designationid = b.S("designationid"), staff = staff, date = DateTime.Now,
        };
        var bytes = b.Bytes("databyte");
        if (bytes != null && b.S("noticefilename") != "") n.file = Portal.Keep(db, "uploads/notice", n.noticeid + "_" + Path.GetFileName(b.S("noticefilename")), bytes);
        db.notices.Add(n);
        return Ask.Success;
    }

    public static bool Reaches(Db db, Notice n, Student s) =>
        n.studid != "" ? Ask.Ids(n.studid).Contains(s.studid)
        : n.divid != "" ? Ask.Ids(n.divid).Contains(s.div_id)
        : n.classid != "" ? Ask.Ids(n.classid).Contains(db.ClassOf(s).id)
        : n.mediumid != "" ? Ask.Ids(n.mediumid).Contains(db.MediumOf(s).id)
        : true;

    public static bool Reaches(Notice n, Staff t) =>
        n.tostaffid != "" ? Ask.Ids(n.tostaffid).Contains(t.staffid)
        : n.departmentid != "" ? Ask.Ids(n.departmentid).Contains(t.department_id)
        : n.designationid != "" ? Ask.Ids(n.designationid).Contains(t.designation_id)
        : true;

    static (string, string) To(Db db, Notice n)
    {
        string Names(string ids, Func<string, string> name) => string.Join(", ", Ask.Ids(ids).Select(name));
        var to = n.staff
            ? n.tostaffid != "" ? ("Staff", Names(n.tostaffid, db.Name))
            : n.departmentid != "" ? ("Department", Names(n.departmentid, i => db.departments.FirstOrDefault(x => x.id == i)?.name))
            : n.designationid != "" ? ("Designation", Names(n.designationid, i => db.designations.FirstOrDefault(x => x.id == i)?.name))
            : ("All", "All Staff")
            : n.noticetype == "News" ? ("All", "Everyone")
            : n.studid != "" ? ("Student", Names(n.studid, db.Name))
            : n.divid != "" ? ("Division", Names(n.divid, i => db.Div(i)?.name))
            : n.classid != "" ? ("Class", Names(n.classid, i => db.Class(i)?.name))
            : n.mediumid != "" ? ("Medium", Names(n.mediumid, i => db.Medium(i)?.name))
            : ("All", "All Students");
        return n.subjid == "" ? to : (to.Item1, to.Item2 + " (" + Names(n.subjid, i => db.Subj(i)?.name) + ")");
    }

    static object Out(Db db, IEnumerable<Notice> list) =>
        list.OrderByDescending(n => n.date).Select(n =>
        {
            var (toid, tovalue) = To(db, n);
            return new
            {
                n.noticeid, n.noticetype, noticetitle = n.title, noticetext = n.text, noticedate = Db.D(n.date), datetime = Db.DT(n.date),
                noticefileurl = n.file, noticelink = n.link, noticetoid = toid, noticetovalue = tovalue,
                noticeby = n.staffid == "" ? "Principal" : db.Name(n.staffid), year = db.yearName, noticeSubtyp = n.noticesubtype,
            };
        }).ToList();
}
