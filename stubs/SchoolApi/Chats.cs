// Stands in for the school server's chat between students and teachers: a student's teachers (teacherComm?user_id=),
// the people a user talks with, each with the last message (chatRetrieval?user_id=), a conversation
// (chatRetrieval?from_id=&to_id=, "No Data" before the first message), the other side's messages not seen yet (chatRetrievalForNewMsg,
// chatRetievalForNewMsgStaff: the names as the app spells them), and a message sent (POST teacherComm/).
// Reading a conversation marks the other side's messages seen.

public static class Chats
{
    public static void Map(Api api)
    {
        var db = api.Db;

        api.Get("teacherComm", r =>
        {
            var s = db.Student(r.Q("user_id"));
            if (s == null) return new object[0];
            return db.lectures.Where(l => l.div_id == s.div_id).Select(l => (l.staff_id, l.subject_id)).Distinct().Select(x =>
            {
                var t = db.StaffMember(x.staff_id);
                return new
                {
                    staff_id = t.staffid, fname = db.Name(t.staffid), photoPath = t.photo, subject_id = x.subject_id,
                    subject_name = db.Subj(x.subject_id).name, count = Unseen(db, t.staffid, s.studid).Count().ToString(),
                };
            }).ToList();
        });

        api.Post("teacherComm", (r, b) =>
        {
            string from = b.S("user_id"), to = b.S("to_id");
            if (db.Name(from) == "" || db.Name(to) == "" || b.S("text") == "") return Ask.Error;
            db.chat.Add(new Chat
            {
                chat_id = db.NewId(), from = from, to = to, text = b.S("text"), date = Db.ParseDate(b.S("send_date")) ?? DateTime.Now, seen = false,
            });
            return Ask.Success;
        });

        api.Get("chatRetrieval", r =>
        {
            if (r.Q("user_id") != "")
            {
                var me = r.Q("user_id");
                return db.chat.Where(c => c.from == me || c.to == me).GroupBy(c => c.from == me ? c.to : c.from)
                    .Select(g => (other: g.Key, last: g.OrderBy(c => c.date).Last())).OrderByDescending(x => x.last.date)
                    .Select(x => Out(db, x.last, x.other, Unseen(db, x.other, me).Count().ToString())).ToList();
            }
            string from = r.Q("from_id"), to = r.Q("to_id");
            var talk = db.chat.Where(c => c.from == from && c.to == to || c.from == to && c.to == from).OrderBy(c => c.date).ToList();
            var rows = talk.Select(c => Out(db, c, c.from, "")).ToList();
            foreach (var c in talk.Where(c => c.to == from)) c.seen = true;
            return rows.Count == 0 ? Ask.NoData : rows;
        });

        api.Get("chatRetrievalForNewMsg", r => New(db, r));
        api.Get("chatRetievalForNewMsgStaff", r => New(db, r));
    }

    static IEnumerable<Chat> Unseen(Db db, string from, string to) => db.chat.Where(c => c.from == from && c.to == to && !c.seen);

    // The messages from to_id to from_id not seen yet; now seen.
    static object New(Db db, HttpRequest r)
    {
        var list = Unseen(db, r.Q("to_id"), r.Q("from_id")).OrderBy(c => c.date).ToList();
        var rows = list.Select(c => Out(db, c, c.from, "")).ToList();
        foreach (var c in list) c.seen = true;
        return rows;
    }

    // A message as the app reads it; user_id (with fname and photo_path) is the person the row is about.
    static object Out(Db db, Chat c, string who, string count) => new
    {
        count, user_id = who, stud_id = db.Student(c.from) != null ? c.from : db.Student(c.to) != null ? c.to : "", c.chat_id,
        from_id = c.from, to_id = c.to, group_id = "", c.text, file_path = "", link = "", send_date = Db.DT(c.date),
        seen_by = c.seen ? c.to : "", del_flag = "", del_by = "", del_date = "", fname = db.Name(who), photo_path = db.Photo(who),
    };
}
