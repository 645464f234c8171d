/*
 * One gallery entry: an event's id, name, start and end date-times, venue, and the image held as a
 * string.
 */
namespace TelriLia.Classes.DATA
{
    public class GalleryImg
    {
        public string id { get; set; }
        public string eventName { get; set; }
        public string eventStrDateTime { get; set; }
        public string eventEndDateTime { get; set; }
        public string eventVenue { get; set; }
        public string imageString { get; set; }
    }
}
