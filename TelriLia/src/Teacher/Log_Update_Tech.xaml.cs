/*
 * Popup for one staff log entry, identified by the ID passed to the constructor. The load handler
 * fetches the entry from the school API and fills the start time, end time and remark fields. The
 * delete and update handlers post a Log object back to the same staffLog endpoint. Each request
 * first checks connectivity and reads the signed-in user's ID from the local SQLite row with key
 * 1. The activity stack shows while a request runs, and after delete or update the popup closes
 * whatever the outcome.
 */
using System;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Net.Http;
using System.Text;
using TelriLia.Classes.DATA.TeacherData.Attendance;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using XamarinForms.SQLite;

namespace TelriLia.Teacher
{
    public partial class Log_Update_Tech : PopupPage
    {
        /// <summary>
        /// Starts empty and is replaced wholesale by the deserialized server result in
        /// Log_Appering.
        /// </summary>
        public ObservableCollection<Log> dt { get; set; }

        readonly SQLite.SQLiteConnection _sqLiteConnection;


        /// <summary>
        /// Sent as logid on the GET and as log_id in the delete and update bodies.
        /// </summary>
        private string Log_Id;

        public Log_Update_Tech(string ID)
        {
            InitializeComponent();

            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();

            dt = new ObservableCollection<Log>();

            Log_Id = ID;
        }

        /// <summary>
        /// Any exception from the local read, the request or the JSON parsing ends in the "No Data"
        /// alert, and in that case the form is never revealed.
        /// </summary>
        public async void Log_Appering(object sender, EventArgs e)
        {
            var CrossConnection = (CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection");

            if (CrossConnection == "Connected")
            {
                try
                {
                    // The row with primary key 1 holds the signed-in user; its user_id is sent as
                    // staff_id.
                    Student_login Studatas = _sqLiteConnection.Get<Student_login>(1);

                    var uri = new Uri(App.Server + "/School_API/api/staffLog?logid=" + Log_Id + "&staff_id=" + Studatas.user_id);

                    using (var client = new HttpClient())
                    {
                        string content = await client.GetStringAsync(uri);


                        dt = JsonConvert.DeserializeObject<ObservableCollection<Log>>(content);

                        // Each item overwrites the same three fields. With several entries the
                        // last one is shown, and an empty array leaves the fields unchanged.
                        foreach (Log item in dt)
                        {
                            St_Time.Text = item.str_time;
                            Ed_Time.Text = item.end_time;
                            Log_Text.Text = item.remark;
                        }

                    }

                    // Swaps the busy indicator for the form, then animates the form's scale to 1.
                    Act_Stack.IsVisible = false;
                    scr.IsVisible = true;
                    await scr.ScaleTo(1, App.AnimationSpeed, Easing.BounceIn);
                }
                catch (Exception)
                {
                    await DisplayAlert("Notification", "No Data !!!.", "OK");
                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
            }
        }

        private async void Del_Click_Clicked(object sender, EventArgs e)
        {
            // True only when OK is chosen; Cancel leaves the popup open and sends nothing.
            var answer = await DisplayAlert("Notification", "Do You Want To Delete ?", "OK", "Cancel");

            if (answer == true)
            {
                var CrossConnection = (CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection");

                if (CrossConnection == "Connected")
                {

                    try
                    {

                        scr.IsVisible = false;
                        ActLbl.Text = "Please Wait While Deleting";
                        Act_Stack.IsVisible = true;

                        Student_login Stud = _sqLiteConnection.Get<Student_login>(1);

                        var uri = new Uri(App.Server + "/School_API/api/staffLog/");

                        // For a delete, only dmltype, staffid and log_id carry values; every other
                        // field goes as an empty string.
                        Log ToUpload = new Log();
                        ToUpload.ayid = "";
                        ToUpload.dmltype = "delete";
                        ToUpload.end_time = "";
                        ToUpload.staffid = Stud.user_id;
                        ToUpload.str_time = "";

                        ToUpload.remark = "";
                        ToUpload.lectend_time = "";
                        ToUpload.lectstr_time = "";
                        ToUpload.lect_id = "";
                        ToUpload.logtype = "";
                        ToUpload.log_id = Log_Id;

                        dynamic expando = new ExpandoObject();

                        using (var client = new HttpClient())
                        {
                            var json = JsonConvert.SerializeObject(ToUpload);

                            // The body is the serialized Log, encoded as UTF-8 with the
                            // "text/json" media type.
                            var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "text/json"));
                            var responseText = await response.Content.ReadAsStringAsync();

                            // Compares against the JSON string literal, quotes included. A bare
                            // success without quotes, or any other text, takes the error branch
                            // whatever the HTTP status code.
                            if (responseText == "\"success\"")
                            {
                                await DisplayAlert("Notification", "Deleted Successfully", "OK");
                                await Navigation.RemovePopupPageAsync(this, true);
                            }
                            else
                            {
                                // Hides the spinner and its label before the error alert; the
                                // popup is then closed anyway.
                                Act.IsRunning = false;
                                Act.IsVisible = false;
                                ActLbl.IsVisible = false;
                                await DisplayAlert("Notification", "Error while Deleting Please Try Again", "OK");
                                await Navigation.RemovePopupPageAsync(this, true);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        await DisplayAlert("Notification", "No Data !!!.", "OK");
                        await Navigation.RemovePopupPageAsync(this, true);
                    }
                }
                else
                {
                    await DisplayAlert("Notification", "No Internet", "OK");
                    await Navigation.RemovePopupPageAsync(this, true);
                }
            }
        }

        /// <summary>
        /// Unlike delete there is no confirmation step. The edited remark is the only user-entered
        /// value sent, and the start and end times go as empty strings.
        /// </summary>
        private async void Upd_Click_Clicked(object sender, EventArgs e)
        {
            var CrossConnection = (CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection");

            if (CrossConnection == "Connected")
            {
                try
                {

                    scr.IsVisible = false;
                    ActLbl.Text = "Please Wait While Updating";
                    Act_Stack.IsVisible = true;

                    Student_login Stud = _sqLiteConnection.Get<Student_login>(1);

                    var uri = new Uri(App.Server + "/School_API/api/staffLog/");

                    Log ToUpload = new Log();
                    ToUpload.ayid = "";
                    ToUpload.dmltype = "update";
                    ToUpload.end_time = "";
                    ToUpload.staffid = Stud.user_id;
                    ToUpload.str_time = "";

                    // Takes the remark as it stands in the editor at the moment of the click.
                    ToUpload.remark = Log_Text.Text;
                    ToUpload.lectend_time = "";
                    ToUpload.lectstr_time = "";
                    ToUpload.lect_id = "";
                    ToUpload.logtype = "";
                    ToUpload.log_id = Log_Id;


                    dynamic expando = new ExpandoObject();

                    using (var client = new HttpClient())
                    {
                        var json = JsonConvert.SerializeObject(ToUpload);

                        var response = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "text/json"));
                        var responseText = await response.Content.ReadAsStringAsync();

                        // Same exact match on the quoted success string as in the delete handler.
                        if (responseText == "\"success\"")
                        {
                            await DisplayAlert("Notification", "Updated Successfully", "OK");
                            await Navigation.RemovePopupPageAsync(this, true);
                        }
                        else
                        {
                            Act.IsRunning = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                            await DisplayAlert("Notification", "Error while Updating Please Try Again", "OK");
                            await Navigation.RemovePopupPageAsync(this, true);
                        }
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("Notification", "No Data !!!.", "OK");
                    await Navigation.RemovePopupPageAsync(this, true);
                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                await Navigation.RemovePopupPageAsync(this, true);
            }
        }
    }
}
