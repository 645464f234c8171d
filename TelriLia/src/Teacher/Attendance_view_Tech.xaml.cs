/*
 * Shows a teacher's attendance and log entries for a chosen date, and opens an edit popup for a
 * tapped entry. Get_Data starts New_Data. New_Data reads the signed-in user's ID from row 1 of the
 * local Student_login table and requests the staffLog API for the picked date. It copies each
 * returned Get_Log into dt with a frame colour and display times, then binds dt to ListView1.
 * Selecting a row routes by logtype, and the selection is then cleared so the same row can be
 * tapped again.
 */
using TelriLia.Classes.DATA.TeacherData.Attendance;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;

namespace TelriLia.Teacher
{
    public partial class Attendance_view_Tech : ContentPage
    {
        /// <summary>
        /// Local database connection from the platform's ISQLite service, used to read the stored
        /// login.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Rows bound to ListView1; cleared and refilled on each fetch, so it holds one date's
        /// results at a time.
        /// </summary>
        public ObservableCollection<Get_Log> dt { get; set; }

        public Attendance_view_Tech()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            dt = new ObservableCollection<Get_Log>();
            ListView1.ItemSelected += ListView1_ItemSelected;
        }

        private async void ListView1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end raises this event again with null, which this check
            // ignores.
            if (e.SelectedItem == null)
                return;
            try
            {
                var person = e.SelectedItem as Get_Log;
                // Only the exact string "Log" opens the log popup; every other logtype is treated
                // as attendance and needs a lecture date.
                if (person.logtype == "Log")
                {
                    await Navigation.PushPopupAsync(new Log_Update_Tech(person.log_id));
                }
                else
                {
                    string date_push = "";
                    try
                    {
                        // First tries a culture-aware parse of lectstr_time, keeping only the date
                        // part, turned back into a string.
                        date_push = Convert.ToString(Convert.ToDateTime(person.lectstr_time).Date);
                    }
                    catch (Exception)
                    {
                        // If parsing fails, the token before the first space is split on "/" or
                        // "-" and its first two fields are swapped, so "12/03/2024 10:00" becomes
                        // "03/12/2024". A token with fewer than three fields throws here, the
                        // outer handler catches it, and no popup opens.
                        var ar = person.lectstr_time.Split(' ');
                        string[] s1ar;
                        if (ar[0].Contains("/"))
                        {
                            s1ar= ar[0].Split('/');
                        }
                        else
                        {
                            s1ar = ar[0].Split('-');
                        }
                        date_push = s1ar[1] + "/" + s1ar[0] + "/" + s1ar[2];
                    }
                    await Navigation.PushPopupAsync(new Attendance_Update_Tech(person.log_id, date_push.ToString(), person.lect_id));
                }
                e = null;
                // Runs after the popup push returns, so the row can be selected again later.
                this.ListView1.SelectedItem = null;
            }
            catch (Exception ex)
            {
                // Errors are discarded and the page stays as it was.
                ex.ToString();
            }
        }

        public async Task New_Data()
        {
            // Without a connection nothing is requested and the list keeps its current contents.
            string internet = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (internet == "Connected")
            {
                Logind_Stack.IsVisible = true;
                // Row 1 of Student_login holds the signed-in user; this lookup sits outside the
                // try below.
                XamarinForms.SQLite.Student_login list = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);
                // Fields are not zero-padded, so 5 March 2024 is sent as "2024-3-5".
                string date_push = Date_Pick.Date.Year + "-" + Date_Pick.Date.Month + "-" + Date_Pick.Date.Day;
                try
                {
                    dt.Clear();
                    // ayid is sent empty; only the date and staff ID filter the result.
                    Uri uri = new Uri(App.Server + "/School_API/api/staffLog?ayid=&dated=" + date_push + "&staff_id=" + list.user_id);
                    using (var client = new HttpClient())
                    {
                        var content = await client.GetStringAsync(uri);
                        var data = JsonConvert.DeserializeObject<Get_Log[]>(content);
                        // An empty array hides both the list and the loading panel after the
                        // alert.
                        if (data.Length == 0)
                        {
                            await DisplayAlert("Notification", "No Attendance/Log.", "OK");
                            Logind_Stack.IsVisible = false;
                            ListView1.IsVisible = false;
                            ListView1.ItemsSource = null;
                            dt.Clear();
                        }
                        else
                        {
                            dt.Clear();
                            ListView1.IsRefreshing = true;
                            foreach (var content_in in data)
                            {
                                Get_Log obj = new Get_Log();
                                obj.ayid = content_in.ayid;
                                obj.dmltype = content_in.dmltype;
                                obj.end_time = content_in.end_time;
                                obj.str_time = content_in.str_time;
                                obj.lectend_time = content_in.lectend_time;
                                obj.lectstr_time = content_in.lectstr_time;
                                obj.lect_id = content_in.lect_id;
                                obj.logtype = content_in.logtype;
                                obj.log_id = content_in.log_id;
                                obj.remark = content_in.remark;
                                obj.staffid = content_in.staffid;
                                // Attendance rows get one frame colour and every other type the
                                // other.
                                if (content_in.logtype == "Attendance")
                                {
                                    obj.FrameClr = Color.FromHex("#26A69A");
                                }
                                else
                                {
                                    obj.FrameClr = Color.FromHex("#29B6F6");
                                }
                                // Lecture times are shown when present; an empty lectstr_time or
                                // lectend_time falls back to the entry's own str_time or end_time.
                                // A null value does not equal "" and is used as is.
                                if (content_in.lectstr_time == "")
                                {
                                    obj.Text_Start = content_in.str_time;
                                }
                                else
                                {
                                    obj.Text_Start = content_in.lectstr_time;
                                }
                                if (content_in.lectend_time == "")
                                {
                                    obj.Text_End = content_in.end_time;
                                }
                                else
                                {
                                    obj.Text_End = content_in.lectend_time;
                                }
                                dt.Add(obj);
                            }
                            // Setting ItemsSource to null first makes the list rebind to the same
                            // collection.
                            ListView1.ItemsSource = null;
                            ListView1.ItemsSource = dt;
                            Logind_Stack.IsVisible = false;
                            ListView1.IsRefreshing = false;
                            ListView1.IsVisible = true;
                        }
                    }
                }
                catch (Exception)
                {
                    // Network, HTTP and JSON failures all end here with the same message.
                    Logind_Stack.IsVisible = false;
                    ListView1.IsRefreshing = false;
                    await DisplayAlert("Notification", "No Data !!!.", "OK");
                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
            }
        }

        private async void Get_Data(object sender, EventArgs e)
        {
            // New_Data is started without await, so this handler returns before the fetch
            // finishes.
            New_Data();
        }
    }
}
