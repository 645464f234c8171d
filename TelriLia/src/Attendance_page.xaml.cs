using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelriLia.Classes.DATA.RFID_Attendance;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using XamForms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;

namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Attendance_page : ContentPage
    {
        public ObservableCollection<RootObject> GetData { get; set; }
        public ObservableCollection<Student_Holidays243> sql_holiday { get; set; }
        public ObservableCollection<Student_Attendance> sql_student_attendance { get; set; }
        SQLiteConnection _sqLiteConnection;
        int p = 0, a = 0, h = 0;
        public Attendance_page()
        {
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            var schemaExists1 = _sqLiteConnection.GetTableInfo("Student_Attendance").Any();
            if (!schemaExists1)
            {
                _sqLiteConnection.CreateTable<Student_Attendance>();
            }
            var schemaExists2 = _sqLiteConnection.GetTableInfo("Student_Holidays243").Any();
            if (!schemaExists2)
            {
                _sqLiteConnection.CreateTable<Student_Holidays243>();
            }
            GetData = new ObservableCollection<RootObject>();
            sql_holiday = new ObservableCollection<Student_Holidays243>();
            sql_student_attendance = new ObservableCollection<Student_Attendance>();
            InitializeComponent();
        }

        private async void Sel_Date(object sender, EventArgs e)
        {
            DateTime? d1 = Cal.SelectedDate;
            string cur_date2 = d1.Value.Year + "-" + d1.Value.Month + "-" + d1.Value.Day;
            var popup = new selDATE(cur_date2);
            if (popup.month.Count != 0)
                await Navigation.PushPopupAsync(popup);
        }

        public async Task data()
        {
            Cal.SelectedDate = null;
            var between = new List<SpecialDate>();
            try
        {
            //Calendar month and page title
            Student_login uid = _sqLiteConnection.Get<Student_login>(1);
            int cur_day = DateTime.Now.Day;
            int cur_month = DateTime.Now.Month;
            int cur_year = DateTime.Now.Year;
            string day1 = cur_year + "-" + cur_month + "-" + cur_day;
            string day2 = cur_day + "-" + cur_month + "-" + cur_year;
            string titleTxt = Cal.TitleLabel.Text;
            string word = titleTxt.Substring(0, 3);
            int whichYear = Convert.ToInt32(titleTxt.Substring(4));
            int whichMonth = 0;

                if (word == "Jan") { whichMonth = 1; }
            else if (word == "Feb") { whichMonth = 2; }
            else if (word == "Mar") { whichMonth = 3; }
            else if (word == "Apr") { whichMonth = 4; }
            else if (word == "May") { whichMonth = 5; }
            else if (word == "Jun") { whichMonth = 6; }
            else if (word == "Jul") { whichMonth = 7; }
            else if (word == "Aug") { whichMonth = 8; }
            else if (word == "Sep") { whichMonth = 9; }
            else if (word == "Oct") { whichMonth = 10; }
            else if (word == "Nov") { whichMonth = 11; }
            else if (word == "Dec") { whichMonth = 12; }

                    DateTime dt = new DateTime(whichYear, whichMonth, 1);
            DateTime firstDay = dt;
            DateTime lastDay = dt.AddMonths(1).AddDays(-1);
            int fDay = firstDay.Day;
            int lDay = lastDay.Day;
            var monthName = Cal.TitleLabel;
            //Clear Calendar 

            between.Clear();
            Cal.SpecialDates = between;
            Cal.SpecialDates = null;



                for (int i = fDay; i <= lDay; i++)
            {
                string cur_date = whichYear + "-" + whichMonth + "-" + i;
                DateTime dt1 = Convert.ToDateTime(cur_date);
                DateTime dt2 = Convert.ToDateTime(day1);
                var attdnc_query = _sqLiteConnection.Table<Student_Attendance>().ToList();
                var holiday_query = _sqLiteConnection.Table<Student_Holidays243>().ToList();

                if (attdnc_query.Where(c => (c.year + "-" + c.month + "-" + c.day) == cur_date && c.user_id == uid.user_id).Select(c => c.ID).Any())
                {
                    between.Add(new SpecialDate(Convert.ToDateTime(cur_date))
                    {
                        BackgroundColor = Color.FromHex("#00a65a"),
                        TextColor = Color.White,
                        Selectable = false
                    });
                    p++;
                }
                else if (holiday_query.Where(c => (c.year + "-" + c.month + "-" + c.day) == cur_date && c.user_id == uid.user_id).Select(c => c.ID).Any())
                {
                    between.Add(new SpecialDate(Convert.ToDateTime(cur_date))
                    {
                        BackgroundColor = Color.FromHex("#00c0ef"),
                        TextColor = Color.White,
                        Selectable = true
                    });
                    h++;
                }
                else if (dt1 <= dt2)
                {
                    between.Add(new SpecialDate(Convert.ToDateTime(cur_date))
                    {
                        BackgroundColor = Color.FromHex("#dd4b39"),
                        TextColor = Color.White,
                        Selectable = false
                    });
                    a++;
                }
                Cal.SpecialDates = between;
            }
        }
            catch
            (Exception ex)
            {
                Cal.SpecialDates = between;
            }
        }
        private string getMonthName(string mntID)
        {
            string mnth = "";
            if (mntID == "1")
            {
                mnth = "Jan";
            }
            else if (mntID == "2")
            {
                mnth = "Feb";
            }
            else if (mntID == "3")
            {
                mnth = "Mar";
            }
            else if (mntID == "4")
            {
                mnth = "Apr";
            }
            else if (mntID == "5")
            {
                mnth = "May";
            }
            else if (mntID == "6")
            {
                mnth = "Jun";
            }
            else if (mntID == "7")
            {
                mnth = "Jul";
            }
            else if (mntID == "8")
            {
                mnth = "Aug";
            }
            else if (mntID == "9")
            {
                mnth = "Sep";
            }
            else if (mntID == "10")
            {
                mnth = "Oct";
            }
            else if (mntID == "11")
            {
                mnth = "Nov";
            }
            else if (mntID == "12")
            {
                mnth = "Dec";
            }
            return mnth;
        }


        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            p = 0; a = 0; h = 0;
            string message = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

            if (message == "Connected")
            {
                try
                {
                    Student_login uid = _sqLiteConnection.Get<Student_login>(1);
                    var url2 = new Uri(App.Server + "/School_API/api/attendance/getRfidAttend?studid=" + uid.user_id);

                    using (HttpClient client1 = new HttpClient())
                    {
                        var result1 = await client1.GetStringAsync(url2);

                        if (result1 == null)
                        {
                            await DisplayAlert("Notification", "No Attendance", "OK");
                            Navigation.RemovePage(this);
                        }

                        else
                        {
                            var items = JsonConvert.DeserializeObject<RootObject>(result1);

                                GetData.Clear(); sql_student_attendance.Clear(); sql_holiday.Clear();
                                GetData.Add(items);

                                foreach (var item in GetData)
                                {
                                    foreach (var item2 in item.attendance)
                                    {
                                    Student_Attendance a = new Student_Attendance();
                                    a.day = item2.day;
                                    a.in_time = item2.in_time;
                                    a.is_present = item2.is_present;
                                    a.month = item2.month;
                                    a.out_time = item2.out_time;
                                    a.year = item2.year;
                                    a.user_id = uid.user_id;
                                    a.stud_id = item2.stud_id;
                                    sql_student_attendance.Add(a);
                                    }
                                    foreach (var item2 in item.holiday)
                                    {
                                    Student_Holidays243 h = new Student_Holidays243();
                                    h.holiday_date = item2.holiday_date;
                                    h.holiday_name = item2.holiday_name;
                                    h.day = item2.day;
                                    h.month = item2.month;
                                    h.year = item2.year;
                                    h.user_id = uid.user_id;
                                    sql_holiday.Add(h);
                                    }
                                }

                            _sqLiteConnection.DropTable<Student_Attendance>();
                            _sqLiteConnection.CreateTable<Student_Attendance>();

                            _sqLiteConnection.InsertAll(sql_student_attendance, true);

                            _sqLiteConnection.DropTable<Student_Holidays243>();
                            _sqLiteConnection.CreateTable<Student_Holidays243>();

                            _sqLiteConnection.InsertAll(sql_holiday, true);

                        }
                     
                       
                    }
                    await data();

                    await Navigation.RemovePopupPageAsync(loadingPage);
                    present.Text = p.ToString();
                    absent.Text = a.ToString();
                    holiday.Text = h.ToString();
                    Main.IsVisible = true;
                }
                catch (Exception t)
                {
                    await DisplayAlert("Notification", "No Attendance", "OK");
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    Navigation.RemovePage(this);
                }
            }
            else
            {
                try
                {
                    await DisplayAlert("No Internet Connection", "To Update Attendance Please Connect To Internet", "OK");
                    await data();

                    present.Text = p.ToString();
                    absent.Text = a.ToString();
                    holiday.Text = h.ToString();
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    Main.IsVisible = true;
                }
                catch (Exception t)
                {

                    await DisplayAlert("Notification", "No Internet", "OK");
                    await Navigation.RemovePopupPageAsync(loadingPage);
                }
   
            }

        }

        private async void leftClick(object sender, EventArgs e)
        {
            p = 0; a = 0; h = 0;
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            Cal.SelectedDate = null;
            Cal.SpecialDates = null;
            var first = Cal.TitleLeftArrow;
            await Task.Delay(2000);
            data();
            present.Text = p.ToString();
            absent.Text = a.ToString();
            holiday.Text = h.ToString();
            await Navigation.RemovePopupPageAsync(loadingPage);
        }
        private async void rightClick(object sender, EventArgs e)
        {

            p = 0; a = 0; h = 0;
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            Cal.SelectedDate = null;
            Cal.SpecialDates = null;
            await Task.Delay(2000);
            data();
            present.Text = p.ToString();
            absent.Text = a.ToString();
            holiday.Text = h.ToString();
            await Navigation.RemovePopupPageAsync(loadingPage);
        }
    }
}
