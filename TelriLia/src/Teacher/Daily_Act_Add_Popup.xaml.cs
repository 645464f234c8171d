/*
 * Each time it appears, the page loads one division's per-student activity list for a subject and
 * date from the server and shows it in a list; on update it posts that list back with the homework
 * text, activity text and file bytes handed to the constructor. The constructor stores those
 * values in public fields that both handlers read. The appearing handler fills dt, which the
 * update handler turns into the studHomeworkArray of the saved post. Both handlers check
 * connectivity first and swap the busy panel and the main view around the network call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelriLia.Classes.DATA.TeacherData;
using Plugin.Connectivity;
using Newtonsoft.Json;

namespace TelriLia.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Daily_Act_Add_Popup : ContentPage
    {
        /// <summary>
        /// Comes from the platform ISQLite service; it is only read for the logged-in user row with
        /// key 1.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        public string DIV_ID;
        public string AYID;
        public string DATE;
        public string SUB_ID;
        public string CLASS_NAME;
        public string HOME;
        public string DAILY;
        public byte[] FILEDATA;
        public string DIV_NAME;
        public string FILENAME;

        /// <summary>
        /// Refilled on every appearing, bound to lv, and later read by the update handler to build
        /// the per-student entries.
        /// </summary>
        public ObservableCollection<Daily_Activity> dt { get; set; }
        public ObservableCollection<Post_Activity> dt_Post { get; set; }

        public Daily_Act_Add_Popup(string div_id, string dat, string ayid, string Sub_id, string class_name, string home, string daily, byte[] filedata,string div_name,string fileName)
        {
            InitializeComponent();
            dt = new ObservableCollection<Daily_Activity>();
            dt_Post = new ObservableCollection<Post_Activity>();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            DATE = dat;
            DIV_ID = div_id;
            AYID = ayid;
            SUB_ID = Sub_id;
            CLASS_NAME = class_name;
            HOME = home;
            DAILY = daily;
            FILEDATA = filedata;
            DIV_NAME = div_name;
            FILENAME = fileName;

            // Appearing fires each time the page is shown, so the list is fetched again on every
            // return to this page, not only once.
            Appearing += Daily_Act_Add_Popup_Appearing;

            // Clearing the selection straight away keeps rows from staying highlighted and lets
            // the same row be tapped again.
            lv.ItemSelected += (sender, e) => {
                var item = (ListView)sender;
                item.SelectedItem = null;
            };
        }

        private async void Upd_Click_Clicked(object sender, EventArgs e)
        {
            try
            {
                string status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection"; ;
                if (status == "Connected")
                {
                    // The busy panel replaces the main view until the post finishes; every failure
                    // path below restores Main so the user can retry.
                    Act_Stack.IsVisible = true;
                    ActLbl.Text = "Please Wait While Updating";
                    Act.IsRunning = true;
                    Act.IsVisible = true;
                    Main.IsVisible = false;
                    // Get throws if the local table has no row with key 1; the catch below then
                    // shows the generic alert.
                    var userDetails = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);
                    string data = null;
                    Post_Activity post = new Post_Activity();
                    List<studHomeworkdetails> stud = new List<studHomeworkdetails>();



                    // The loop works on a copy of dt, read by index.
                    ObservableCollection<Daily_Activity> dtn = new ObservableCollection<Daily_Activity>();
                    foreach (Daily_Activity item in dt)
                    {
                        dtn.Add(item);
                    }
                    int n = dtn.Count;
                    for (int a = 0; a < n; a++)
                    {

                        Daily_Activity vm = dtn.ElementAt(a);
                        studHomeworkdetails s = new studHomeworkdetails();
                        s.studid = vm.studid;
                        // A null or empty remark is sent as an empty string, so each student's
                        // personal_hw is never null in the JSON; a remark of "Read ch. 2" is
                        // passed through unchanged.
                        if (vm.remark == null || vm.remark == "")
                        {
                            s.personal_hw = "";
                        }
                        else
                        {
                            s.personal_hw = vm.remark;
                        }

                        stud.Add(s);
                    }

                    post.ayid = AYID;
                    post.class_name = CLASS_NAME;
                    post.dailyActivity = DAILY;
                    post.databyte = FILEDATA;
                    post.div_id = DIV_ID;
                    post.div_name = DIV_NAME;
                    post.homework = HOME;
                    post.homework_date = DATE;
                    // The id is sent empty and type as save; the subject and medium names are
                    // blank strings rather than null.
                    post.id = "";
                    post.imagePath = FILENAME;
                    post.staffid = userDetails.user_id;
                    post.studHomeworkArray = stud.ToArray();
                    post.subjid = SUB_ID;
                    post.subj_name = "";
                    post.type = "save";
                    post.medium_name = "";


                    // The using declaration disposes the client when the enclosing block ends,
                    // after the response has been read.
                    using var client = new HttpClient();
                    var uri = new Uri(App.Server + "/School_API/api/homework/");

                    var json = JsonConvert.SerializeObject(post);

                    // The body is the serialized post in UTF-8, labelled with the media type
                    // text/json.
                    var st = new StringContent(json, Encoding.UTF8, "text/json");
                    var response = await client.PostAsync(uri, st);
                    data = await response.Content.ReadAsStringAsync();

                    // Failure means a non-success status or a body that is exactly the JSON string
                    // "error" or "An error has occurred", quotes included, because the raw body is
                    // compared.
                    if (!response.IsSuccessStatusCode || data == "\"error\"" || data == "\"An error has occurred\"")
                    {
                        await this.DisplayAlert("Notification", "Error while Updating Please Try Again", "OK");
                        Act_Stack.IsVisible = false;
                        Main.IsVisible = true;
                        return;
                    }

                    await this.DisplayAlert("Notification", "Updated Successfully", "OK");
                    // On success the whole MainPage is replaced, so this page and its navigation
                    // stack are discarded.
                    Application.Current.MainPage = new MainPage_Tech();

                }
                else
                {
                    await this.DisplayAlert("Notification", "No Internet", "OK");
                    Act_Stack.IsVisible = false;
                    Main.IsVisible = true;
                }
            }
            catch (Exception)
            {
                // Any exception lands here, whether from SQLite, serialization or the network, and
                // gets the same alert before the view is restored.
                await this.DisplayAlert("Notification", "No Data !!!", "OK");
                Act_Stack.IsVisible = false;
                Main.IsVisible = true;
            }


        }


        private async void Daily_Act_Add_Popup_Appearing(object sender, EventArgs e)
        {
            try
            {
                string status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection"; ;
                if (status == "Connected")
                {
                    // Clearing dt and detaching ItemsSource first keeps stale rows from showing
                    // while the new list loads.
                    dt.Clear();
                    lv.ItemsSource = null;
                    var userDetails = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);
                    // The query passes division, academic year, subject and date exactly as the
                    // constructor received them.
                    Uri uri = new Uri(App.Server + "/School_API/api/homework?divid=" + DIV_ID + "&ayid=" + AYID + "&subid=" + SUB_ID + "&date=" + DATE + "");

                    using (HttpClient client = new HttpClient())
                    {
                        // GetStringAsync throws on a non-success status, which routes to the catch
                        // that closes the page.
                        var json1 = await client.GetStringAsync(uri);
                        
                        // Each record is copied into a fresh Daily_Activity with the tick image
                        // and is_To_send set to true.
                        foreach (Daily_Activity d in JsonConvert.DeserializeObject<Daily_Activity[]>(json1))
                        {
                            Daily_Activity vm = new Daily_Activity();
                            vm.from_date = d.from_date;
                            vm.imgsrc = "done_tick.png";
                            vm.name = d.name;
                            vm.reason = d.reason;
                            vm.remark = d.remark;
                            vm.rollno = d.rollno;
                            vm.studid = d.studid;
                            vm.to_date = d.to_date;
                            vm.is_To_send = true;
                            dt.Add(vm);
                        }
                    }
                    lv.ItemsSource = dt;

                    Act_Stack.IsVisible = false;
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    Main.IsVisible = true;
                    // This animates the main view to full scale, taking App.AnimationSpeed
                    // milliseconds with a bounce easing.
                    await Main.ScaleTo(1, App.AnimationSpeed, Easing.BounceIn);

                }
                else
                {
                    await this.DisplayAlert("Notification", "No Internet", "OK");
                    Act_Stack.IsVisible = false;
                    // With no connection the page removes itself from the navigation stack after
                    // the alert, so the user never sees an empty list.
                    Navigation.RemovePage(this);
                }
            }
            catch (Exception)
            {
                await this.DisplayAlert("Notification", "No Data !!!", "OK");
                Act_Stack.IsVisible = false;
                Navigation.RemovePage(this);
            }
        }


      
    }
    }
