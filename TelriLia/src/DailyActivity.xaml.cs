/*
 * Shows the student's daily activity as a list of dates and opens a popup for the tapped date.
 * Each time the page appears and the device is online, it fetches dates and activities for the
 * stored login's user_id. It then drops and recreates the two cache tables and refills them from
 * the response, so the cache holds only the latest fetch. Offline, it lists the cached dates
 * instead. The popup reads activities from the same cache table this page writes, so it depends on
 * this page having cached them first.
 */
using TelriLia.Classes.DATA;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;

namespace TelriLia
{
    public partial class DailyActivity : ContentPage
    {
        /// <summary>
        /// One item per date to show; each item carries its date string in dt.
        /// </summary>
        public ObservableCollection<DailyActivitydata> dt { get; set; }
        /// <summary>
        /// Collects every activity object from the latest response as it is cached.
        /// </summary>
        public ObservableCollection<TelriLia.Classes.DATA.Activity> dt1 { get; set; }
        private readonly SQLiteConnection _sqLiteConnection;
        public DailyActivity()
        {
            InitializeComponent();
            dt = new ObservableCollection<DailyActivitydata>();
            dt1 = new ObservableCollection<TelriLia.Classes.DATA.Activity>();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            // Loading runs on every appearance rather than once, so returning to the page
            // refetches.
            this.Appearing += DailyActivity_Appearing;
            ListView1.ItemSelected += ListView1_ItemSelected;
        }
        private void ListView1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection after a tap raises this event again with a null item; this
            // return ignores that.
            if (e.SelectedItem == null)
            {
                return;
            }
            try
            {
                var data = (DailyActivitydata)e.SelectedItem;
                // Only the date string goes to the popup, which looks up that date's activities in
                // the local cache.
                Navigation.PushPopupAsync(new DailyActivity_View(data.dt), true);
                ListView1.SelectedItem = null;
            }
            catch
            {

            }
        }
        async void DailyActivity_Appearing(object sender, EventArgs e)
        {
            try
            {
                var checkConnection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (checkConnection == "Connected")
                {
                    // Both collections are reused across appearances; clearing them keeps a
                    // refetch from adding the same dates twice.
                    dt.Clear();
                    dt1.Clear();
                    // The login row has key 1; its user_id is sent as stud_id.
                    var data = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);
                    var uri = new Uri(App.Server + "/School_API/api/dailyActivity?stud_id=" + data.user_id);
                    using (var client = new HttpClient())
                    {
                        var getInfo = await client.GetStringAsync(uri);
                        var newobject = Newtonsoft.Json.JsonConvert.DeserializeObject<DailyActivitydata>(getInfo);
                        var tableInfoAssignment = "DailActivity_Sql";
                        // Dropping and recreating both tables empties the cache before the new
                        // rows go in, so stale dates and activities never mix with the new ones.
                        if (_sqLiteConnection.GetTableInfo(tableInfoAssignment).Any())
                        {
                            _sqLiteConnection.DropTable<XamarinForms.SQLite.DailActivity_Sql>();
                        }
                        var tableInfoAssignment1 = "Daily_Act_date_Sql";
                        if (_sqLiteConnection.GetTableInfo(tableInfoAssignment1).Any())
                        {
                            _sqLiteConnection.DropTable<XamarinForms.SQLite.Daily_Act_date_Sql>();
                        }
                        var tableInfoAssignment2 = "DailActivity_Sql";
                        if (!_sqLiteConnection.GetTableInfo(tableInfoAssignment2).Any())
                        {
                            _sqLiteConnection.CreateTable<XamarinForms.SQLite.DailActivity_Sql>();
                        }
                        var tableInfoAssignment3 = "Daily_Act_date_Sql";
                        if (!_sqLiteConnection.GetTableInfo(tableInfoAssignment3).Any())
                        {
                            _sqLiteConnection.CreateTable<XamarinForms.SQLite.Daily_Act_date_Sql>();
                        }
                        // At this point both cache tables are already empty, so a response with no
                        // dates also leaves nothing for offline use.
                        if (newobject.date.Count == 0)
                        {
                            Act.IsRunning = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                            await DisplayAlert("Notification", "No Data !!!", "OK");
                            Navigation.RemovePage(this);
                            return;
                        }
                        DailyActivitydata lv = new DailyActivitydata();
                        lv.date = newobject.date;
                        // Each date becomes one list item and one cached date row, in the order
                        // the server sent them.
                        foreach (var z in lv.date)
                        {
                            var date = new DailyActivitydata();
                            date.dt = z;
                            dt.Add(date);
                            _sqLiteConnection.Insert(new XamarinForms.SQLite.Daily_Act_date_Sql
                            {
                                dates = z,
                            });
                        }
                        foreach (var ac in newobject.activity)
                        {
                            // The activity's id is stored in id1, and user_id comes from the login
                            // rather than from the response.
                            _sqLiteConnection.Insert(new XamarinForms.SQLite.DailActivity_Sql
                            {
                                user_id = data.user_id,
                                activity = ac.activity,
                                activity_date = ac.activity_date,
                                end_time = ac.end_time,
                                homework = ac.homework,
                                is_present = ac.is_present,
                                lect_id = ac.lect_id,
                                log_id = ac.log_id,
                                staff_id = ac.staff_id,
                                str_time = ac.str_time,
                                stud_remark = ac.stud_remark,
                                extra1 = ac.extra1,
                                extra2 = ac.extra2,
                                homework_date = ac.homework_date,
                                id1 = ac.id,
                                subject_Name = ac.subject_Name,
                                subj_id = ac.subj_id,
                                teacher_Name = ac.teacher_Name
                            });
                            dt1.Add(ac);
                        }
                        ActLbl.IsVisible = false;
                        Act.IsVisible = false;
                        // Hides the loading area that holds the indicator and its label.
                        ActStack.IsVisible = false;
                        ListView1.ItemsSource = dt;
                    }
                }
                else
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    // Offline, the list is rebuilt from the dates cached by the last successful
                    // online load.
                    var allItems = _sqLiteConnection.Table<XamarinForms.SQLite.Daily_Act_date_Sql>().ToList();
                    if (allItems.Count == 0)
                    {
                        await DisplayAlert("Notification", "No Data Please Check Your Internet !! Try Again", "OK");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        // The highest ID is listed first, so rows with IDs 1, 2 and 3 holding
                        // dates A, B and C show as C, B, A.
                        foreach (var item in allItems.OrderByDescending(item => item.ID))
                        {
                            var date = new DailyActivitydata();
                            date.dt = item.dates;
                            dt.Add(date);
                        }
                        ListView1.ItemsSource = dt;
                        ListView1.IsVisible = true;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure alerts and removes the page, leaving the cache as far as the failed
                // step had written it.
                ex.ToString();
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await DisplayAlert("Notification", "No Data !!!", "OK");
                Navigation.RemovePage(this);
            }
        }
    }
}
