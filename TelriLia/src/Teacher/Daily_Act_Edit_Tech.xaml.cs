/*
 * Lets a teacher pick a date, load the daily activity entries recorded for it, and tap one to open
 * an edit popup. Button_Clicked reads the stored login and academic-year rows from local SQLite,
 * builds a date string with a three-letter month, fetches matching entries from the server's
 * homework API, and binds them to ListView1 through dt. The date string is kept in DATE so the
 * selection handler can pass the searched date to the popup along with the tapped entry's ids.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using TelriLia.Classes.DATA.TeacherData;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;

namespace TelriLia.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Daily_Act_Edit_Tech : ContentPage
    {
        readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Set by Button_Clicked as year, three-letter month and unpadded day joined by hyphens, so
        /// month 3 and day 5 end in "-Mar-5"; read when a row is tapped.
        /// </summary>
        string DATE;
        /// <summary>
        /// Cleared and refilled on each search, then bound as ListView1's items.
        /// </summary>
        public ObservableCollection<Get_Daily_Act_EDIT> dt { get; set; }
        public Daily_Act_Edit_Tech()
        {
		
		
            InitializeComponent();


            // The platform-specific ISQLite implementation resolved by DependencyService supplies
            // the connection used to read the stored login and academic-year rows.
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();


            dt = new ObservableCollection<Get_Daily_Act_EDIT>();

            ListView1.ItemSelected += ListView1_ItemSelected;
        }
        async void ListView1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {




            // Clearing SelectedItem below raises ItemSelected again with a null item; returning
            // here keeps that second event from opening another popup.
            if (e.SelectedItem == null)
            {

                return;
            }

            try
            {

                var clickedStudent = (Get_Daily_Act_EDIT)e.SelectedItem;

                // The popup gets the entry id, the date string from the last search and the
                // subject id.
                await Navigation.PushPopupAsync(new Daily_activity_Edit_Popus_Tech(clickedStudent.id, DATE, clickedStudent.subj_id));




                e = null;
                // Resetting the selection lets the same row be tapped again, since ItemSelected
                // fires only when the selection changes.
                ListView1.SelectedItem = null;
            }
            catch (Exception ex)
            {
                var stringTest = ex.ToString();
            }



        }
        /// <summary>
        /// Maps "1" through "12" to a three-letter month name; any other string, including a
        /// zero-padded "01", returns an empty string.
        /// </summary>
        private string getMonthName(string mntID)
        {

            string res = "";
            if (mntID == "1")
            {
                res = "Jan";
            }
            if (mntID == "2")

            {
                res = "Feb";
            }
            if (mntID == "3")

            {
                res = "Mar";
            }
            if (mntID == "4")

            {
                res = "Apr";
            }
            if (mntID == "5")

            {
                res = "May";
            }
            if (mntID == "6")

            {
                res = "Jun";
            }
            if (mntID == "7")

            {
                res = "Jul";
            }
            if (mntID == "8")

            {
                res = "Aug";
            }
            if (mntID == "9")

            {
                res = "Sep";
            }
            if (mntID == "10")

            {
                res = "Oct";
            }
            if (mntID == "11")

            {
                res = "Nov";
            }
            if (mntID == "12")

            {
                res = "Dec";
            }


            return res;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {


            // The login row with primary key 1 supplies the user_id that is sent as staff_id.
            var bal = _sqLiteConnection.Get<Student_login>(1);

            var Ayid = "";

            string connection = (CrossConnectivity.Current.IsConnected) ? "Connected" : "No Connection";
            if (connection == "Connected")
            {
                Logind_Stack.IsVisible = true;


                // If the academic-year row cannot be read, Ayid stays empty and the request is
                // sent with an empty ayid.
                try
                {
                    var a1 = _sqLiteConnection.Get<Teacher_Daily_Ayid>(1);
                    Ayid = a1.Ayid_sql;
                }
                catch (Exception ex)
                {

                    var stringTest = ex.ToString();
                }









                // The month number becomes a string for getMonthName, so month 3 becomes "3" and
                // then "Mar".
                DateTime selectedDate = Convert.ToDateTime(Date_Pick.Date.Year + "-" + Date_Pick.Date.Month + "-" + Date_Pick.Date.Day);
                var dm = selectedDate.Month;
                string s = dm.ToString();


                var Month = getMonthName(s);



                DATE = Date_Pick.Date.Year + "-" + Month + "-" + Date_Pick.Date.Day;




                var response = 0;
                try
                {

                    dt.Clear();

                    var uri = new Uri(App.Server + "/School_API/api/homework?ayid=" + Ayid + "&dated=" + DATE + "&staff_id=" + bal.user_id + "");
                    using (var client = new HttpClient())
                    {

                        //GET response 
                        var response1 = await client.GetStringAsync(uri);

                        var newobject = JsonConvert.DeserializeObject<Get_Daily_Act_EDIT[]>(response1);

                        // An empty array shows an alert, hides and unbinds the list, and returns
                        // before the binding code below runs.
                        if (newobject.Length == 0)
                        {








                            await DisplayAlert("Notification", "No Activity For This Day Please Select Another Date.", "OK");

                            Logind_Stack.IsVisible = false;
                            ListView1.IsVisible = false;
                            ListView1.ItemsSource = null;
                            dt.Clear();


                            return;

                        }

                        dt.Clear();
                        ListView1.IsRefreshing = true;



                        // Each deserialized entry is copied field by field into a new object
                        // before being added to dt.
                        foreach (var p in newobject)
                        {
                            var log1 = new Get_Daily_Act_EDIT();

                            log1.ayid = p.ayid;
                            log1.dailyActivity = p.dailyActivity;
                            log1.div_id = p.div_id;
                            log1.extra1 = p.extra1;
                            log1.homework = p.homework;
                            log1.id = p.id;
                            log1.staff_id = p.staff_id;
                            log1.subjname = p.subjname;
                            log1.subj_id = p.subj_id;
                            log1.remark = p.remark;
                            dt.Add(log1);
                        }


                    }


                    // Setting ItemsSource to null first makes the next assignment a real change
                    // even though dt is the same collection instance.
                    ListView1.ItemsSource = null;
                    ListView1.ItemsSource = dt;

                    Logind_Stack.IsVisible = false;
                    ListView1.IsRefreshing = false;
                    ListView1.IsVisible = true;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    Logind_Stack.IsVisible = false;
                    ListView1.IsRefreshing = false;

                    // Any failure here, such as a network error, an error status from
                    // GetStringAsync or unparsable JSON, is recorded so the "No Data" alert is
                    // shown after the loading indicator is hidden.
                    response = 1;
                }


                if (response == 1)
                {

                    await DisplayAlert("Notification", "No Data !!!.", "OK");
                }
            }
            else
            {
                // Connectivity is checked once, before any local read or request is made.
                await DisplayAlert("Notification", "No Internet", "OK");
            }

        }



    }

}
