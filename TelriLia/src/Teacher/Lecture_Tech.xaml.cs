using TelriLia.Classes.DATA.TeacherData.Attendance;
using Newtonsoft.Json;
using Plugin.Connectivity;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using XamarinForms.SQLite.SQLite;

namespace TelriLia.Teacher
{
    public partial class Lecture_Tech : ContentPage
    {
        private readonly SQLiteConnection _sqLiteConnection;
        public ObservableCollection<YEAR> dt_year { get; set; }

        public Lecture_Tech()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            dt_year = new ObservableCollection<YEAR>();
            ListView1.ItemSelected += ListView1_ItemSelected;
            LoadYear();
        }

        private async void LoadYear()
        {
            try
            {
                var data = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);
                var uri = new Uri(App.Server + "/School_API/api/master/" + data.INS_ID + "?ddID=year");
                using (var client = new HttpClient())
                {
                    dt_year = JsonConvert.DeserializeObject<ObservableCollection<YEAR>>(await client.GetStringAsync(uri));
                    foreach (var item in dt_year)
                    {
                        Year_Pick.Items.Add(item.name);
                    }
                    Year_Pick.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Notification", "No Data !!!.", "OK");
            }
        }

        private async void Get_Lecture(object sender, EventArgs e)
        {
            string internet = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (internet == "Connected")
            {
                try
                {
                    var data = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);
                    string date_push = Date_Pick.Date.Year + "-" + Date_Pick.Date.Month + "-" + Date_Pick.Date.Day;
                    var uri = new Uri(App.Server + "/School_API/api/attendance/getLecture?staffid=" + data.user_id + "&date=" + date_push);
                    using (var client = new HttpClient())
                    {
                        ListView1.ItemsSource = JsonConvert.DeserializeObject<ObservableCollection<getLecture>>(await client.GetStringAsync(uri));
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("Notification", "No Lecture", "OK");
                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
            }
        }

        private async void ListView1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var lect = e.SelectedItem as getLecture;
            if (lect == null || Year_Pick.SelectedIndex == -1)
                return;
            ListView1.SelectedItem = null;
            string date_push = Date_Pick.Date.Year + "-" + Date_Pick.Date.Month + "-" + Date_Pick.Date.Day;
            await Navigation.PushAsync(new Attendance_Tech(dt_year.ElementAt(Year_Pick.SelectedIndex).id, lect.subject_id, lect.div_id, lect.str_time, lect.end_time, date_push, lect.lect_id, DA.Text, Hw.Text));
        }
    }
}
