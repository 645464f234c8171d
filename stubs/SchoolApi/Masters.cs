// Stands in for the school server's lists for the pickers: master/{id}?ddID=year|medium|department|designation
// (of the institution), class (of a medium), subject and division (of a class), SearchResult (students by name
// or id), and the lists of what a teacher teaches (notice/{id}?ddID=classStaff|subjStaff|divStaff, from the
// timetable).
public static class Masters
{
    public static void Map(Api api)
    {
        var db = api.Db;

        api.Get("master/{id?}", r =>
        {
            var id = (string)r.RouteValues["id"] ?? "";
            switch (r.Q("ddID"))
            {
                case "year": return id == db.institution.id ? new[] { new { id = db.year.id, name = db.yearName } } : new object[0];
                case "medium": return id == db.institution.id ? List(db.mediums) : new object[0];
                case "department": return id == db.institution.id ? db.departments.Select(x => new { x.id, x.name, name2 = "" }).ToList() : new object[0];
                case "designation": return id == db.institution.id ? db.designations.Select(x => new { x.id, x.name, name2 = "" }).ToList() : new object[0];
                case "class": return List(db.classes.Where(c => c.medium_id == id).Select(c => new Named { id = c.id, name = c.name }));
                case "subject": return List(db.subjects.Where(s => s.class_id == id).Select(s => new Named { id = s.id, name = s.name }));
                case "division": return List(db.divisions.Where(d => d.class_id == id).Select(d => new Named { id = d.id, name = d.name }));
                case "SearchResult":
                    var text = r.Q("sid").ToLower();
                    var found = r.Q("did") != db.institution.id ? new List<Student>() : db.students
                        .Where(s => s.studid.ToLower().Contains(text) || db.Name(s.studid).ToLower().Contains(text)).ToList();
                    return found.Count == 0 ? Ask.Error : found.Select(s => new { s.studid, name = db.Name(s.studid) }).ToList();
            }
            return Ask.Error;
        });
    }

    public static object ForStaff(Db db, string id, string ddID, string staffid)
    {
        var taught = db.lectures.Where(l => l.staff_id == staffid).ToList();
        switch (ddID)
        {
            case "classStaff":
                return List(db.classes.Where(c => c.medium_id == id && taught.Any(l => db.Div(l.div_id).class_id == c.id))
                    .Select(c => new Named { id = c.id, name = c.name }));
            case "subjStaff":
                return List(db.subjects.Where(s => s.class_id == id && taught.Any(l => l.subject_id == s.id)).Select(s => new Named { id = s.id, name = s.name }));
            case "divStaff":
                return List(db.divisions.Where(d => d.class_id == id && taught.Any(l => l.div_id == d.id)).Select(d => new Named { id = d.id, name = d.name }));
        }
        return Ask.Error;
    }

    static object List(IEnumerable<Named> items) => items.Select(x => new { x.id, x.name }).ToList();
}
