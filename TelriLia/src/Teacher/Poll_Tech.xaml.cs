/*
 * A Xamarin.Forms page where a teacher writes a poll question with up to five options and posts it
 * as JSON to the server's Poll endpoint. Choosing "Other" in the audience picker shows four
 * cascading pickers. Media are loaded for the stored institute id, choosing a medium loads its
 * classes, and choosing a class loads its subjects and divisions. Each dt_ collection keeps the
 * last downloaded list, so a picker's selected index can be mapped back to an item with an id.
 * Every network step checks connectivity first; when offline it alerts the user and leaves the
 * page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using TelriLia.Classes.DATA.TeacherData;
using TelriLia.Classes.DATA.TeacherData.Attendance;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;

namespace TelriLia.Teacher
{
    public partial class Poll_Tech : ContentPage
    {
        /// <summary>
        /// Obtained once through DependencyService; the page reads the Student_login row with
        /// primary key 1 for user_id and INS_ID.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        public ObservableCollection<Medium> dt_medium { get; set; }
        public ObservableCollection<class_SubCourse> dt_class { get; set; }
        public ObservableCollection<subject> dt_Subj { get; set; }
        public ObservableCollection<Div> dt_div { get; set; }
        public int increase = 2;
        public Poll_Tech()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            dt_medium = new ObservableCollection<Medium>();
            dt_class = new ObservableCollection<class_SubCourse>();
            dt_Subj = new ObservableCollection<subject>();
            dt_div = new ObservableCollection<Div>();
            // Only these two events are wired here; the medium and class handlers further down
            // take the standard sender/EventArgs signature.
            Pick.SelectedIndexChanged += Pick_SelectedIndexChanged;
            save_poll.Clicked += Save_poll_Clicked;
        }

        /// <summary>
        /// Checks connectivity and the audience selection, builds a Poll_Tech_Post from the form,
        /// posts it, and reads the reply body as text to decide between success and error.
        /// </summary>
        private async void Save_poll_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Each of these stays null when its picker has no selection, and null means "not
                // chosen" when other_id is built below.
                var medium = (string)null;
                var clas = (string)null;
                var div = (string)null;
                var sub = (string)null;
                // The form is hidden while the upload runs. The missing-selection, error and
                // success paths show it again, while the offline path replaces the app's main page
                // instead.
                ActLbl.Text = "Please Wait While Uploading...";
                MainSt.IsVisible = false;
                ActLbl.IsVisible = true;
                Act.IsRunning = true;
                Act.IsVisible = true;
                var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (status == "Connected")
                {

                    // An audience must be chosen; otherwise Pick.Items[Pick.SelectedIndex] below
                    // would index with -1.
                    if (Pick.SelectedIndex == -1)
                    {
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        MainSt.IsVisible = true;
                        await DisplayAlert("Notification", "Please select 'To send'", "Ok");
                        return;
                    }
                    if (Medium_Pick.SelectedIndex != -1)
                    {
                        medium = Medium_Pick.Items[Medium_Pick.SelectedIndex];
                    }
                    if (Class_Pick.SelectedIndex != -1)
                    {
                        clas = Class_Pick.Items[Class_Pick.SelectedIndex];
                    }
                    if (Div_Pick.SelectedIndex != -1)
                    {
                        div = Div_Pick.Items[Div_Pick.SelectedIndex];
                    }
                    if (Subjects_Pick.SelectedIndex != -1)
                    {
                        sub = Subjects_Pick.Items[Subjects_Pick.SelectedIndex];
                    }
                    String result;
                    // Get with key 1 throws when no such row exists, and that exception ends in
                    // the catch block at the bottom.
                    var SQL_StLogin = _sqLiteConnection.Get<Student_login>(1);
                    Poll_Tech_Post poll = new Poll_Tech_Post();
                    poll.poll_id = "";
                    poll.poll_question = Poll_que.Text;
                    poll.dmlType = "save";
                    poll.poll_access = Pick.Items[Pick.SelectedIndex];
                    poll.poll_answer = "";
                    poll.poll_type = "poll";
                    poll.user_id = SQL_StLogin.user_id;
                    // Non-empty options are joined with "|". For example, op1 "Yes", op2 empty and
                    // op3 "No" give "Yes|No". If op1 is empty and op2 is "A", the result starts
                    // with the separator: "|A".
                    if (op1.Text != null && op1.Text != "")
                    {
                        poll.poll_options = op1.Text;
                    }
                    if (op2.Text != null && op2.Text != "")
                    {
                        poll.poll_options += "|" + op2.Text;
                    }
                    if (op3.Text != null && op3.Text != "")
                    {
                        poll.poll_options += "|" + op3.Text;
                    }
                    if (op4.Text != null && op4.Text != "")
                    {
                        poll.poll_options += "|" + op4.Text;
                    }
                    if (op5.Text != null && op5.Text != "")
                    {
                        poll.poll_options += "|" + op5.Text;
                    }
                    // Each later non-null selection overwrites the earlier one, so subject wins
                    // over division, which wins over class, which wins over medium. When both
                    // division and subject are set, they are combined. For example, medium "M", no
                    // class, division "D" and subject "S" give "D,S". The values are picker
                    // display names, not ids.
                    if (poll.poll_access == "Other")
                    {
                        if (medium != null)
                        {
                            poll.other_id = medium;
                        }
                        if (clas != null)
                        {
                            poll.other_id = clas;
                        }
                        if (div != null)
                        {
                            poll.other_id = div;
                        }
                        if (sub != null)
                        {
                            poll.other_id = sub;
                        }
                        if (div != null && sub != null)
                        {
                            poll.other_id = div + "," + sub;
                        }
                    }
                    else
                    {
                        poll.other_id = "";
                    }

                    var uri = new Uri(App.Server + "/School_API/api/Poll/");

                    var json = JsonConvert.SerializeObject(poll);
                    using HttpClient httpClient = new HttpClient();
                    // The body is the serialized poll sent with content type "text/json". The HTTP
                    // status code is not inspected.
                    HttpResponseMessage response = await httpClient.PostAsync(uri,
                        new StringContent(json, Encoding.UTF8, "text/json"));
                    result = await response.Content.ReadAsStringAsync();
                    // Failure is recognised only by these two exact JSON string bodies. Any other
                    // reply is treated as success.
                    if (result == "\"error\"" || result == "\"An error has occurred\"")
                    {
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        await DisplayAlert("Notification", "Error while Uploading Please Try Again", "OK");
                        MainSt.IsVisible = true;

                    }
                    else
                    {
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        await DisplayAlert("Notification", "Uploaded Successfully", "OK");
                        // Only the question and option entries are cleared; the audience and
                        // filter picker selections stay as they were.
                        op1.Text = "";
                        op2.Text = "";
                        op3.Text = "";
                        op4.Text = "";
                        op5.Text = "";
                        Poll_que.Text = "";
                        MainSt.IsVisible = true;
                    }



                }else
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "No Internet", "OK");
                    // When offline, the root page is replaced with MainPage_Tech rather than
                    // showing the form again.
                    Application.Current.MainPage = new MainPage_Tech();
                }
            }
            catch (Exception E)
            {
                // Any exception from the database, serialization or network call gets the same
                // message, and the form is shown again.
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await DisplayAlert("Notification", "Error while Uploading Please Try Again", "OK");
                MainSt.IsVisible = true;
            }

        }

        /// <summary>
        /// Assumes Pick has a current selection, since it indexes Items with SelectedIndex
        /// directly.
        /// </summary>
        private void Pick_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Pick.Items[Pick.SelectedIndex] == "Other")
            {
                // LoadMedium is async void, so the four pickers become visible before the media
                // list arrives. Each selection of "Other" downloads the list again.
                LoadMedium();
                Medium_Pick.IsVisible = true;
                Class_Pick.IsVisible = true;
                Subjects_Pick.IsVisible = true;
                Div_Pick.IsVisible = true;
            }
            else
            {
                Medium_Pick.IsVisible = false;
                Class_Pick.IsVisible = false;
                Subjects_Pick.IsVisible = false;
                Div_Pick.IsVisible = false;
            }
        }

        /// <summary>
        /// Downloads the media for the logged-in institute and refills Medium_Pick. Any error is
        /// swallowed and the picker keeps its previous items.
        /// </summary>
        private async void LoadMedium()
        {
            var SQL_StLogin = _sqLiteConnection.Get<Student_login>(1);
            var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (status == "Connected")
            {
                try
                {
                    // Each lookup uses the pattern master/{parent id}?ddID={kind}. Here the parent
                    // is the institute; the class, subject and division lookups below pass the
                    // selected medium or class id.
                    var uri = new Uri(App.Server + "/School_API/api/master/" + SQL_StLogin.INS_ID + "?ddID=medium");
                    using (var client = new HttpClient())
                    {
                        var response = await client.GetStringAsync(uri);
                        // Replacing dt_medium and rebuilding the picker from it keeps picker index
                        // i pointing at dt_medium element i. Medium_Changed relies on this.
                        dt_medium =
                            JsonConvert.DeserializeObject
                                <ObservableCollection<Medium>>(response);
                        Medium_Pick.Items.Clear();
                        foreach (var m in dt_medium)
                        {
                            Medium_Pick.Items.Add(m.name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    //ignore
                }



            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                // When offline, this page is removed from the navigation stack.
                Navigation.RemovePage(this);
            }
        }

        /// <summary>
        /// Loads the classes for the selected medium into Class_Pick.
        /// </summary>
        private async void Medium_Changed(object sender, EventArgs e)
        {
            var mm = Medium_Pick.SelectedIndex;
            // SelectedIndex becomes -1 when the picker's items are cleared and refilled, so that
            // change is ignored here.
            if (mm == -1)
            {
                return;
            }
            // Maps the picker index back to the downloaded item to get its id. This works only
            // while dt_medium and the picker items are in the same order.
            var medium = dt_medium.ElementAt(mm);

            var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (status == "Connected")
            {

                var uri = new Uri(App.Server + "/School_API/api/master/" + medium.id + "?ddID=class");
                using (var client = new HttpClient())
                {
                    try
                    {
                        var response = await client.GetStringAsync(uri);
                        // Only the class list is replaced here; the subject and division pickers
                        // keep whatever an earlier class selection loaded.
                        dt_class = JsonConvert.DeserializeObject<ObservableCollection<class_SubCourse>>(response);
                        Class_Pick.Items.Clear();
                        foreach (var m in dt_class)
                        {
                            Class_Pick.Items.Add(m.name);
                        }

                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Notification", "No Data", "OK");
                    }
                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                Navigation.RemovePage(this);
            }
        }
        /// <summary>
        /// Loads the subjects and then the divisions for the selected class. Each request has its
        /// own try, so a failure in one still lets the other run.
        /// </summary>
        private async void Class_Changed(object sender, EventArgs e)
        {
            var cl = Class_Pick.SelectedIndex;
            if (cl != -1)
            {
                // Relies on dt_class and Class_Pick holding the same items in the same order, as
                // set in Medium_Changed.
                var SIC = dt_class.ElementAt(cl);
                var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (status == "Connected")
                {
                    var uri = new Uri(App.Server + "/School_API/api/master/" + SIC.id + "?ddID=subject");
                    using (var client = new HttpClient())
                    {
                        try
                        {
                            var response = await client.GetStringAsync(uri);
                            dt_Subj = JsonConvert.DeserializeObject<ObservableCollection<subject>>(response);
                            Subjects_Pick.Items.Clear();
                            foreach (var m in dt_Subj)
                            {
                                Subjects_Pick.Items.Add(m.name);
                            }
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("Notification", "No Data", "OK");
                        }
                    }
                    // The uri variable is reused for the second request with the same class id and
                    // kind "division".
                    uri = new Uri(App.Server + "/School_API/api/master/" + SIC.id + "?ddID=division");
                    using (var client = new HttpClient())
                    {
                        try
                        {
                            var response = await client.GetStringAsync(uri);
                            dt_div = JsonConvert.DeserializeObject<ObservableCollection<Div>>(response);
                            Div_Pick.Items.Clear();
                            foreach (var m in dt_div)
                            {
                                Div_Pick.Items.Add(m.name);
                            }
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("Notification", "No Data", "OK");
                        }
                    }
                }
                else
                {
                    // When offline, the alert is followed by removing this page, as in the medium
                    // handlers.
                    await DisplayAlert("Notification", "No Internet", "OK");
                    Navigation.RemovePage(this);
                }
            }
        }
    }
}
