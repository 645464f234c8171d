/*
 * Shows one homework and daily-activity record in a popup so a teacher can edit it or delete it.
 * The constructor stores the homework id, date and subject id, opens the local SQLite connection
 * and starts Load. Load reads the logged-in user from the Student_login row with key 1, fetches
 * the record from the server, fills the per-student list and the text fields, and then reveals the
 * Main panel. The entry handlers write each student's text back into its bound row, and the file
 * button keeps a picked file in fileName and fileData. The update handler builds a Post_Activity
 * from these values and posts it, while the delete handler posts a delete request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using TelriLia.Classes.DATA.TeacherData;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Rg.Plugins.Popup.Services;
using SQLite;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Extensions;

namespace TelriLia.Teacher
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Daily_activity_Edit_Popus_Tech : Rg.Plugins.Popup.Pages.PopupPage
	{
        /// <summary>
        /// Comes from the platform ISQLite service; each action uses it to read the Student_login
        /// row whose user_id is sent as the staff id.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Set only by Button_Clicked. While fileData stays null, the update sends an empty
        /// imagePath and a null databyte.
        /// </summary>
        public string fileName;
        public byte[] fileData;
        /// <summary>
        /// After Load succeeds, holds a copy of the fetched record's scalar fields.
        /// </summary>
        public ObservableCollection<Classes.DATA.TeacherData.Update_students_Activity> dt { get; set; }
        /// <summary>
        /// Per-student rows bound to lv; the update handler reads each row's studid and personal_hw
        /// from here.
        /// </summary>
        public ObservableCollection<Classes.DATA.TeacherData.StudHomeworkArrayedit> List_dt { get; set; }

        public ObservableCollection<Classes.DATA.TeacherData.Post_Activity> dt_Post { get; set; }


        /// <summary>
        /// HW_ID, DATE and SUB_ID come from the constructor. AYID is filled only by Load from the
        /// server response and is echoed back by the update.
        /// </summary>
        string HW_ID, DATE, SUB_ID, AYID;
        public Daily_activity_Edit_Popus_Tech(string hwid, string date, string sub_id)
        {
            InitializeComponent();
            HW_ID = hwid;
            DATE = date;
            SUB_ID = sub_id;
            // The collections must exist before Load runs, because Load clears dt before its first
            // await.
            this.dt = new ObservableCollection<Update_students_Activity>();
            this.List_dt = new ObservableCollection<StudHomeworkArrayedit>();
            this.dt_Post = new ObservableCollection<Post_Activity>();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            Load();
            // Resets the selection after each tap so rows don't stay highlighted.
            lv.ItemSelected += (sender, e) =>
            {
                ((ListView)sender).SelectedItem = null;
            };
        }
        /// <summary>
        /// Declared async void, so the constructor doesn't wait for it. Every failure is caught
        /// here and ends by closing the popup.
        /// </summary>
        public async void Load()
        {
            try
            {
                // Get throws if there is no row with key 1; the catch below then reports No Data.
                var data = _sqLiteConnection.Get<Student_login>(1);

                if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
                {
                    dt.Clear();
                    // The query string is built by concatenation, so hwid, date, staff id and
                    // subject id go in exactly as stored.
                    var Uri = new Uri(App.Server + "/School_API/api/homeworkEdit?hwid="+HW_ID+"&dated="+DATE+"&staff_id="+ data.user_id+"&subjid="+SUB_ID);
                    using (HttpClient client = new HttpClient())
                    {
                        
                        // If the response has no studHomeworkArrayedit array, the foreach below
                        // throws and the popup closes through the catch.
                        var homeworkDetails = JsonConvert.DeserializeObject<Update_students_Activity>(await client.GetStringAsync(Uri));
                        // The student array isn't copied into Details; it goes into List_dt
                        // instead.
                        var Details = new Update_students_Activity()
                        {
                            ayid = homeworkDetails.ayid,
                            class_name = homeworkDetails.class_name,
                            dailyActivity = homeworkDetails.dailyActivity,
                            databyte = homeworkDetails.databyte,
                            div_id = homeworkDetails.div_id,
                            div_name = homeworkDetails.div_name,
                            homework = homeworkDetails.homework,
                            homework_date = homeworkDetails.homework_date,
                            id = homeworkDetails.id,
                            imagePath = homeworkDetails.imagePath,
                            medium_name = homeworkDetails.medium_name,
                            staffid = homeworkDetails.staffid,
                            subjid = homeworkDetails.subjid,
                            subj_name = homeworkDetails.subj_name,
                            type = homeworkDetails.type,
                        };
                        foreach(var item in homeworkDetails.studHomeworkArrayedit)
                        {
                            // Each row starts with the tick image and is_To_send false.
                            // personal_hw is the value the entries edit.
                            var item_list = new StudHomeworkArrayedit()
                            {
                                personal_hw = item.personal_hw,
                                studid = item.studid,
                                stud_name = item.stud_name,
                                stud_roll_no = item.stud_roll_no,
                                imgsrc = "done_tick.png",
                                is_To_send = false,
                            };
                            // Rows are appended; at the start of Load only dt is cleared.
                            List_dt.Add(item_list);
                        }
                        // A null or empty imagePath hides the image area. Otherwise the URL joins
                        // the user id and the path, so user 7 with "a.jpg" gives
                        // ".../staff/homework/7_a.jpg".
                        if (homeworkDetails.imagePath == null || homeworkDetails.imagePath == "")
                        {
                            Img_Stack.IsVisible = false;
                        }
                        else
                        {
                            Img_To_disp.Source = App.Server + "/School_portal/staff/homework/" + data.user_id + "_" + homeworkDetails.imagePath;
                        }
                        dt.Add(Details);

                        Medium_txt.Text = homeworkDetails.medium_name;
                        Class_txt.Text = homeworkDetails.class_name;
                        Division_txt.Text = homeworkDetails.div_name;
                        Subject_txt.Text = homeworkDetails.subj_name;
                        HomeWork_txt.Text = homeworkDetails.homework;
                        Daily_Activity_txt.Text = homeworkDetails.dailyActivity;
                        // Kept so the update can send the academic-year id the server returned.
                        AYID = homeworkDetails.ayid;
                    }

                    // The list height is 95 per row, so 4 students give 380.
                    lv.HeightRequest = List_dt.Count * 95;
                    lv.ItemsSource = List_dt;
                    Act_Stack.IsVisible = false;
                    Main.IsVisible = true;
                    // Animates Main to full scale over App.AnimationSpeed once the data is in
                    // place.
                    await Main.ScaleTo(1, App.AnimationSpeed, Easing.BounceIn);

                }
                else
                {
                    // With no connection the popup shows an alert and closes without loading
                    // anything.
                    await DisplayAlert("Notification", "No Internet", "OK");
                    Act_Stack.IsVisible = false;
                    await this.Navigation.RemovePopupPageAsync(this);
                }
            }
            catch (Exception ex)
            {

                var Exw = ex.ToString();
                // Any failure, such as a missing login row, an HTTP error or bad JSON, gives the
                // same message.
                await DisplayAlert("Notification", "No Data !!!", "OK");
                Act_Stack.IsVisible = false;
                await this.Navigation.RemovePopupPageAsync(this);
            }
        }

        /// <summary>
        /// Runs when the user presses return. Together with the Unfocused handler, the edit is kept
        /// whether the user confirms or just leaves the field. The check passes whenever Text isn't
        /// null.
        /// </summary>
        private void Simple_Entry_Completed(object sender, EventArgs e)
        {
            Entry eas = (Entry)sender;
            Classes.DATA.TeacherData.StudHomeworkArrayedit Binding_Obj = (Classes.DATA.TeacherData.StudHomeworkArrayedit)eas.BindingContext;
            if (eas.Text != null || eas.Text == "")
            {
                Binding_Obj.personal_hw = eas.Text;
            }
        }

        /// <summary>
        /// Same copy as on completion, for when focus moves away without pressing return.
        /// </summary>
        private void Simple_Entry_Unfocused(object sender, FocusEventArgs e)
        {
            Entry eas = (Entry)sender;
            Classes.DATA.TeacherData.StudHomeworkArrayedit Binding_Obj = (Classes.DATA.TeacherData.StudHomeworkArrayedit)eas.BindingContext;
            if (eas.Text != null || eas.Text == "")
            {
                Binding_Obj.personal_hw = eas.Text;
            }
        }

        /// <summary>
        /// Stores the picked file's bytes and name for the next update and shows the name in
        /// FileName_Entry.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pickedFile = await CrossFilePicker.Current.PickFile();

                fileData = pickedFile.DataArray;

                fileName = pickedFile.FileName;
                FileName_Entry.Text = fileName;
               
            }
            catch (Exception)
            {

                
            }
        }

        private async void del_Click_Clicked(object sender, EventArgs e)
        {
            // Nothing is sent unless the user confirms with OK.
            var va = await DisplayAlert("Notification", "Do You Want To Delete ?", "OK", "Cancel");
            if (va == true)
            {
                try
                {
                    var data = _sqLiteConnection.Get<Student_login>(1);

                    if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
                    {
                        ActLbl.Text = "Please Wait While Deleting";
                        Main.IsVisible = false;
                        Act_Stack.IsVisible = true;
                        Act.IsRunning = true;
                        // The delete is chosen by type=delete in the query string, along with
                        // staffid and hwid.
                        var Uri = new Uri(App.Server + "/School_API/api/homeworkEdit?staffid=" + data.user_id + "&type=delete" + "&hwid=" + HW_ID + "");
                        dynamic item = new System.Dynamic.ExpandoObject();
                        var str = "";
                        // An ExpandoObject with no members serializes to "{}", so the request body
                        // is an empty JSON object.
                        str = JsonConvert.SerializeObject(item);
                        using HttpClient client = new HttpClient();
                        var response = await client.PostAsync(Uri, new StringContent(str, Encoding.UTF8, "application/json"));
                        var Result_Check = await response.Content.ReadAsStringAsync();                     
                        // Only a body that is exactly the JSON string "success", quotes included,
                        // counts as deleted; any other body shows the error alert.
                        if (Result_Check == "\"success\"")
                        {
                            await DisplayAlert("Notification", "Deleted Successfully!!", "OK");
                            Act_Stack.IsVisible = false;
                            await this.Navigation.RemovePopupPageAsync(this);
                        }
                        else
                        {
                            await DisplayAlert("Notification", "Error While Deleting Please Try Again!!", "OK");
                            Act_Stack.IsVisible = false;
                        }
                    }
                    else
                    {
                        // When offline, the popup stays open so the user can try again.
                        await DisplayAlert("Notification", "No Internet Please Try Again!!", "OK");
                        Act_Stack.IsVisible = false;
                    }
                }
                catch (Exception)
                {
                    // Any exception, including a failed connection during the post, closes the
                    // popup.
                    await DisplayAlert("Notification", "No Data !!!", "OK");
                    Act_Stack.IsVisible = false;
                    await this.Navigation.RemovePopupPageAsync(this);
                }
            }
        }

        /// <summary>
        /// Sends the whole record back with type "update", including every student's personal
        /// homework.
        /// </summary>
        private async void upd_Click_Clicked(object sender, EventArgs e)
        {
         
            try
            {
                var data = _sqLiteConnection.Get<Student_login>(1);

                if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
                {
                    Act_Stack.IsVisible = true;
                    ActLbl.Text = "Please Wait While Updating";
                    Main.IsVisible = false;
                    string result_post = null;

                    var post = new Classes.DATA.TeacherData.Post_Activity();
                    List<Classes.DATA.TeacherData.studHomeworkdetails> studHomeworkList = new List<studHomeworkdetails>();
                    // Copies List_dt into d, which the loop below reads by index.
                    ObservableCollection<Classes.DATA.TeacherData.StudHomeworkArrayedit> d = new ObservableCollection<StudHomeworkArrayedit>();
                    foreach (var item in this.List_dt)
                    {
                        d.Add(item);
                    }
                    var count1 = d.Count;
                    for (int i = 0; i < count1; i++)
                    {
                        var val = d.ElementAt(i);
                        var studHomework = new Classes.DATA.TeacherData.studHomeworkdetails();

                        studHomework.studid = val.studid;
                        // Null or empty personal_hw is sent as "", so the server always receives a
                        // string for each student.
                        if (val.personal_hw == null || val.personal_hw == "")
                        {
                            studHomework.personal_hw = "";
                        }
                        else
                        {
                            studHomework.personal_hw = val.personal_hw;

                        }
                        studHomeworkList.Add(studHomework);


                    }

                    post.ayid = AYID;
                    post.class_name = Class_txt.Text;
                    post.dailyActivity = Daily_Activity_txt.Text;
                    // Without a newly picked file, no bytes are sent and imagePath is empty.
                    if (fileData == null)
                    {
                        post.databyte = null;
                        post.imagePath = "";
                    }
                    else
                    {
                        post.imagePath = fileName;
                        post.databyte = fileData;
                    }
                    // div_id, subj_name and medium_name are sent empty. Class, division, homework
                    // and activity come from the on-screen text fields.
                    post.div_id = "";
                    post.div_name = Division_txt.Text;
                    post.homework = HomeWork_txt.Text;
                    post.homework_date = DATE;
                    // The record is identified by HW_ID with the DATE and SUB_ID the popup was
                    // opened with.
                    post.id = HW_ID;
                    post.staffid = data.user_id;
                    post.studHomeworkArray = studHomeworkList.ToArray();
                    post.subjid = SUB_ID;
                    post.subj_name = "";
                    post.type = "update";
                    post.medium_name = "";
                    dynamic details = new System.Dynamic.ExpandoObject();

                    var Uri = new Uri(App.Server + "/School_API/api/homeworkEdit/");
                    var post_details = JsonConvert.SerializeObject(post);

                    using HttpClient client = new HttpClient();
                    // The body is the serialized Post_Activity, sent as text/json to the
                    // homeworkEdit endpoint.
                    var response1 = await client.PostAsync(Uri, new StringContent(post_details, Encoding.UTF8, "text/json"));
                     result_post = await response1.Content.ReadAsStringAsync();


                    // A non-success status, or a body of "error" or "An error has occurred",
                    // counts as failure. Main is shown again so the user can retry, and success
                    // closes the popup.
                    if (!response1.IsSuccessStatusCode || result_post == "\"error\"" || result_post == "\"An error has occurred\"")
                    {
                        await DisplayAlert("Notification", "Error while Updating Please Try Again", "OK");
                        Act_Stack.IsVisible = false;
                        Main.IsVisible = true;
                    }
                    else
                    {
                        await DisplayAlert("Notification", "Updated Successfully", "OK");
                        await this.Navigation.RemovePopupPageAsync(this);
                    }

                }
                else
                {
                    // When offline, the update isn't attempted and the popup closes.
                    await DisplayAlert("Notification", "No Internet", "OK");
                    Act_Stack.IsVisible = false;
                    await this.Navigation.RemovePopupPageAsync(this);
                }
            }
            catch (Exception)
            {
                // An exception anywhere in building or sending the update shows No Data and closes
                // the popup.
                await DisplayAlert("Notification", "No Data !!!", "OK");
                Act_Stack.IsVisible = false;
                await this.Navigation.RemovePopupPageAsync(this);
            }
         
        }
    }
}
