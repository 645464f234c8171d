/*
 * Loads one division's attendance for a subject and date from the school server, lets the teacher
 * mark each student present or absent and add remarks, then posts the whole list back with the
 * lecture details. The constructor stores the lecture values and starts LoadAttendance, which
 * builds dt1 and binds it to the list view. click, tap1, OK_Click and cancel_Click change items in
 * dt1 in place, and Save reads dt1, the stored fields and the local login row to build the upload.
 * A missing connection, a failed load or any finished save removes the page from the navigation
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using TelriLia.Classes.DATA.TeacherData;
using Xamarin.Forms.Internals;
using System.Net.Http;
using XamarinForms.SQLite.SQLite;
using SQLite;
using XamarinForms.SQLite;
using Plugin.Connectivity;
namespace TelriLia.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Attendance_Tech : ContentPage
    {
        /// <summary>
        /// Comes from the platform ISQLite service; it is only read in Save, to fetch the logged-in
        /// user's row.
        /// </summary>
        readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Holds the raw list from the server; LoadAttendance replaces the empty collection made in
        /// the constructor.
        /// </summary>
        public ObservableCollection<AttendanceList> dt { get; set; }
        /// <summary>
        /// Holds the rebuilt items bound to lv; it stays null until a load succeeds, and Save walks
        /// it to build the upload.
        /// </summary>
        public ObservableCollection<AttendanceList> dt1 { get; set; }
        /// <summary>
        /// These values are kept only so Save can copy them into the lecture record.
        /// </summary>
        public string year;
        public string subject;
        public string division;

        public string start_time;
        public string End_time;
        public string Leave_Date;
        public string LEC_ID;
        public string DAILY_ACT;
        public string HW;
        /// <summary>
        /// Holds the remark label whose panel is open; tap1 sets it and OK_Click writes the remark
        /// back through its binding context.
        /// </summary>
        public Label plus;
        public Attendance_Tech(string yr1, string sub1, string div1, string Str_Time, string End_Tm, string Date, string lecture_id, string DailyAct, string Homework)
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            dt = new ObservableCollection<AttendanceList>();
            year = yr1;
            subject = sub1;
            division = div1;
            start_time = Str_Time;
            End_time = End_Tm;
            Leave_Date = Date;
            LEC_ID = lecture_id;
            DAILY_ACT = DailyAct;
            HW = Homework;
            // LoadAttendance is async void and is not awaited, so the constructor returns before
            // any data arrives.
            LoadAttendance(yr1, sub1, div1, Date);
        }
        public async void LoadAttendance(string yr1, string sub1, string div1, string Date)
        {
            var internetCheck = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

            if (internetCheck == "Connected")
            {
                try
                {
                    // The query is built by plain string joining, with the division, year, subject
                    // and date passed straight through.
                    var uri = new Uri(App.Server + "/School_API/api/attendance?divid=" + div1 + "&ayid=" + yr1 + "&subid=" + sub1 + "&date=" + Date);

                    using (var client = new HttpClient())
                    {
                        var results = await client.GetStringAsync(uri);
                        // This replaces the collection made in the constructor with the one read
                        // from the response.
                        dt = JsonConvert.DeserializeObject<ObservableCollection<AttendanceList>>(results);
                        dt1 = new ObservableCollection<AttendanceList>();
                        for (int i = 0; i < dt.Count; i++)
                        {
                            AttendanceList att = new AttendanceList();
                            AttendanceList att1 = dt.ElementAt(i);

                            att.name = att1.name;
                            // ID is the item's position in the list, so the first student gets 0.
                            att.ID = i;
                            att.rollno = att1.rollno;
                            att.studid = att1.studid;
                            att.remark = att1.remark;
                            att.from_date = att1.from_date;
                            att.to_date = att1.to_date;
                            att.reason = att1.reason;

                            // A student counts as present unless both a leave reason and a
                            // from-date are non-empty. A reason of "" gives green "P", while
                            // reason "sick" with from_date "01/02" gives red "A". A null reason
                            // does not equal "", so it also falls to absent when from_date is
                            // non-empty.
                            if (att1.reason == "" || att1.from_date == "")
                            {
                                att.ispresent = true;
                                att.clr = Color.FromHex("#00a65a");
                                att.Present_Text = "P";
                            }
                            else
                            {
                                att.ispresent = false;
                                att.clr = Color.FromHex("#dd4b39");
                                att.Present_Text = "A";
                            }
                            // Inserting at index i on a list that already has i items appends, so
                            // dt1 keeps the server order.
                            dt1.Insert(i, att);
                        }
                        // The spinner and its label are hidden and the main layout shown only
                        // after the list is bound.
                        lv.ItemsSource = dt1;
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        Main.IsVisible = true;
                    }
                }
                catch (Exception)
                {
                    // Any failure in the request, parsing or copying ends here, and the page
                    // closes without showing a list.
                    await DisplayAlert("Notification", "No Attendance", "OK");
                    Navigation.RemovePage(this);
                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                Navigation.RemovePage(this);
            }
        }

        void click(object sender, EventArgs e)
        {
            // The tapped button's binding context is the row's item, so the change reaches dt1.
            Button btn = (Button)sender;
            AttendanceList UserList = (AttendanceList)btn.BindingContext;

            // Only a button that is exactly red turns present. Any other color, green included,
            // turns absent.
            if (btn.BackgroundColor == Color.FromHex("dd4b39"))
            {
                btn.BackgroundColor = Color.FromHex("#00a65a");
                btn.Text = "P";
                UserList.ispresent = true;
            }
            else
            {
                btn.BackgroundColor = Color.FromHex("dd4b39");
                btn.Text = "A";
                UserList.ispresent = false;
            }


        }
        void tap1(object sender, EventArgs e)
        {
            // The list is dimmed and disabled and the Save area hidden while the remark panel is
            // open, so no other row can be edited.
            List_Stack.Opacity = 0.5;
            List_Stack.IsEnabled = false;
            lv.Opacity = 0.5;
            Save_Stack.IsVisible = false;
            plus = (Label)sender;
            AttendanceList UserList = (AttendanceList)plus.BindingContext;
            Stack_Remark.IsVisible = true;
            lv.IsEnabled = false;
            RollNo_Remark.Text = "Enter Remark For Roll No :" + UserList.rollno;
            // An existing remark fills the entry; otherwise the entry keeps its text, which
            // OK_Click and cancel_Click both clear.
            if (UserList.remark != "")
            {
                Entry_Remark.Text = UserList.remark;
            }

        }

        void OK_Click(object sender, EventArgs e)
        {
            // An empty entry closes the panel and leaves the row's remark and label as they were.
            if (Entry_Remark.Text == null || Entry_Remark.Text == "")
            {

                List_Stack.Opacity = 1;
                List_Stack.IsEnabled = true;
                lv.Opacity = 1;
                Save_Stack.IsVisible = true;
            }
            else
            {
                List_Stack.Opacity = 1;
                List_Stack.IsEnabled = true;
                lv.Opacity = 1;
                // "!" on the label marks a row that now has a remark.
                plus.Text = "!";
                AttendanceList UserList = (AttendanceList)plus.BindingContext;
                UserList.remark = Entry_Remark.Text;
                Entry_Remark.Text = "";
            }
            // Both branches end by hiding the panel and turning the list and Save area back on.
            Save_Stack.IsVisible = true;
            Stack_Remark.IsVisible = false;
            lv.IsEnabled = true;
        }
        void cancel_Click(object sender, EventArgs e)
        {
            // Typed text is thrown away, and the row keeps its earlier remark.
            Entry_Remark.Text = "";
            List_Stack.Opacity = 1;
            lv.Opacity = 1;
            Save_Stack.IsVisible = true;
            List_Stack.IsEnabled = true;
            Stack_Remark.IsVisible = false;
            lv.IsEnabled = true;
        }

        private async void Save(object sender, EventArgs e)
        {
            // The spinner shows before the connection check, so every branch below has to hide it
            // again.
            ActLbl.Text = "Please Wait While Uploading...";
            Main.IsVisible = false;
            ActLbl.IsVisible = true;
            Act.IsRunning = true;
            Act.IsVisible = true;

            var internetCheck = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

            if (internetCheck == "Connected")
            {
                // The login row is read by primary key 1, and its institute and user ids go into
                // the record.
                var data = _sqLiteConnection.Get<Student_login>(1);

                lectAttendanceDetail la = new lectAttendanceDetail();
                la.ayid = year;
                la.divid = division;
                la.end_time = End_time;
                la.instid = data.INS_ID;
                la.staffid = data.user_id;
                la.str_time = start_time;
                la.subjid = subject;
                // The record is sent with type "save", and logid and remark are sent as empty
                // strings.
                la.type = "save";
                la.logid = "";
                la.remark = "";
                la.userid = data.user_id;
                la.dailyActivity = DAILY_ACT;
                la.lectid = LEC_ID;
                la.homework = HW;

                int count = dt1.Count;
                List<studAttendanceDetail> studAttendanceResultList = new List<studAttendanceDetail>();
                for (int i = 0; i < count; i++)
                {
                    AttendanceList ui = new AttendanceList();
                    ui = dt1.ElementAt(i);
                    studAttendanceDetail ss = new studAttendanceDetail();

                    // A null remark is set to "" on the list item itself, so the upload never
                    // carries a null remark.
                    if (ui.remark == null || ui.remark == "")
                    {
                        ui.remark = "";
                    }

                    // attend_date and user_id go out empty for each student; the date is sent only
                    // with the load request.
                    ss.attend_date = "";
                    ss.ispresent = ui.ispresent;
                    ss.remark = ui.remark;
                    ss.studid = ui.studid;
                    ss.user_id = "";

                    studAttendanceResultList.Add(ss);
                }
                la.studAttendArray = studAttendanceResultList.ToArray();

                var uri = new Uri(App.Server + "/School_API/api/attendance/");

                var json = JsonConvert.SerializeObject(la);
                // The body is UTF-8 JSON sent with the media type "text/json".
                var content = new StringContent(json, System.Text.Encoding.UTF8, "text/json");

                var results = "";
                try
                {
                    using HttpClient httpClient = new HttpClient();
                    var response = await httpClient.PostAsync(uri, content);
                    results = await response.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                    // a request that fails is answered as a failed save below
                }
                // The save counts as done only when the body is exactly the JSON string "success",
                // quotes included; a failed request leaves results empty and falls to the error
                // branch.
                if (results == "\"success\"")
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;

                    await DisplayAlert("Notification", "Uploaded Successfully", "OK");
                    Navigation.RemovePage(this);
                }
                else
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "Error while Uploading Please Try Again", "OK");
                    // The page closes on error as well, so marks that were not uploaded are lost
                    // with it.
                    Navigation.RemovePage(this);
                }
            }
            else
            {
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await DisplayAlert("Notification", "No Internet", "OK");
                // Without a connection nothing is sent, and the page closes after the alert.
                Navigation.RemovePage(this);
            }

        }

    }
}
