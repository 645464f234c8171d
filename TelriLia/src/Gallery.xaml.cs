/*
 * Loads the school's event list from the server each time the page appears and shows it in a list
 * where tapping an event opens its images. The appearing handler shows a loading popup, reads the
 * stored student login from local SQLite, requests the events for that student's INS_ID and copies
 * them into the shared dt collection, which becomes the list's ItemsSource. If there is no
 * connection, or any step fails, the popup is removed, an alert is shown and the page removes
 * itself from navigation.
 */
using System;
using System.Net.Http;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using TelriLia.Classes;
using TelriLia.Classes.DATA;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Newtonsoft.Json;
using SQLite;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;

namespace TelriLia
{
    public partial class Gallery : ContentPage
    {
        readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Holds the events bound to ListView1; it is cleared and refilled on every appearance.
        /// </summary>
        public ObservableCollection<GalleryImg> dt { get; set; }
        public Gallery()
        {
          
            InitializeComponent();
            dt = new ObservableCollection<GalleryImg>();
           _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            // The fetch is wired to Appearing rather than the constructor, so it runs again each
            // time the page comes back into view.
            this.Appearing += Gallery_Appearing;
            ListView1.ItemSelected += ListView1_ItemSelected;

        }





        private async void Gallery_Appearing(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            // Set to 1 only by the catch block, so the failure alert runs after the try block has
            // been left.
            int b = 0;
            try
            {
                var networkConnection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

                if (networkConnection == "Connected")
                {
                    // Clearing first keeps repeated appearances from adding the same events twice.
                    dt.Clear();
                  var  _student_data = _sqLiteConnection.Get<Student_login>(1);
                    // For example, an INS_ID of 7 requests App.Server + "/School_API/api/Event/7".
                    Uri uri = new Uri(App.Server + "/School_API/api/Event/" +  _student_data.INS_ID );
                    using (var client = new HttpClient())
                    {
                        var result = await client.GetStringAsync(uri);
                        var contents = JsonConvert.DeserializeObject<GalleryImg[]>(result);

                        foreach (var item in contents)
                        {

                            // Only these six fields are copied from each deserialized item into
                            // the new object.
                            var ddd = new GalleryImg();
                         

                            ddd.eventEndDateTime = item.eventEndDateTime;
                            ddd.eventName =item.eventName;
                            ddd.eventStrDateTime = item.eventStrDateTime;
                            ddd.eventVenue = item.eventVenue;
                            ddd.id = item.id;
                            ddd.imageString = item.imageString;


                            dt.Add(ddd);
                        }
                       // The popup is removed before the list is shown, so the loading overlay
                       // does not cover the results.
                       await  Navigation.RemovePopupPageAsync(loadingPage);

                      MainStack.IsVisible = true;
                      ListView1.ItemsSource = dt;

                    }

                }
                else
                {
                   await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Internet", "OK");
                    // The page removes itself after the alert, returning the user to the previous
                    // page.
                    Navigation.RemovePage(this);

                }


            }
            catch (Exception)
            {
                // Any failure in the database read, the request or the JSON parsing lands here.
                b = 1;
            }
            switch (b)
            {
                case 1:
                   
                   await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Data !!!", "OK");
                    Navigation.RemovePage(this);

                   
                   
                    break;

            }
        }

        private async void ListView1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e == null) return;
          

            try
            {
                 var person = e.SelectedItem as GalleryImg;


                // "No Image" marks an event without pictures; the selection is cleared so the same
                // row can be tapped again.
                if (person.imageString == "No Image")
                {
                  await DisplayAlert("Notification", "No images for this event", "OK"); 
                    ListView1.SelectedItem = null;
                    return;
                }
                await Navigation.PushAsync(new GallaryImg(person.imageString, person.id, person.eventName));
                ListView1.SelectedItem = null;

            }
            catch
            {
                // Reached when SelectedItem is not a usable GalleryImg; the cast to
                // Student_contact either succeeds and the selection is cleared, or throws and the
                // handler returns.
                try
                {
                    var stu_contact = (Student_contact)e.SelectedItem;
                    ListView1.SelectedItem = null;
                }
                catch (Exception)
                {
                   return;
                }
            }

        }

    }
}
