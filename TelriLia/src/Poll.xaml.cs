/*
 * Shows a student's polls fetched from a web API and posts the chosen answer back. When the page
 * appears or the list is pulled to refresh, it reads the login row with key 1 from the local
 * SQLite database and requests that user's polls. Each poll is copied into a display item with
 * labelled text and a split option list, then bound to ListView1 through dt. A row's submit button
 * reads the Picker beside it and posts the picked option; on success it triggers a refresh. The
 * indicator Act and label ActLbl are hidden when a load finishes, and a failed load on appearing
 * removes the page from navigation.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using SQLite;
using XamarinForms.SQLite;
using Xamarin.Forms;
using System.Net.Http;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Dynamic;
using TelriLia.Classes.DATA;
using TelriLia.Classes.DATA.TeacherData;
using Plugin.Connectivity;
namespace TelriLia
{
    public partial class Poll : ContentPage
    {
		/// <summary>
		/// Local database connection, used only to look up the logged-in student's row.
		/// </summary>
		private readonly SQLiteConnection _sqLiteConnection;
		public Poll ()
		{
			InitializeComponent ();
			this._sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
			// Created before the handlers are attached, so the Clear calls in the loaders never
			// see a null collection.
			dt = new ObservableCollection<Poll_Stud>();
			// Runs the full load each time the page is shown, not just on first display.
			Appearing += Poll_Appearing;
			var c = new Button();
			ListView1.Refreshing += ListView1_Refreshing;
		}
        /// <summary>
        /// One collection instance is cleared and refilled on each load, so re-assigning it as
        /// ItemsSource keeps binding the same object.
        /// </summary>
        public ObservableCollection<Poll_Stud> dt
        {
            get;
            set;
        }

        /// <summary>
        /// Same load as Poll_Appearing, but a failure leaves the page open, and the pull indicator
        /// is always ended at the bottom.
        /// </summary>
        private async void ListView1_Refreshing(object sender, EventArgs e)
        {

            // The student is the row with primary key 1; its user_id is appended to the request
            // path.
            var data = _sqLiteConnection.Get<Student_login>(1);
            string netwk = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            int error = 0;
            try
            {
                if (netwk == "Connected")
                {
                    // Cleared before the request, so after "No Data" or a failure the list shows
                    // nothing.
                    dt.Clear();
                    Uri uri = new Uri(App.Server + "/School_API/api/Poll/" + data.user_id);
                    using (var client = new HttpClient())
                    {
                        var result = await client.GetStringAsync(uri);
                        // The server sends the JSON string literal "No Data", quotes included,
                        // when the user has no polls.
                        if (result == "\"No Data\"")
                        {
                            Act.IsRunning = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                            await DisplayAlert("Notification", "No Poll", "OK");
                            
                        }
                        else
                        {

                       
                       // Each item is copied with label prefixes, so created_date, name and
                       // poll_access hold display text rather than raw values from then on.
                       Poll_Stud[] k = JsonConvert.DeserializeObject<Poll_Stud[]>(result);
                       foreach (var x in k)
                       {
                           Poll_Stud m = new Poll_Stud();
                           m.created_date = "Poll Date :"+x.created_date;
                           m.name = "Created By :"+x.name;
                           m.other_id = x.other_id;
                           m.poll_access = "TO : "+x.poll_access;
                           m.poll_answer =  x.poll_answer;
                           m.poll_id = x.poll_id;
                           m.poll_options = x.poll_options;
                           m.poll_question = x.poll_question;
                           m.poll_type = x.poll_type;
                           // Options arrive as one pipe-separated string; "Yes|No|Maybe" gives
                           // ItemsA of three entries. A null poll_options throws here and ends in
                           // the "No Data !!!" alert.
                           m.ItemsA = x.poll_options.Split('|').ToList<String>();
                           dt.Add(m);
                          
                       }
                       Act.IsRunning = false;
                       Act.IsVisible = false;
                       ActLbl.IsVisible = false;
                       ListView1.ItemsSource = dt;
                       ListView1.IsVisible = true;
                        }

                    }
                }
                else
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "No Internet", "OK");
                }
            }
            catch (Exception)
            {
                // Any failure here (connection, a non-success status from GetStringAsync, or JSON
                // parsing) is only flagged; the alert is shown after the try.
                error = 1;
            }
            if (error == 1)
            {
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await DisplayAlert("Notification", "No Data !!!", "OK");
            }
            // Reached on every path that does not throw, so the pull-to-refresh spinner stops even
            // after an alert.
            ListView1.EndRefresh();
        }

        /// <summary>
        /// The clicked button's BindingContext is its row's Poll_Stud, and the Picker is taken as
        /// the second child of the button's parent StackLayout, so the row template must keep the
        /// Picker at that index. A failed cast is caught below and shows "No Data !!!".
        /// </summary>
        private async void submit_Clicked(object sender, EventArgs e)
        {
            try
            {
                var data = _sqLiteConnection.Get<Student_login>(1);
                string netwk = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (netwk == "Connected")
                {
                    var button = (Button)sender;
                    var bindingContext = button.BindingContext;
                    var n = (Poll_Stud)bindingContext;
                    StackLayout p = (StackLayout)button.Parent;
                    View v = p.Children[1];
                    var xyz = (Picker)v;
                    // An index of -1 means no option has been picked yet.
                    if (xyz.SelectedIndex == -1)
                    {
                        await DisplayAlert("Notification", "Please select any Option", "OK");
                    }
                    else
                    {
                        // The list is hidden while the upload runs so no other row can be
                        // submitted at the same time.
                        ActLbl.Text = "Please Wait While Uploading...";
                        ListView1.IsVisible = false;
                        ActLbl.IsVisible = true;
                        Act.IsRunning = true;
                        Act.IsVisible = true;
                        string v_m = null;
                      
                        // Only poll_id, the answer and user_id carry data, with fixed dmlType
                        // "save" and poll_type "poll"; the other fields are sent empty.
                        Poll_Tech_Post sampleObject = new Poll_Tech_Post();
                        sampleObject.poll_id = n.poll_id;
                        sampleObject.poll_question = "";
                        sampleObject.dmlType = "save";
                        sampleObject.poll_access = "";
                        // The answer is sent as the option's text, not its index.
                        sampleObject.poll_answer = xyz.Items[xyz.SelectedIndex];
                        sampleObject.poll_type = "poll";
                        sampleObject.user_id = data.user_id;

                        sampleObject.other_id = "";
                        sampleObject.poll_options = "";

                        dynamic obj = new ExpandoObject();

                        //Setup URI
                        Uri url = new Uri(App.Server + "/School_API/api/poll/SaveAnswer/");
                        var httpClient = new HttpClient();
                        //Serialize
                        string sampleObject_str = JsonConvert.SerializeObject(sampleObject);
                        //Setup Request
                        var response = await httpClient.PostAsync(url,
                            new StringContent(sampleObject_str, System.Text.Encoding.UTF8, "text/json"));
                        //Response
                        v_m = await response.Content.ReadAsStringAsync();
                        // Failure is recognised only by these two JSON string bodies; the HTTP
                        // status is not checked, so any other body counts as success.
                        if (v_m == "\"error\"" || v_m == "\"An error has occurred\"")
                        {
                            Act.IsRunning = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                            await DisplayAlert("Notification", "Error while Uploading Please Try Again", "OK");
                            ListView1.IsVisible = true;
                        }
                        else
                        {
                            Act.IsRunning = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                            await DisplayAlert("Notification", "Uploaded Successfully", "OK");
                            // BeginRefresh puts the list into refreshing state, which raises
                            // Refreshing and reloads the polls through ListView1_Refreshing; the
                            // EndRefresh that follows can run while that reload is still waiting
                            // on the server.
                            this.ListView1.BeginRefresh();
                            ListView1.IsVisible = true;
                            this.ListView1.EndRefresh();
                            
                        }
                       
                    }
                }
                else
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "No Internet", "OK");
                }
            }
            catch (Exception)
            {
                // Network errors and a missing Picker both end here. The list is shown again so
                // the student can retry.
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await DisplayAlert("Notification", "No Data !!!", "OK");
                ListView1.IsVisible = true;
            }
        }
            /// <summary>
            /// Initial load each time the page is shown. Unlike the refresh handler, it never calls
            /// EndRefresh, and it leaves the page after a failure.
            /// </summary>
            private async void Poll_Appearing(object sender, EventArgs e)
            {
                // Same lookup of the row with key 1 as the other handlers; it is outside the try,
                // so a failure here is not turned into the alert.
                var data = _sqLiteConnection.Get<Student_login>(1);
                string netwk = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                int error = 0;
                try
                {
                    if (netwk == "Connected")
                    {
                        dt.Clear();
                        Uri uri = new Uri(App.Server + "/School_API/api/Poll/" + data.user_id);
                        using (var client = new HttpClient())
                        {
                            // GetStringAsync throws on a non-success status, which is caught below
                            // as a failed load.
                            var result = await client.GetStringAsync(uri);
                            if (result == "\"No Data\"")
                            {
                                Act.IsRunning = false;
                                Act.IsVisible = false;
                                ActLbl.IsVisible = false;
                                await DisplayAlert("Notification", "No Poll", "OK");

                            }
                            else
                            {


                                Poll_Stud[] k = JsonConvert.DeserializeObject<Poll_Stud[]>(result);
                                foreach (var x in k)
                                {
                                    Poll_Stud m = new Poll_Stud();
                                    m.created_date = "Poll Date :" + x.created_date;
                                    m.name = "Created By :" + x.name;
                                    m.other_id = x.other_id;
                                    m.poll_access = "TO : " + x.poll_access;
                                    m.poll_answer = x.poll_answer;
                                    m.poll_id = x.poll_id;
                                    m.poll_options = x.poll_options;
                                    m.poll_question = x.poll_question;
                                    m.poll_type = x.poll_type;
                                    // As in the refresh handler, the pipe-separated options string
                                    // becomes the Picker's item list.
                                    m.ItemsA = x.poll_options.Split('|').ToList<String>();
                                    dt.Add(m);

                                }
                                Act.IsRunning = false;
                                Act.IsVisible = false;
                                ActLbl.IsVisible = false;
                                ListView1.ItemsSource = dt;
                                ListView1.IsVisible = true;
                            }

                        }
                    }
                    else
                    {
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        await DisplayAlert("Notification", "No Internet", "OK");
                    }
                }
                catch (Exception)
                {
                    // Sets a flag so the alert and page removal happen after the try completes.
                    error = 1;
                }
                if (error == 1)
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "No Data !!!", "OK");
                    // After the "No Data !!!" alert, the page is taken off the navigation stack,
                    // returning the user to the page beneath it.
                    this.Navigation.RemovePage(this);
                }
            }
		}
	}
