// Stands in for the school server's accounts and profiles: getLogin, student, Staff, ForgotPassword and
// changePassword. A user signs in with the id as user name; a password change is what getLogin checks next.
public static class Login
{
    public static void Map(Api api)
    {
        var db = api.Db;

        api.Get("getLogin", r =>
        {
            string id = r.Q("username"), pwd = r.Q("password");
            if (db.Student(id) is Student s && s.password == pwd)
                return new { loginType = "1", user_id = s.studid, roll_id = (object)null, form_data = (object)null, user_name = s.studid, photo_path = s.photo, name = db.Name(s.studid) };
            if (db.StaffMember(id) is Staff t && t.password == pwd)
                return new
                {
                    loginType = "2", user_id = t.staffid, roll_id = (object)null,
                    form_data = (object)t.forms.Select((f, i) => new { form_id = (i + 1).ToString(), form_name = f }),
                    user_name = t.staffid, photo_path = t.photo, name = db.Name(t.staffid),
                };
            return Ask.Error;
        });

        api.Get("student", r =>
        {
            var s = db.Student(r.Q("studid"));
            if (s == null) return new object[0];
            var c = db.ClassOf(s);
            var d = db.Div(s.div_id);
            var m = db.MediumOf(s);
            return new[]
            {
                new
                {
                    s.studid, s.fname, s.mname, s.lname, s.gender, s.studemail, s.studmob, s.dob, s.category, s.caste, s.studbloodgrp,
                    s.address1, s.pincode, s.city, s.state, s.fatherfname, s.motherfname, s.parentemail, s.parentmob, remark = (object)null,
                    currentAcademic = db.yearName, photo_path = s.photo, sign_path = "",
                    studAcademicArray = db.subjects.Where(x => x.class_id == c.id).Select(x => new
                    {
                        academic = db.yearName, s.grno, academicID = db.year.id, div_name = d.name, div_ID = d.id, s.roll_no,
                        class_name = c.name, class_ID = c.id, medium_name = m.name, medium_ID = m.id, subject_name = x.name,
                        subject_ID = x.id, remark = "", s.tagNo, faceID = "",
                    }),
                },
            };
        });

        api.Get("Staff", r =>
        {
            var t = db.StaffMember(r.Q("staffid"));
            if (t == null) return new object[0];
            var taught = db.lectures.Where(l => l.staff_id == t.staffid).Select(l => db.Subj(l.subject_id))
                .Select(x => x.name + " (" + db.Class(x.class_id).name + ")").Distinct().ToList();
            if (taught.Count == 0) taught.Add("");
            return new[]
            {
                new
                {
                    t.staffid, t.fname, t.mname, t.lname, t.gender, t.email, t.mob, t.dob, t.address1, t.pincode, t.city,
                    currentAcademic = db.yearName,
                    staffAcademicArray = taught.Select(x => new
                    {
                        academic = db.yearName, t.qualification, t.designation, t.department, subject_name = x, TagNo = t.tagNo, FaceID = "",
                    }),
                },
            };
        });

        api.Get("ForgotPassword", r =>
        {
            string id = r.Q("user_name"), mobile = r.Q("mobile");
            var dob = Db.ParseDate(r.Q("dob"));
            if (db.Student(id) is Student s && Db.ParseDate(s.dob) == dob && (s.studmob == mobile || s.parentmob == mobile))
                return new[] { new { mobile, s.password } };
            if (db.StaffMember(id) is Staff t && Db.ParseDate(t.dob) == dob && t.mob == mobile)
                return new[] { new { mobile, t.password } };
            return Ask.Error;
        });

        api.Post("changePassword", (r, b) =>
        {
            string id = b.S("user_name"), old = b.S("oldpassword"), pwd = b.S("newpassword");
            if (pwd == "" || pwd != b.S("cnfrmpassword")) return Ask.Error;
            if (db.Student(id) is Student s && s.password == old) { s.password = pwd; return Ask.Success; }
            if (db.StaffMember(id) is Staff t && t.password == old) { t.password = pwd; return Ask.Success; }
            return Ask.Error;
        });
    }
}
