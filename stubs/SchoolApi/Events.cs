// Stands in for the school server's events: the calendar of events and holidays (Event/all?id=) and the
// gallery of events with their pictures (Event/{institution}); the pictures are portal files under
// staff/Event/{id}/.
public static class Events
{
    public static void Map(Api api)
    {
        var db = api.Db;

        api.Get("Event/all", r =>
        {
            if (r.Q("id") != db.institution.id) return Ask.NoData;
            var rows = db.events.Select(e => new
            {
                e.id, e.eventName, eventStrDateTime = Db.DT(e.start), eventEndDateTime = Db.DT(e.start.Date.AddDays(e.days - 1).Add(e.start.TimeOfDay)),
                eventVenue = e.venue, dmltype = "event",
            }).Concat(db.holidays.Select((h, i) => new
            {
                id = (1001 + i).ToString(), eventName = h.name, eventStrDateTime = Db.DT(h.date), eventEndDateTime = Db.DT(h.date),
                eventVenue = "", dmltype = "holiday",
            })).ToList();
            return rows.Count == 0 ? Ask.NoData : rows;
        });

        api.Get("Event/{id}", r =>
        {
            if ((string)r.RouteValues["id"] != db.institution.id) return new object[0];
            return db.events.OrderByDescending(e => e.start).Select(e => new
            {
                e.id, e.eventName, eventStrDateTime = Db.DT(e.start), eventEndDateTime = Db.DT(e.start.Date.AddDays(e.days - 1).Add(e.start.TimeOfDay)),
                eventVenue = e.venue, imageString = e.images.Count == 0 ? "No Image" : string.Join(",", e.images),
            }).ToList();
        });
    }
}
