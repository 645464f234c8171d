/*
 * Lets a teacher choose year, medium, class, subject and division from server lists, attach a
 * file, enter homework or daily activity text, and pass it all to Daily_Act_Add_Popup. The
 * constructor loads years and mediums. Picking a medium loads classes, and picking a class loads
 * subjects and divisions. Each picker's items are the names of its collection in the same order,
 * so a SelectedIndex also indexes the collection to find the id. The local SQLite login row with
 * key 1 supplies the institution and staff ids, and the chosen year id is written to SQLite under
 * ID 1.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelriLia.Classes.DATA.TeacherData.Attendance;
using TelriLia.interfaces;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Rg.Plugins.Popup.Extensions;
using XamarinForms.SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TelriLia.Teacher
{
    public partial class Daily_Act_Tech : ContentPage
    {
        /// <summary>
        /// Each of these collections is replaced wholesale by the deserialized server result. The
        /// matching picker is refilled from it in the same order, so SelectedIndex maps straight
        /// back to an element.
        /// </summary>
        public ObservableCollection<YEAR> dt_year { get; set; }
        public ObservableCollection<Medium> dt_medium { get; set; }
        public ObservableCollection<class_SubCourse> dt_class { get; set; }
        public ObservableCollection<subject> dt_Subj { get; set; }
        public ObservableCollection<Div> dt_div { get; set; }
        /// <summary>
        /// Set by Button_Clicked and passed on by Button_Clicked_1. It becomes "" when no file was
        /// chosen, while fileData stays null in that case.
        /// </summary>
        public string fileName;
        public byte[] fileData;
        /// <summary>
        /// Used to read the login row with key 1 and to store the selected year.
        /// </summary>
        readonly SQLiteConnection _sqLiteConnection;

        public Daily_Act_Tech()
        {
            InitializeComponent();
            // The connection is obtained before LoadYear and LoadMedium because both read
            // Student_login row 1.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            dt_year = new ObservableCollection<YEAR>();
            dt_medium =new ObservableCollection<Medium>();
            dt_class = new ObservableCollection<class_SubCourse>();
            dt_Subj = new ObservableCollection<subject>();
            dt_div = new ObservableCollection<Div>();
            // Both loaders are async void and not awaited, so the two requests overlap and the
            // pickers fill after the constructor returns.
            LoadYear();
            LoadMedium();


        }

        private void Year_Pick_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var ind = Year_Pick.SelectedIndex;
                // The picker position indexes dt_year directly, since the items were added from
                // dt_year in order.
                string ind_val = dt_year.ElementAt(ind).id;

                // A row is inserted when none with key 1 is found, so that the Update keyed on ID
                // 1 then overwrites it with the selected year id. Any exception here, including
                // one from the index lookup, is swallowed and nothing is stored.
                if (_sqLiteConnection.Find<Teacher_Daily_Ayid>(1) == null)
                _sqLiteConnection.Insert(new Teacher_Daily_Ayid()
                {
                    Ayid_sql = "hello"
                });
                _sqLiteConnection.Update(new Teacher_Daily_Ayid()
                {
                    ID = 1,
                    Ayid_sql = ind_val
                });
            }
            catch (Exception )
            {
               
            }
        }

        private async void LoadYear()
        {

            var state = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (state == "Connected")
            {
                try
                {

                    // Get throws when no login row 1 exists; the catch below turns that into the
                    // "No Data !!!." alert.
                    var data = _sqLiteConnection.Get<Student_login>(1);
                    // With INS_ID 7 this requests App.Server followed by
                    // "/School_API/api/master/7?ddID=year".
                    var url = new Uri(App.Server + "/School_API/api/master/" + data.INS_ID + "?ddID=year");

                    using (var client = new HttpClient())
                    {
                        dt_year = JsonConvert.DeserializeObject<ObservableCollection<YEAR>>(await client.GetStringAsync(url));
                        Year_Pick.Items.Clear();
                        foreach (YEAR yrr in dt_year)
                        {
                            Year_Pick.Items.Add(yrr.name);

                        }

                        // After the short delay, choosing index 0 raises
                        // Year_Pick_SelectedIndexChanged, which stores the first year's id.
                        await Task.Delay(100);

                        if (Year_Pick.Items.Count > -1)
                        {

                            Year_Pick.SelectedIndex = 0;
                        }

                    }
                    // The loading indicator is hidden and Main revealed only on this success path.
                    // After a failure the indicator stays visible behind the alert.
                    Act_Stack.IsVisible = false;
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    Main.IsVisible = true;
                    await Main.ScaleTo(1, App.AnimationSpeed, Easing.BounceIn);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    await DisplayAlert("Notification", "No Data !!!.", "OK");
                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
            }

        }
        private async void LoadMedium()
        {
            // The login row is read before the connectivity check and outside the try.
            var data = _sqLiteConnection.Get<Student_login>(1);

            var state = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (state == "Connected")
            {
                try
                {

                    var url = new Uri(App.Server + "/School_API/api/master/" + data.INS_ID + "?ddID=medium");

                    using (var client = new HttpClient())
                    {
                        // No medium is preselected, so classes load only once the user picks a
                        // medium.
                        dt_medium = JsonConvert.DeserializeObject<ObservableCollection<Medium>>(await client.GetStringAsync(url));
                        Medium_Pick.Items.Clear();
                        foreach (Medium yrr in dt_medium)
                        {
                            Medium_Pick.Items.Add(yrr.name);

                        }
                    }
                }
                catch (Exception )
                {

                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                // Without a connection the page removes itself from the navigation stack after the
                // alert.
                Navigation.RemovePage(this);

            }

        }
        private async void Medium_Pick_SelectedIndexChanged(object sender, EventArgs e)
        {
            var ind = Medium_Pick.SelectedIndex;
            var data = _sqLiteConnection.Get<Student_login>(1);
            // The medium's id becomes the path segment of the class request below.
            var medium = dt_medium.ElementAt(ind);
            var state = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (state == "Connected")
            {
                // Both the medium id and the staff user_id go into the request, so the class list
                // returned is specific to this staff member.
                var url = new Uri(App.Server + "/School_API/api/notice/" + medium.id + "?ddID=classStaff&staffid=" + data.user_id);
                using (var client = new HttpClient())
                {
                    try
                    {
                        string details = await client.GetStringAsync(url);
                        dt_class = JsonConvert.DeserializeObject<ObservableCollection<class_SubCourse>>(details);
                        Class_Pick.Items.Clear();
                        foreach (class_SubCourse yrr in dt_class)
                        {

                            Class_Pick.Items.Add(yrr.name);
                        }
                    }
                    catch (Exception )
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
        /// Class_Pick has index -1 when its items are cleared by a medium change, and the guard
        /// below skips any reload in that case.
        /// </summary>
        private async void Class_Pick_SelectedIndexChanged(object sender, EventArgs e)
        {
            var data = _sqLiteConnection.Get<Student_login>(1);
            var ind_inst = Class_Pick.SelectedIndex;
            if (ind_inst != -1)
            {
                LoadingPopupPage loadingPage = new LoadingPopupPage();
                // The loading popup is pushed here, and each branch below removes it before
                // alerting or finishing.
                await Navigation.PushPopupAsync(loadingPage, true);
                try
                {
                    // Subjects and divisions from the previous class are cleared first, so stale
                    // entries cannot be picked while the new lists load.
                    if (dt_div.Count > 0)
                    {
                        dt_div.Clear();
                    }
                    if (dt_Subj.Count > 0)
                    {
                        dt_Subj.Clear();
                    }
                    if (Subjects_Pick.Items.Count > 0)
                    {
                        Subjects_Pick.Items.Clear();
                    }
                    if (Div_Pick.Items.Count > 0)
                    {
                        Div_Pick.Items.Clear();
                    }

                }
                catch (Exception ex)
                {

                }
                // The same class id is used for both the subject request and the division request.
                var ins = dt_class.ElementAt(ind_inst);

                var state = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (state == "Connected")
                {
                    var url = new Uri(App.Server + "/School_API/api/notice/" + ins.id + "?ddID=subjStaff&staffid=" + data.user_id);
                    using (var client = new HttpClient())
                    {
                        try
                        {
                            string details = await client.GetStringAsync(url);
                            // Subjects are fetched first. A failure here only alerts, and the
                            // division request still runs.
                            dt_Subj = JsonConvert.DeserializeObject<ObservableCollection<subject>>(details);
                            Subjects_Pick.Items.Clear();
                            foreach (subject yrr in dt_Subj)
                            {
                                Subjects_Pick.Items.Add(yrr.name);

                            }
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("Notification", "No Data", "OK");
                        }
                    }

                    var url1 = new Uri(App.Server + "/School_API/api/notice/" + ins.id + "?ddID=divStaff&staffid=" + data.user_id);
                    using (var client = new HttpClient())
                    {
                        try
                        {
                            string details = await client.GetStringAsync(url1);
                            dt_div = JsonConvert.DeserializeObject<ObservableCollection<Div>>(details);
                            Div_Pick.Items.Clear();
                            foreach (Div yrr in dt_div)
                            {
                                Div_Pick.Items.Add(yrr.name);

                            }
                            // The popup is removed only after the division request, which is the
                            // last step of the success path.
                            await Navigation.RemovePopupPageAsync(loadingPage, true);
                        }
                        catch (Exception ex)
                        {
                            // The popup is removed before the alert so the alert is not hidden
                            // behind it.
                            await Navigation.RemovePopupPageAsync(loadingPage, true);

                            await DisplayAlert("Notification", "No Data", "OK");
                        }
                    }

                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage, true);

                    await DisplayAlert("Notification", "No Internet", "OK");
                    // As with mediums, losing the connection closes the whole page.
                    Navigation.RemovePage(this);
                }
            }
        }
        /// <summary>
        /// Stores the chosen file's bytes and name for the submit handler. Any exception is
        /// swallowed, and earlier values are kept unless they were already overwritten.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {

                if (Device.OS == TargetPlatform.Android)
                {

                    // On Android the bytes come from the media service stream, copied via load.
                    // The name comes from a separate img() call on the service.
                    fileData = load(await DependencyService.Get<IMediaService>().GetImageStreamAsync());
                    fileName = DependencyService.Get<IMediaService>().img();
                    FileName_Entry.Text = fileName;
                }
                else
                {
                    FileData pickfile = await CrossFilePicker.Current.PickFile();
                    // Elsewhere the plugin's FileData already carries the byte array and the file
                    // name.
                    fileData = pickfile.DataArray;
                    fileName = pickfile.FileName;
                    FileName_Entry.Text = fileName;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();

            }
        }
        /// <summary>
        /// Validates the selections, builds the date string and opens Daily_Act_Add_Popup with the
        /// ids, names, texts and file.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            var yr = Year_Pick.SelectedIndex;
            var sub = Subjects_Pick.SelectedIndex;
            var div = Div_Pick.SelectedIndex;
            var clas = Class_Pick.SelectedIndex;
            // Year, subject, division and class are all required. Medium is not checked, since it
            // only drives the class list.
            if (yr == -1 || sub == -1 || div == -1 || clas == -1)
            {
                await DisplayAlert("Notification", "Please Select All The Fields", "OK");
            }
            else
            {
                // The nested checks alert only when homework, daily activity and file are all
                // absent, so any one of the three is enough to continue.
                if (Hw.Text == null || Hw.Text == "")
                {
                    if (DA.Text == null || DA.Text == "")
                    {
                        if (fileData == null)
                        {
                            await DisplayAlert("Notification", "Please Enter any one Either Home Work or Daily Activity OR Choose Picture", "OK");
                            return;
                        }
                    }

                }
                // The month number is turned into a three-letter name. For example, day 5 of month
                // 3 gives "5-Mar-" followed by the four-digit year, and the day is not
                // zero-padded.
                var ind_month = Date_Pick.Date.Month;
                string mon = "";
                if (ind_month == 1)
                {
                    mon = "Jan";
                }
                else if (ind_month == 2)
                {
                    mon = "Feb";
                }
                else if (ind_month == 3)
                {
                    mon = "Mar";
                }
                else if (ind_month == 4)
                {
                    mon = "Apr";
                }
                else if (ind_month == 5)
                {
                    mon = "May";
                }
                else if (ind_month == 6)
                {
                    mon = "Jun";
                }
                else if (ind_month == 7)
                {
                    mon = "Jul";
                }
                else if (ind_month == 8)
                {
                    mon = "Aug";
                }
                else if (ind_month == 9)
                {
                    mon = "Sep";
                }
                else if (ind_month == 10)
                {
                    mon = "Oct";
                }
                else if (ind_month == 11)
                {
                    mon = "Nov";
                }
                else if (ind_month == 12)
                {
                    mon = "Dec";
                }
                var date_doa = Date_Pick.Date.Day + "-" + mon + "-" + Date_Pick.Date.Year;




                // Each index selects from the collection that filled its picker, giving the ids
                // and names sent on.
                var yid = dt_year.ElementAt(yr).id;
                var sid = dt_Subj.ElementAt(sub).id;
                var did = dt_div.ElementAt(div).id;
                var did_name = dt_div.ElementAt(div).name;
                var cltextname = dt_class.ElementAt(clas).name;
                string HwEntry;
                // A null Text becomes "", so the next page never receives null for homework or
                // activity.
                if(Hw.Text == null || Hw.Text=="")
                {
                    HwEntry = "";
                }
                else
                {
                    HwEntry = Hw.Text;
                }
                string DaEntry;
                if (DA.Text == null || DA.Text == "")
                {
                    DaEntry = "";
                }
                else
                {
                    DaEntry = DA.Text;
                }
                // An empty name is sent when no file was chosen, while fileData itself may still
                // be null.
                if(fileName == null)
                {
                    fileName = "";
                }
                

                // The page is pushed on the navigation stack rather than shown as a popup, and
                // this page stays beneath it.
                await Navigation.PushAsync(new Daily_Act_Add_Popup(did, date_doa, yid, sid, cltextname, HwEntry, DaEntry, fileData, did_name, fileName));
            }


        }
        /// <summary>
        /// Copies the stream from its current position to its end into a new array. The input
        /// stream is not disposed here.
        /// </summary>
        public byte[] load(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);

                return ms.ToArray();
            }
        }
    }
}
