// Stands in for the school server's database: the seed file beside this program (seed.json) loaded into
// memory, its dates laid out around today, and everything the app posts kept here for what it reads next.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

public class Named { public string id, name; }
public class SchoolClass { public string id, name, medium_id; }
public class Division { public string id, name, class_id; }
public class Subject { public string id, name, class_id; }

public class Student
{
    public string studid, password, fname, mname, lname, gender, studemail, studmob, dob, category, caste, studbloodgrp,
        address1, pincode, city, state, fatherfname, motherfname, parentemail, parentmob, photo, grno, roll_no, div_id, is_new, tagNo;
    public List<int> absent = new();
}

public class Staff
{
    public string staffid, password, fname, mname, lname, gender, email, mob, dob, address1, pincode, city, photo,
        qualification, designation, designation_id, department, department_id, tagNo;
    public List<string> forms = new();
}

public class Lecture { public string lect_id, staff_id, div_id, subject_id, str_time, end_time; }
public class Holiday { public string name; public int month, day; public DateTime date; }
public class Leave { public string studid, reason; public int from, to; public DateTime fromDate, toDate; }

public class Fee { public string feeid, particular, amount, pay_type, class_id, stud_type; public bool compulsory, is_main; }
public class FeeItem { public string feeid, amount_paid, pay_type = "Y", pay_remark = ""; }
public class Transaction
{
    public string trans_id, studid, ayid, class_id, amount, pay_mode, cheque_no = "", cheque_date = "", bank = "", bank_branch = "",
        receipt, pay_status, pay_remark = "", authorized_by = "", tran_date, online = "";
    public int day;
    public List<FeeItem> items = new();
}
public class OnlinePay
{
    public string log_id, studid, req_date, res_date, status, tran_id, order_id, merchant_id, amount, currency, res_msg,
        bank_ref_no, tracking_id, payment_mode, card_name, billing_email;
}

public class Notice
{
    public string noticeid, noticetype, noticesubtype = "", title, text, time, file = "", link = "", staffid = "",
        studid = "", mediumid = "", classid = "", divid = "", subjid = "", tostaffid = "", departmentid = "", designationid = "";
    public bool staff;
    public int day;
    public DateTime date;
}

public class Event { public string id, eventName, time, venue; public int month, day, days = 1; public DateTime start; public List<string> images = new(); }

public class Homework
{
    public string id, staff_id, ayid, div_id, subj_id, homework, dailyActivity, imagePath = "";
    public int day;
    public DateTime date;
    public Dictionary<string, string> personal = new();
}

public class Poll
{
    public string poll_id, question, options, access, other_id, user_id;
    public int day;
    public DateTime created;
    public Dictionary<string, string> answers = new();
}

public class Chat { public string chat_id, from, to, text, time; public int day; public DateTime date; public bool seen = true; }

public class Mark { public string studid, remark = ""; public bool ispresent; }
public class StaffLog
{
    public string log_id, staffid, logtype, ayid, str_time, end_time, remark = "", lect_id = "", div_id = "", subj_id = "", homework = "", dailyActivity = "";
    public int day;
    public DateTime start, end;
    public List<Mark> marks = new();
}

public class Db
{
    public Named institution, year;
    public string merchant_id, yearName, yearRange;
    public DateTime yearStart, yearEnd;
    public List<Named> mediums = new(), departments = new(), designations = new();
    public List<SchoolClass> classes = new();
    public List<Division> divisions = new();
    public List<Subject> subjects = new();
    public List<Student> students = new();
    public List<Staff> staff = new();
    public List<Lecture> lectures = new();
    public List<Holiday> holidays = new();
    public List<Leave> leave = new();
    public List<Fee> fees = new();
    public List<Transaction> transactions = new();
    public List<OnlinePay> onlinePays = new();
    public List<Notice> notices = new();
    public List<Event> events = new();
    public List<Homework> homework = new();
    public List<Poll> polls = new();
    public List<Chat> chat = new();
    public List<StaffLog> staff_logs = new();
    public Dictionary<string, byte[]> files = new(StringComparer.OrdinalIgnoreCase);
    int lastId = 1000;

    public static Db Load(string path)
    {
        var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(path), SchoolServer.Json);
        var today = DateTime.Today;
        var month = new DateTime(today.Year, today.Month, 1);
        db.yearStart = new DateTime(today.Month >= 6 ? today.Year : today.Year - 1, 6, 1);
        db.yearEnd = db.yearStart.AddYears(1).AddDays(-1);
        db.yearName = db.yearStart.Year + "-" + db.yearEnd.Year;
        db.yearRange = db.yearStart.ToString("dd/MM/yyyy", Inv) + "-" + db.yearEnd.ToString("dd/MM/yyyy", Inv);
        foreach (var h in db.holidays) h.date = month.AddMonths(h.month).AddDays(h.day - 1);
        foreach (var l in db.leave) { l.fromDate = today.AddDays(l.from); l.toDate = today.AddDays(l.to); }
        foreach (var e in db.events) e.start = month.AddMonths(e.month).AddDays(e.day - 1).Add(TimeSpan.Parse(e.time ?? "00:00"));
        foreach (var n in db.notices) n.date = today.AddDays(n.day).Add(TimeSpan.Parse(n.time ?? "00:00"));
        foreach (var h in db.homework) { h.date = today.AddDays(h.day); h.ayid ??= db.year.id; }
        foreach (var p in db.polls) p.created = today.AddDays(p.day);
        foreach (var c in db.chat) c.date = today.AddDays(c.day).Add(TimeSpan.Parse(c.time ?? "00:00"));
        foreach (var c in db.chat.Select((c, i) => (c, i))) c.c.chat_id ??= (c.i + 1).ToString();
        foreach (var l in db.staff_logs)
        {
            l.start = today.AddDays(l.day).Add(TimeSpan.Parse(l.str_time));
            l.end = today.AddDays(l.day).Add(TimeSpan.Parse(l.end_time));
            l.ayid ??= db.year.id;
        }
        foreach (var t in db.transactions)
        {
            var s = db.Student(t.studid);
            t.ayid ??= db.year.id;
            t.class_id ??= db.ClassOf(s).id;
            t.tran_date ??= DT(today.AddDays(t.day).AddHours(11));
            foreach (var i in t.items) i.amount_paid ??= db.fees.First(f => f.feeid == i.feeid).amount;
            t.amount ??= t.items.Sum(i => int.Parse(i.amount_paid)).ToString();
        }
        foreach (var s in db.students) db.AddPicture(s.photo);
        foreach (var s in db.staff) db.AddPicture(s.photo);
        foreach (var n in db.notices) db.AddPicture(n.file);
        foreach (var e in db.events) foreach (var i in e.images) db.files["/staff/Event/" + e.id + "/" + i] = Portal.Png;
        foreach (var h in db.homework.Where(h => h.imagePath != "")) db.files["/staff/homework/" + h.staff_id + "_" + h.imagePath] = Portal.Png;
        db.files["/dist/img/avatar04.png"] = Portal.Png;
        return db;
    }

    void AddPicture(string path)
    {
        if (!string.IsNullOrEmpty(path)) files[path.Substring(2)] = Portal.Placeholder(path);
    }

    public string NewId() => (++lastId).ToString();

    // Look-ups shared by the areas.
    public Student Student(string id) => students.FirstOrDefault(s => s.studid == id);
    public Staff StaffMember(string id) => staff.FirstOrDefault(s => s.staffid == id);
    public Division Div(string id) => divisions.FirstOrDefault(d => d.id == id);
    public Subject Subj(string id) => subjects.FirstOrDefault(s => s.id == id);
    public SchoolClass Class(string id) => classes.FirstOrDefault(c => c.id == id);
    public Named Medium(string id) => mediums.FirstOrDefault(m => m.id == id);
    public SchoolClass ClassOf(Student s) => Class(Div(s.div_id)?.class_id);
    public Named MediumOf(Student s) => Medium(ClassOf(s)?.medium_id);
    public string Name(string id) =>
        Student(id) is Student s ? Full(s.fname, s.mname, s.lname) : StaffMember(id) is Staff t ? Full(t.fname, t.mname, t.lname) : "";
    public string Photo(string id) => Student(id)?.photo ?? StaffMember(id)?.photo ?? "";
    public List<Student> StudentsOf(string divId) => students.Where(s => s.div_id == divId).OrderBy(s => int.Parse(s.roll_no)).ToList();
    public Leave LeaveOn(string studid, DateTime d) => leave.FirstOrDefault(l => l.studid == studid && l.fromDate <= d.Date && d.Date <= l.toDate);
    public bool IsHoliday(DateTime d) => holidays.Any(h => h.date == d.Date);

    // The RFID rule: a student is present on each school day (not Sunday, not a holiday) up to today, but for the
    // days the seed lists as absent (days before today).
    public bool Present(Student s, DateTime d) =>
        d.Date <= DateTime.Today && d.DayOfWeek != DayOfWeek.Sunday && !IsHoliday(d) && !s.absent.Contains((DateTime.Today - d.Date).Days);

    public static string Full(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));

    // The dates the server answers with, and the forms the pages send them in.
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public static string D(DateTime d) => d.ToString("dd-MMM-yyyy", Inv);
    public static string DT(DateTime d) => d.ToString("dd-MMM-yyyy HH:mm:ss", Inv);

    static readonly string[] Forms =
    {
        "d-MMM-yyyy", "d-MMM-yyyy H:m:s", "d-MMM-yyyy H:m", "yyyy-MMM-d", "yyyy-MMM-d H:m:s",
        "yyyy-M-d", "yyyy-M-d H:m:s", "yyyy-M-d H:m",
    };

    // A message's time as the app writes it: H:m:s: and the whole number of milliseconds, unpadded (80 ms is ":80").
    static readonly Regex Milliseconds = new(@"^(.* \d+:\d+:\d+):(\d+)$");

    public static DateTime? ParseDate(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim();
        var ms = Milliseconds.Match(s);
        if (ms.Success && ParseDate(ms.Groups[1].Value) is DateTime t) return t.AddMilliseconds(int.Parse(ms.Groups[2].Value));
        if (DateTime.TryParseExact(s, Forms, Inv, DateTimeStyles.AllowWhiteSpaces, out var d)) return d;
        if (DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
        return null;
    }
}
