using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using TelriLia.Classes.DATA.TeacherData.Notice;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Xamarin.Forms;
using XamarinForms.SQLite;

namespace TelriLia.Teacher
{
    public partial class Notice_Send_Tech : ContentPage
    {
        public ObservableCollection<Medium> dt_medium { get; set; }
        public ObservableCollection<class_SubCourse> dt_class { get; set; }
        public ObservableCollection<Div> dt_div { get; set; }
        readonly SQLiteConnection _sqLiteConnection;

        public Notice_Send_Tech()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            dt_medium = new ObservableCollection<Medium>();
            dt_class = new ObservableCollection<class_SubCourse>();
            dt_div = new ObservableCollection<Div>();
        }

        private async void Notice_Send_OnAppearing(object sender, EventArgs e)
        {
            if (dt_medium.Any() || !CrossConnectivity.Current.IsConnected)
            {
                return;
            }
            try
            {
                var data = _sqLiteConnection.Get<Student_login>(1);
                var url = new Uri(App.Server + "/School_API/api/master/" + data.INS_ID + "?ddID=medium");
                using (var client = new HttpClient())
                {
                    dt_medium = JsonConvert.DeserializeObject<ObservableCollection<Medium>>(await client.GetStringAsync(url));
                    Medium_Pick.Items.Clear();
                    foreach (Medium yrr in dt_medium)
                    {
                        Medium_Pick.Items.Add(yrr.name);
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Notification", "No Data", "OK");
            }
        }

        private async void Medium_Pick_SelectedIndexChanged(object sender, EventArgs e)
        {
            var data = _sqLiteConnection.Get<Student_login>(1);
            var url = new Uri(App.Server + "/School_API/api/notice/" + dt_medium.ElementAt(Medium_Pick.SelectedIndex).id + "?ddID=classStaff&staffid=" + data.user_id);
            try
            {
                using (var client = new HttpClient())
                {
                    dt_class = JsonConvert.DeserializeObject<ObservableCollection<class_SubCourse>>(await client.GetStringAsync(url));
                    Class_Pick.Items.Clear();
                    Div_Pick.Items.Clear();
                    foreach (class_SubCourse yrr in dt_class)
                    {
                        Class_Pick.Items.Add(yrr.name);
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Notification", "No Data", "OK");
            }
        }

        private async void Class_Pick_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Class_Pick.SelectedIndex == -1)
            {
                return;
            }
            var data = _sqLiteConnection.Get<Student_login>(1);
            var url = new Uri(App.Server + "/School_API/api/notice/" + dt_class.ElementAt(Class_Pick.SelectedIndex).id + "?ddID=divStaff&staffid=" + data.user_id);
            try
            {
                using (var client = new HttpClient())
                {
                    dt_div = JsonConvert.DeserializeObject<ObservableCollection<Div>>(await client.GetStringAsync(url));
                    Div_Pick.Items.Clear();
                    foreach (Div yrr in dt_div)
                    {
                        Div_Pick.Items.Add(yrr.name);
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Notification", "No Data", "OK");
            }
        }

        private async void Pick_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new Notice_Student_List_Tech_Popup(Search_Entry.Text ?? ""));
        }

        private async void Sent_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new NoticeView_Tech("notice", "sent"));
        }

        private async void Send_Clicked(object sender, EventArgs e)
        {
            var students = _sqLiteConnection.Table<Sql_Notice_Student_list>().ToList();
            if (string.IsNullOrEmpty(Title_Entry.Text) || (!students.Any() && Class_Pick.SelectedIndex == -1))
            {
                await DisplayAlert("Notification", "Please Select A Class Or Students And Enter The Title", "OK");
                return;
            }
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                return;
            }
            try
            {
                var data = _sqLiteConnection.Get<Student_login>(1);
                PostNotice dObj = new PostNotice
                {
                    staffid = data.user_id,
                    dmltype = "save",
                    noticetype = "Notice",
                    noticetitle = Title_Entry.Text,
                    noticetext = Text_Editor.Text ?? "",
                    noticelink = Link_Entry.Text ?? "",
                    studid = string.Join(",", students.Select(c => c.Student_id)),
                    mediumid = Medium_Pick.SelectedIndex == -1 ? "" : dt_medium.ElementAt(Medium_Pick.SelectedIndex).id,
                    classid = Class_Pick.SelectedIndex == -1 ? "" : dt_class.ElementAt(Class_Pick.SelectedIndex).id,
                    divid = Div_Pick.SelectedIndex == -1 ? "" : dt_div.ElementAt(Div_Pick.SelectedIndex).id
                };
                var content = new StringContent(JsonConvert.SerializeObject(dObj), Encoding.UTF8, "text/json");
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(new Uri(App.Server + "/Quasarex_API/api/notice/"), content);
                    if (!response.IsSuccessStatusCode || await response.Content.ReadAsStringAsync() == "\"error\"")
                    {
                        await DisplayAlert("Notification", "Error while Uploading Please Try Again", "OK");
                        return;
                    }
                }
                _sqLiteConnection.DeleteAll<Sql_Notice_Student_list>();
                Title_Entry.Text = "";
                Text_Editor.Text = "";
                Link_Entry.Text = "";
                await DisplayAlert("Notification", "Notice Sent Successfully", "OK");
            }
            catch (Exception)
            {
                await DisplayAlert("Notification", "Error while Uploading Please Try Again", "OK");
            }
        }
    }
}
