using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 5: the events calendar and the gallery.</summary>
    public class EventTests : PhoneTest
    {
        const string Event = "#FF00A65A", Holiday = "#FFDD4B39", EventOnHoliday = "#FFFF851B";
        static readonly DateTime Month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        static string Calendar(string screen) => Regex.Match(screen, "Cal calendar [^\n]*").Value;
        static string Colour(string screen, DateTime day) => Regex.Match(Calendar(screen), " " + day.Day + ":(#\\w+)").Groups[1].Value;
        static string Pick(DateTime day) => "pick Cal " + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        [Theory]
        [InlineData("TLA0001S001", "asha123")]
        [InlineData("TLA0001T01", "teach123")]
        public void EventMarksTheInstitutionsEventsAndHolidaysKeepsThemAndADateShowsItsEvents(string user, string password)
        {
            SignIn(user, password);
            var events = Do("item listView 5");
            Assert.Contains("[<] " + Month.ToString("MMM yyyy", CultureInfo.InvariantCulture) + " [>]", events);
            Assert.Equal(Event, Colour(events, Month.AddDays(7)));
            Assert.Equal(Holiday, Colour(events, Month.AddDays(21)));
            var popup = Do(Pick(Month.AddDays(7)));
            Assert.Contains("-- popup Event_show_popup --", popup);
            Assert.Contains("1. Event Name :  | Parent Teacher Meeting", popup);
            var offline = Do("tap \"Close\"", "back", "net off", "item listView 5");
            Assert.Contains("To Update Events Please Connect To Internet", offline);
            Assert.Equal(Calendar(events), Calendar(Do("answer OK")));
        }

        [Fact]
        public void ADateIsGreenForAnEventRedForAHolidayOrangeForBothAndOnlyADateWithEventsOpensThem()
        {
            SignIn("TLA0001S001", "asha123");
            var month = Do("item listView 5");
            Assert.Equal(Event, Colour(month, Month.AddDays(20)));
            Assert.Equal(Holiday, Colour(month, Month.AddDays(1)));
            Assert.Equal("", Colour(month, Month.AddDays(2)));
            Assert.DoesNotContain("-- popup", Do(Pick(Month.AddDays(2))));
            Assert.Contains("Annual Sports Meet", Do(Pick(Month.AddDays(20))));
            var last = Do("tap \"Close\"", "tap \"<\"");
            Assert.Equal(EventOnHoliday, Colour(last, Month.AddMonths(-1).AddDays(13)));
            var both = Do(Pick(Month.AddMonths(-1).AddDays(13)));
            Assert.Contains("1. Event Name :  | Harvest Festival Celebration", both);
            Assert.Contains("2. Event Name :  | Harvest Festival |", both);
        }

        [Fact]
        public void AnEventRunningIntoTheShownMonthMarksItsDaysThere()
        {
            SignIn("TLA0001S001", "asha123");
            Assert.Equal(Event, Colour(Do("item listView 5", "tap \"<\""), Month.AddMonths(-1)));
        }

        [Fact]
        public void GalleryListsTheEventsAndOpensAnEventsPicturesAndAPicture()
        {
            SignIn("TLA0001S001", "asha123");
            var gallery = Do("tap \"Gallery\"");
            Assert.Contains("ListView1 list: 4 rows", gallery);
            Assert.Contains("No images for this event", Do("item ListView1 2"));
            var pictures = Do("answer OK", "item ListView1 1");
            Assert.Contains("== Annual Sports Meet (GallaryImg) ==", pictures);
            var url = Environment.GetEnvironmentVariable("TELRILIA_SERVER") + "/Quasarex_portal/staff/Event/1/";
            Assert.Contains("*image: " + url + "sports1.png", pictures);
            Assert.Contains("*image: " + url + "sports3.png", pictures);
            var picture = Do("tap \"" + url + "sports2.png\"");
            Assert.Contains("== Annual Sports Meet (Gallary_img_popup_view) ==", picture);
            Assert.Contains("img image: " + url + "sports2.png", picture);
        }
    }
}
