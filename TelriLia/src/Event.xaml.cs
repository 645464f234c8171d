/*
 * Shows a month calendar that colours days holding cached events and holidays, and opens a popup
 * for a chosen day. The constructor starts Ins_Data. When the device is online, Ins_Data downloads
 * the event list for the stored login and replaces the local Sql_Event table with it. Online or
 * not, it then calls data, which colours the month named in the calendar title. data reads only
 * the local table, so the calendar falls back to the last downloaded copy when offline or when the
 * download fails. leftClick and rightClick rebuild the colours behind a loading popup, and
 * Sel_Date passes the chosen day as text to Event_show_popup.
 */
using Plugin.FilePicker;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Xamarin.Forms.Image;
using ListView = Xamarin.Forms.ListView;
using XamarinForms.SQLite;
using Xamarin.Forms.Internals;
using SQLite;
using XamForms.Controls;
using Plugin.Connectivity;
using Newtonsoft.Json;


namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Event : ContentPage
    {

        /// <summary>
        /// Comes from the platform ISQLite service; every Sql_Event and Student_login read or write
        /// on this page goes through this one connection.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Starts empty; Ins_Data replaces it with the deserialized server list, and that list is
        /// what gets inserted into the table.
        /// </summary>
        public ObservableCollection<XamarinForms.SQLite.Sql_Event> GetData { get; set; }

        
        public Event()
        {  
            // Must run before Ins_Data, because Ins_Data and data use the XAML elements Cal, Act,
            // ActLbl and Main.
            InitializeComponent();

            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            GetData = new ObservableCollection<XamarinForms.SQLite.Sql_Event>();

            // Started without being awaited; the constructor returns at the first await inside
            // Ins_Data, so downloading and colouring finish after the page is built.
            Ins_Data();
        }

        /// <summary>
        /// Turns the selected calendar day into the text key Event_show_popup takes, and shows the
        /// popup only when it found entries.
        /// </summary>
        private async void Sel_Date(object sender, EventArgs e)
        {
            var date = Cal.SelectedDate;
            // Day 5 of month 3 gives "5-Mar-" followed by the four-digit year; the day is not
            // zero-padded and the month text comes from getMonthName.
            string vv = date.Value.Day + "-" + getMonthName(date.Value.Month.ToString()) + "-" + date.Value.Year;
            var popup = new Event_show_popup(vv);
            // When ev is empty the popup is built but never pushed, so tapping a day without
            // entries shows nothing.
            if (popup.ev.Count != 0)
                await Navigation.PushPopupAsync(popup);
        }

        

        /// <summary>
        /// Rebuilds every coloured day for the month in the calendar title from the local table:
        /// green for a day with one event, red for a day with one holiday or other non-event entry,
        /// orange for a day with two or more entries. It contains no await, so it runs to the end
        /// before its caller continues.
        /// </summary>
        public async void data()
        {
            Cal.SelectedDate = null;
            List<SpecialDate> Sd = new List<SpecialDate>();
            try
            {
                // The title is read as a three-letter month, one separator character and the year,
                // so a title starting "Mar " yields month text "Mar" and the rest as the year; a
                // year that is not a number makes Convert.ToInt32 throw into the catch.
                string date = Cal.TitleLabel.Text;
                string date1 = date.Substring(0, 3);
                string year = date.Substring(4);

                int year1 = Convert.ToInt32(year);

                // An abbreviation matching none of the twelve branches leaves mm1 at 0. The
                // DateTime constructor then throws, and the catch leaves the calendar with no
                // coloured days.
                int mm1 = 0;
                if (date1 == "Jan")
                {
                    mm1 = 1;
                }
                else if (date1 == "Feb")
                {
                    mm1 = 2;
                }
                else if (date1 == "Mar")
                {
                    mm1 = 3;
                }
                else if (date1 == "Apr")
                {
                    mm1 = 4;
                }
                else if (date1 == "May")
                {
                    mm1 = 5;
                }
                else if (date1 == "Jun")
                {
                    mm1 = 6;
                }
                else if (date1 == "Jul")
                {
                    mm1 = 7;
                }
                else if (date1 == "Aug")
                {
                    mm1 = 8;
                }
                else if (date1 == "Sep")
                {
                    mm1 = 9;
                }
                else if (date1 == "Oct")
                {
                    mm1 = 10;
                }
                else if (date1 == "Nov")
                {
                    mm1 = 11;
                }
                else if (date1 == "Dec")
                {
                    mm1 = 12;
                }

                var startDate = new DateTime(year1, mm1, 1);

                bool eventDate = false;

                // Assigning an empty list and then null clears any colours left from the previous
                // month before the new set is built.
                Sd.Clear();
                Cal.SpecialDates = Sd;
                Cal.SpecialDates = null;

                List<XamarinForms.SQLite.Sql_Event> af = _sqLiteConnection.Table<XamarinForms.SQLite.Sql_Event>().ToList();



                foreach (Sql_Event v2 in af)
                {
                    var eventDateTime = Convert.ToDateTime(v2.eventStrDateTime);

                }


                // Keeps events that overlap the month: start before the first of the next month
                // and end on or after the first of this month. For month 3, an event running from
                // the 28th of month 2 to the 2nd of month 3 is kept; one ending on the 28th of
                // month 2 is not.
                List<int> eventIds = af.Where(c => Convert.ToDateTime(c.eventStrDateTime) < Convert.ToDateTime(startDate).AddMonths(1) && Convert.ToDateTime(c.eventEndDateTime) >= Convert.ToDateTime(startDate)).Select(c => c.ID1).ToList();



                foreach (int l1 in eventIds)
                {
                    // Each row is fetched again by its ID1 through Get, rather than taken from af.
                    Sql_Event v2 = _sqLiteConnection.Get<Sql_Event>(l1);

                    // Compares calendar days only, so an event starting and ending on the same
                    // day, at any times, takes the single-day path.
                    if (Convert.ToDateTime(v2.eventStrDateTime).Date == Convert.ToDateTime(v2.eventEndDateTime).Date)
                    {
                        // Only dmltype "event" is green here; every other value, holiday or not,
                        // takes the red branch below.
                        if (v2.dmltype == "event")
                        {

                            if (Sd.Count > 0)
                            {
                                // A SpecialDate already on this day is removed so it can be
                                // replaced by an orange one. The break right after Remove is
                                // required, because continuing a foreach over a list just changed
                                // would throw.
                                foreach (SpecialDate v5 in Sd)
                                {

                                    var eventDay = Convert.ToDateTime(Convert.ToDateTime(v2.eventStrDateTime)).Date;

                                    var specialDay = Convert.ToDateTime(v5.Date).Date;

                                    if (eventDay == specialDay)
                                    {
                                        Sd.Remove(v5);
                                        eventDate = true;
                                        break;
                                    }
                                }

                                // eventDate set means the day already had an entry, so the new
                                // mark is orange whichever colour the old one had; a third entry
                                // on an orange day stays orange.
                                if (eventDate == true)
                                {
                                    Sd.Add(new SpecialDate(Convert.ToDateTime(Convert.ToDateTime(v2.eventStrDateTime)))
                                    {
                                        BackgroundColor = Color.FromHex("#ff851b"),
                                        TextColor = Color.White,
                                        Selectable = true
                                    });
                                    // Reset because eventDate is shared by every event and day in
                                    // the loop, and a stale true would turn the next new day
                                    // orange.
                                    eventDate = false;
                                }
                                else
                                {
                                    Sd.Add(new SpecialDate(Convert.ToDateTime(Convert.ToDateTime(v2.eventStrDateTime)))
                                    {
                                        BackgroundColor = Color.FromHex("#00a65a"),
                                        TextColor = Color.White,
                                        Selectable = true
                                    });
                                }

                            }

                            else
                            {
                                Sd.Add(new SpecialDate(Convert.ToDateTime(Convert.ToDateTime(v2.eventStrDateTime)))
                                {
                                    BackgroundColor = Color.FromHex("#00a65a"),
                                    TextColor = Color.White,
                                    Selectable = true
                                });
                            }

                        }

                        else
                        {

                            // Same merge as the event branch, but a day with no earlier entry is
                            // marked red.
                            if (Sd.Count > 0)
                            {
                                foreach (SpecialDate v5 in Sd)
                                {

                                    var eventDay = Convert.ToDateTime(Convert.ToDateTime(v2.eventStrDateTime)).Date;

                                    var specialDay = Convert.ToDateTime(v5.Date).Date;

                                    if (eventDay == specialDay)
                                    {
                                        Sd.Remove(v5);
                                        eventDate = true;
                                        break;
                                    }
                                }

                                if (eventDate == true)
                                {
                                    Sd.Add(new SpecialDate(Convert.ToDateTime(Convert.ToDateTime(v2.eventStrDateTime)))
                                    {
                                        BackgroundColor = Color.FromHex("#ff851b"),
                                        TextColor = Color.White,
                                        Selectable = true
                                    });
                                    eventDate = false;
                                }
                                else
                                {
                                    Sd.Add(new SpecialDate(Convert.ToDateTime(Convert.ToDateTime(v2.eventStrDateTime)))
                                    {
                                        BackgroundColor = Color.FromHex("#dd4b39"),
                                        TextColor = Color.White,
                                        Selectable = true
                                    });
                                }

                            }

                            else
                            {
                                Sd.Add(new SpecialDate(Convert.ToDateTime(Convert.ToDateTime(v2.eventStrDateTime)))
                                {
                                    BackgroundColor = Color.FromHex("#dd4b39"),
                                    TextColor = Color.White,
                                    Selectable = true
                                });
                            }

                        }


                    }

                    else
                    {

                        // Marks every day from start to end, including days outside the shown
                        // month. Stepping keeps the start's time of day, so the end day is
                        // included only when that time is not later than the end's: a 09:00 start
                        // with a 08:00 end two days later marks two days, not three.
                        for (DateTime i = Convert.ToDateTime(v2.eventStrDateTime); i <= Convert.ToDateTime(v2.eventEndDateTime); i = i.AddDays(1))
                        {

                            // Multi-day entries are coloured only for dmltype "event" or
                            // "holiday"; any other type spanning several days gets no mark, unlike
                            // the single-day path.
                            if (v2.dmltype == "event")
                            {

                                if (Sd.Count > 0)
                                {
                                    foreach (SpecialDate v5 in Sd)
                                    {

                                        var eventDay = Convert.ToDateTime(i).Date;

                                        var specialDay = Convert.ToDateTime(v5.Date).Date;

                                        if (eventDay == specialDay)
                                        {
                                            Sd.Remove(v5);
                                            eventDate = true;
                                            break;
                                        }
                                    }

                                    if (eventDate == true)
                                    {
                                        Sd.Add(new SpecialDate(Convert.ToDateTime(i))
                                        {
                                            BackgroundColor = Color.FromHex("#ff851b"),
                                            TextColor = Color.White,
                                            Selectable = true
                                        });
                                        eventDate = false;
                                    }
                                    else
                                    {
                                        Sd.Add(new SpecialDate(Convert.ToDateTime(i))
                                        {
                                            BackgroundColor = Color.FromHex("#00a65a"),
                                            TextColor = Color.White,
                                            Selectable = true
                                        });
                                    }

                                }

                                else
                                {
                                    Sd.Add(new SpecialDate(Convert.ToDateTime(i))
                                    {
                                        BackgroundColor = Color.FromHex("#00a65a"),
                                        TextColor = Color.White,
                                        Selectable = true
                                    });
                                }

                            }

                            else if (v2.dmltype == "holiday")
                            {

                                // A multi-day holiday uses the same orange merge as events, but a
                                // day with no earlier entry is marked red.
                                if (Sd.Count > 0)
                                {
                                    foreach (SpecialDate v5 in Sd)
                                    {

                                        var eventDay = Convert.ToDateTime(i).Date;

                                        var specialDay = Convert.ToDateTime(v5.Date).Date;

                                        if (eventDay == specialDay)
                                        {
                                            Sd.Remove(v5);
                                            eventDate = true;
                                            break;
                                        }
                                    }

                                    if (eventDate == true)
                                    {
                                        Sd.Add(new SpecialDate(Convert.ToDateTime(i))
                                        {
                                            BackgroundColor = Color.FromHex("#ff851b"),
                                            TextColor = Color.White,
                                            Selectable = true
                                        });
                                        eventDate = false;
                                    }
                                    else
                                    {
                                        Sd.Add(new SpecialDate(Convert.ToDateTime(i))
                                        {
                                            BackgroundColor = Color.FromHex("#dd4b39"),
                                            TextColor = Color.White,
                                            Selectable = true
                                        });
                                    }

                                }

                                else
                                {
                                    Sd.Add(new SpecialDate(Convert.ToDateTime(i))
                                    {
                                        BackgroundColor = Color.FromHex("#dd4b39"),
                                        TextColor = Color.White,
                                        Selectable = true
                                    });
                                }

                            }
                        }
                    }

                }

                // The finished list is assigned once, so the calendar shows all days of the month
                // together.
                Cal.SpecialDates = Sd;

            }
            catch (Exception)
            {

                // Any failure, such as a bad title or an unparseable stored date, still publishes
                // whatever Sd held when it failed, which may be only part of the month.
                Cal.SpecialDates = Sd;

            }

        }

        /// <summary>
        /// Maps "1" through "12" to the three-letter names that data parses back from the title;
        /// any other text returns an empty string.
        /// </summary>
        private string getMonthName(string mntID)
        {
            string month = "";
            if (mntID == "1")
            {
                month = "Jan";
            }
            else if (mntID == "2")
            {
                month = "Feb";
            }
            else if (mntID == "3")
            {
                month = "Mar";
            }
            else if (mntID == "4")
            {
                month = "Apr";
            }
            else if (mntID == "5")
            {
                month = "May";
            }
            else if (mntID == "6")
            {
                month = "Jun";
            }
            else if (mntID == "7")
            {
                month = "Jul";
            }
            else if (mntID == "8")
            {
                month = "Aug";
            }
            else if (mntID == "9")
            {
                month = "Sep";
            }
            else if (mntID == "10")
            {
                month = "Oct";
            }
            else if (mntID == "11")
            {
                month = "Nov";
            }
            else if (mntID == "12")
            {
                month = "Dec";
            }

            return month;
        }


        /// <summary>
        /// Refreshes the local event table from the server when connected. Every path that reaches
        /// data also stops the spinner (Act, ActLbl) and shows Main, so the page is shown even
        /// after an error. The offline path uses whatever the table already holds.
        /// </summary>
        public async void Ins_Data()
        {
            // Comparing the string is equivalent to testing IsConnected directly.
            if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
            {
                try
                {
                    // Reads the stored login row with key 1; if it is missing, Get throws and the
                    // catch shows "No Events" and colours from the cached table.
                    XamarinForms.SQLite.Student_login login = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);

                    // The institution id from the login row selects which events the server
                    // returns.
                    Uri address = new Uri(App.Server + "/School_API/api/Event/all?id=" + login.INS_ID);


                    using (HttpClient client = new HttpClient())
                    {
                        string result = await client.GetStringAsync(address);

                        // The server's no-data reply is a JSON-encoded string, so the comparison
                        // includes the quotes.
                        if (result == "\"No Data\"")
                        {
                            await DisplayAlert("Notification", "No Events", "OK");

                            Act.IsRunning = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                            Main.IsVisible = true;

                            // The page is removed from the stack, but execution then continues
                            // past this if to data and the spinner lines below.
                            Navigation.RemovePage(this);

                        }

                        else
                        {
                            // Deserializing before DropTable means a malformed reply throws while
                            // the cached table is still intact.
                            GetData = JsonConvert.DeserializeObject<ObservableCollection<XamarinForms.SQLite.Sql_Event>>(result);


                            // The table is dropped and recreated, so the download replaces the
                            // cache wholesale; rows missing from the reply disappear locally.
                            _sqLiteConnection.DropTable<XamarinForms.SQLite.Sql_Event>();
                            _sqLiteConnection.CreateTable<XamarinForms.SQLite.Sql_Event>();

                            // Inserted in one transaction (the true argument).
                            _sqLiteConnection.InsertAll(GetData, true);

                        }
                    }
                    // Runs after both the no-data and the replaced-table paths, so the calendar
                    // always reflects the table as it now stands.
                    data();


                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    Main.IsVisible = true;
                }
                catch (Exception ex)
                {
                    // Any network, HTTP or database error ends here; the calendar is still
                    // coloured from whatever the table holds.
                    await DisplayAlert("Notification", "No Events", "OK");

                    data();
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    Main.IsVisible = true;

                }
            }

            else
            {
                try
                {

                    // Offline, the user is told the events were not updated, and the month is
                    // coloured from the last downloaded table.
                    await DisplayAlert("No Internet Connection", "To Update Events Please Connect To Internet", "OK");

                    data();
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    Main.IsVisible = true;

                }

                catch (Exception ex)
                {
                    await DisplayAlert("Notification", "No Internet", "OK");
                }


            }
        }

        /// <summary>
        /// Clears the selection and all colours, waits two seconds behind a loading popup, then
        /// rebuilds the colours for whatever month the calendar title holds at that point.
        /// </summary>
        private async void leftClick(object sender, EventArgs e)
        {
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage, true);
            Cal.SelectedDate = null;
            Cal.SpecialDates = null;

            await Task.Delay(2000);

            // data finishes synchronously, so the loading popup is removed only after the new
            // colours are set.
            data();
            await Navigation.RemovePopupPageAsync(loadingPage, true);


        }

        /// <summary>
        /// Same sequence as leftClick: clear, wait two seconds behind the loading popup, then
        /// rebuild from the current calendar title.
        /// </summary>
        private async void rightClick(object sender, EventArgs e)
        {
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage, true);
            Cal.SelectedDate = null;
            Cal.SpecialDates = null;
            await Task.Delay(2000);

            data();
            await Navigation.RemovePopupPageAsync(loadingPage, true);
        }
    }
}
