/*
 * Shows a popup with the response status of one poll, given a poll id and its question text. When
 * the page appears, it checks connectivity and fetches the status rows as JSON. It then hides the
 * loading indicator, reveals the content and binds the rows to the list. If there is no connection
 * or the fetch fails, it hides the indicator, shows an alert and closes every open popup.
 */
using TelriLia.Classes.DATA.TeacherData;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Views;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelriLia.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Poll_status_View_Popup : PopupPage
    {
        /// <summary>
        /// ID is only sent as the query parameter, and QUE is only shown as the question label.
        /// </summary>
        private string ID;
        private string QUE;
        /// <summary>
        /// Replaced wholesale by the deserialized collection, so the list gets its data from the
        /// ItemsSource assignment, not from the instance created in the constructor.
        /// </summary>
        public ObservableCollection<Poll_Tech_Status_View> dt { get; set; }
        public Poll_status_View_Popup(string id , string que)
        {
            InitializeComponent();
            ID = id;
            QUE = que;
            dt = new ObservableCollection<Poll_Tech_Status_View>();
            // Clearing the selection makes rows not stay selected. The null assignment raises
            // ItemSelected again, which just sets null once more.
            ListView1.ItemSelected += (sender, e) => { ((ListView)sender).SelectedItem = null; };
        }
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (status == "Connected")
            {
                try
                {
                    var uri = new Uri(App.Server + "/School_API/api/poll/pollStatus?id=" + ID);
                    using (var client = new HttpClient())
                    {
                        // A network error, an unsuccessful status or invalid JSON throws here and
                        // goes to the catch branch.
                        var json = await client.GetStringAsync(uri);
                        dt = JsonConvert.DeserializeObject<ObservableCollection<Poll_Tech_Status_View>>(json);
                        Act.IsRunning = false; Act.IsVisible = false; ActLbl.IsVisible = false;
                        Main.IsVisible = true;
                        await Que_stack.ScaleTo(1, App.AnimationSpeed, Easing.BounceOut);
                        que_Text.Text = "Poll Question : " + QUE;
                        ListView1.ItemsSource = dt;
                    }
                }
                catch (Exception)
                {
                    Act.IsRunning = false; Act.IsVisible = false; ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "No Data", "OK");
                    // The popup closes after the alert is dismissed.
                    await Navigation.PopAllPopupAsync(true);
                }
            }
            else
            {
                Act.IsRunning = false; Act.IsVisible = false; ActLbl.IsVisible = false;
                await DisplayAlert("Notification", "No Internet", "OK");
                await Navigation.PopAllPopupAsync(true);
            }
        }
    }
}
