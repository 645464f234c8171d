// Stands in for the school server's polls: a teacher's poll posted (POST Poll/), the polls a student has still to
// answer (Poll/{user_id}, "No Data" when none), an answer (POST poll/SaveAnswer/), a teacher's polls
// (poll/grvPollData?id=) and a poll's counts (poll/pollStatus?id=).
//
// Who a poll is for: the app posts poll_access "Other" with other_id the names picked ("div,subject" or one
// name, or none): the students whose medium, class, division or subject names include every name in other_id
// (every student when it names none). The counts: per option, the answers given; the share is of all
// answers given; total_in_Poll is the number of students the poll is for.
public static class Polls
{
    public static void Map(Api api)
    {
        var db = api.Db;

        api.Post("Poll", (r, b) =>
        {
            if (b.S("dmlType") != "save" || db.StaffMember(b.S("user_id")) == null || b.S("poll_question") == "" || b.S("poll_options") == ""
                || b.S("poll_access") == "")
                return Ask.Error;
            db.polls.Add(new Poll
            {
                poll_id = db.NewId(), question = b.S("poll_question"), options = b.S("poll_options"), access = b.S("poll_access"),
                other_id = b.S("other_id"), user_id = b.S("user_id"), created = DateTime.Today,
            });
            return Ask.Success;
        });

        api.Get("Poll/{user_id}", r =>
        {
            var s = db.Student((string)r.RouteValues["user_id"]);
            var list = db.polls.Where(p => s != null && Reaches(db, p, s) && !p.answers.ContainsKey(s.studid)).OrderByDescending(p => p.created).ToList();
            if (list.Count == 0) return Ask.NoData;
            return list.Select(p => new
            {
                p.other_id, p.poll_id, poll_question = p.question, poll_answer = "", poll_type = "poll", poll_access = p.access,
                poll_options = p.options, created_date = Db.D(p.created), name = db.Name(p.user_id),
            }).ToList();
        });

        api.Post("poll/SaveAnswer", (r, b) =>
        {
            var p = db.polls.FirstOrDefault(x => x.poll_id == b.S("poll_id"));
            var s = db.Student(b.S("user_id"));
            if (p == null || s == null || !Reaches(db, p, s) || !p.options.Split('|').Contains(b.S("poll_answer"))) return Ask.Error;
            p.answers[s.studid] = b.S("poll_answer");
            return Ask.Success;
        });

        api.Get("poll/grvPollData", r =>
            db.polls.Where(p => p.user_id == r.Q("id")).OrderByDescending(p => p.created)
                .Select(p => new { p.poll_id, poll_question = p.question, curr_date = Db.D(p.created) }).ToList());

        api.Get("poll/pollStatus", r =>
        {
            var p = db.polls.FirstOrDefault(x => x.poll_id == r.Q("id"));
            if (p == null) return Ask.Error;
            int audience = db.students.Count(s => Reaches(db, p, s)), given = p.answers.Count;
            return p.options.Split('|').Select(o =>
            {
                var n = p.answers.Values.Count(a => a == o);
                return new
                {
                    p.poll_id, total_in_Poll = audience, poll_answer = o, total_responded = n,
                    percent_responded = given == 0 ? 0 : Math.Round(n * 100.0 / given, 2),
                };
            }).ToList();
        });
    }

    public static bool Reaches(Db db, Poll p, Student s)
    {
        var c = db.ClassOf(s);
        var names = new[] { db.MediumOf(s).name, c.name, db.Div(s.div_id).name }
            .Concat(db.subjects.Where(x => x.class_id == c.id).Select(x => x.name)).ToList();
        return Ask.Ids(p.other_id).All(w => names.Contains(w));
    }
}
