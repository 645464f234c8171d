using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using TelriLia.Classes.DATA.TeacherData;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;

namespace TelriLia.Teacher
{
    public partial class Attendance_Update_Tech : PopupPage
    {
        readonly SQLite.SQLiteConnection _sqLiteConnection;
        public Attendance_Update dt { get; set; }
        private string Log_Id;
        public Label plus;

        public Attendance_Update_Tech(string log_id, string date, string lect_id)
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            Log_Id = log_id;
            LoadAttendance(log_id, date, lect_id);
        }

        public async void LoadAttendance(string log_id, string date, string lect_id)
        {
            var internetCheck = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

            if (internetCheck == "Connected")
            {
                try
                {
                    var uri = new Uri(App.Server + "/School_API/api/attendance?logid=" + log_id + "&lectid=" + lect_id + "&date=" + date);

                    using (var client = new HttpClient())
                    {
                        dt = JsonConvert.DeserializeObject<Attendance_Update>(await client.GetStringAsync(uri));
                        foreach (StudAttendArray item in dt.studAttendArray)
                        {
                            item.Present_Text = item.ispresent ? "P" : "A";
                            item.clr = item.ispresent ? Color.FromHex("#00a65a") : Color.FromHex("#dd4b39");
                            item.Remark_Text = item.remark == "" ? "+" : "!";
                        }
                        Lect_Lbl.Text = dt.subjname + " - " + dt.classname + " " + dt.divname + " : " + dt.str_time;
                        DA_Lbl.Text = "Daily Activity : " + dt.dailyActivity;
                        Hw_Lbl.Text = "Home Work : " + dt.homework;
                        lv.ItemsSource = dt.studAttendArray;
                        Act_Stack.IsVisible = false;
                        Main.IsVisible = true;
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("Notification", "No Attendance", "OK");
                    await Navigation.RemovePopupPageAsync(this, true);
                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                await Navigation.RemovePopupPageAsync(this, true);
            }
        }

        void click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            StudAttendArray UserList = (StudAttendArray)btn.BindingContext;

            if (UserList.ispresent)
            {
                btn.BackgroundColor = Color.FromHex("#dd4b39");
                btn.Text = "A";
                UserList.ispresent = false;
            }
            else
            {
                btn.BackgroundColor = Color.FromHex("#00a65a");
                btn.Text = "P";
                UserList.ispresent = true;
            }
        }

        void tap1(object sender, EventArgs e)
        {
            plus = (Label)sender;
            StudAttendArray UserList = (StudAttendArray)plus.BindingContext;
            RollNo_Remark.Text = "Enter Remark For Roll No :" + UserList.rollno;
            Entry_Remark.Text = UserList.remark;
            Stack_Remark.IsVisible = true;
        }

        void OK_Click(object sender, EventArgs e)
        {
            StudAttendArray UserList = (StudAttendArray)plus.BindingContext;
            UserList.remark = Entry_Remark.Text ?? "";
            plus.Text = UserList.remark == "" ? "+" : "!";
            Stack_Remark.IsVisible = false;
        }

        private async void Update(object sender, EventArgs e)
        {
            var internetCheck = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

            if (internetCheck == "Connected")
            {
                Main.IsVisible = false;
                ActLbl.Text = "Please Wait While Updating...";
                Act_Stack.IsVisible = true;

                var data = _sqLiteConnection.Get<Student_login>(1);

                Attendance_Update_POST la = new Attendance_Update_POST();
                la.ayid = "";
                la.divid = dt.divid;
                la.end_time = dt.end_time;
                la.instid = data.INS_ID;
                la.staffid = data.user_id;
                la.str_time = dt.str_time;
                la.subjid = dt.subjid;
                la.type = "update";
                la.logid = Log_Id;
                la.remark = "";
                la.userid = data.user_id;
                la.dailyActivity = dt.dailyActivity;
                la.lectid = dt.lectid;
                la.homework = dt.homework;
                la.studAttendArray = new List<StudAttendArray_Post>();
                foreach (StudAttendArray item in dt.studAttendArray)
                {
                    la.studAttendArray.Add(new StudAttendArray_Post { studid = item.studid, attend_date = "", ispresent = item.ispresent, remark = item.remark ?? "", user_id = "" });
                }

                var uri = new Uri(App.Server + "/School_API/api/attendance/");
                var json = JsonConvert.SerializeObject(la);

                var results = "";
                try
                {
                    using HttpClient httpClient = new HttpClient();
                    var response = await httpClient.PostAsync(uri, new StringContent(json, Encoding.UTF8, "text/json"));
                    results = await response.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                    // a request that fails is answered as a failed update below
                }
                if (results == "\"success\"")
                {
                    await DisplayAlert("Notification", "Updated Successfully", "OK");
                }
                else
                {
                    await DisplayAlert("Notification", "Error while Updating Please Try Again", "OK");
                }
                await Navigation.RemovePopupPageAsync(this, true);
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                await Navigation.RemovePopupPageAsync(this, true);
            }
        }
    }
}
