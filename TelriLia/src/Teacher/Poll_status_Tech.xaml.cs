/*
 * Loads a list of poll statuses for one user and shows it in a list view, with a popup for each
 * poll's details. When the page appears, it reads the Student_login row with key 1 from local
 * SQLite. If the device is online, it requests that user's polls as JSON and binds them to the
 * list. Whether the request succeeds, fails or is skipped because the device is offline, the
 * loading indicator is hidden, and an alert is shown on failure.
 */
using System;
using System.Net.Http;
using TelriLia.Classes;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;

using Plugin.Connectivity;
using System.Collections.ObjectModel;

using Rg.Plugins.Popup.Extensions;
using Plugin.FilePicker.Abstractions;
using XamarinForms.SQLite.SQLite;
using SQLite;
using XamarinForms.SQLite;
using TelriLia.Classes.DATA.TeacherData;
namespace TelriLia.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Poll_status_Tech : ContentPage
    {
        private readonly SQLiteConnection _sqLiteConnection;
        public ObservableCollection<Poll_Tech_Status> dt { get; set; }
        public Poll_status_Tech()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            dt = new ObservableCollection<Poll_Tech_Status>();
            // Clearing the selection at once keeps rows from staying highlighted and lets the same
            // row raise ItemSelected again.
            ListView1.ItemSelected += (sender, e) => {
                ((ListView)sender).SelectedItem = null;
            };
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped image's BindingContext is its row's item, which gives the poll id and
            // question for the popup.
            var poll = ((sender as Image).BindingContext as Poll_Tech_Status);
           await Navigation.PushPopupAsync(new Poll_status_View_Popup(poll.poll_id, poll.poll_question), true);
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {

            // The user id of this row with primary key 1 picks whose polls the server returns.
            XamarinForms.SQLite.Student_login s_user1 = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);
            string _checkConnection = (CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection");
            if (_checkConnection == "Connected")
            {
                try
                {
                var uri = new Uri(App.Server + "/School_API/api/poll/grvPollData?id=" + s_user1.user_id);
                    using (var client = new HttpClient())
                    {
                        var json = await client.GetStringAsync(uri);
                        // This replaces the collection made in the constructor instead of filling
                        // it, so the list's ItemsSource must be set again.
                        dt = JsonConvert.DeserializeObject<ObservableCollection<Poll_Tech_Status>>(json);
                        ListView1.ItemsSource = dt;
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;

                        ListView1.IsVisible = true;
                   
                    }
                }
                catch (Exception)
                {
                    // A failed request or unparseable JSON lands here, and the list stays hidden.
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "No Data", "OK");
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
    }

}
