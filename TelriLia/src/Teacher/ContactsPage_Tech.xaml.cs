/*
 * Lists the people the signed-in user has chat history with and opens a conversation on tap. The
 * constructor makes sure the Message_To_ID table exists before LoadList_Contact writes to it.
 * LoadList_Contact then loads contacts from the chatRetrieval API using the user ID in row 1 of
 * Student_login. It drops repeated user IDs while copying into dt2, which becomes the list source.
 * On a request failure or with no connection, the app's main page is replaced with MainPage_Tech.
 */
using TelriLia.Classes.DATA.TeacherData.Message;
using TelriLia.Teacher;
using Newtonsoft.Json;
using Plugin.Connectivity;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;

namespace TelriLia.Teacher
{
    public partial class ContactsPage_Tech : ContentPage
    {
        private readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Raw API result; replaced wholesale by each deserialization.
        /// </summary>
        public ObservableCollection<getContact_List_ChatHistory> dt { get; set; }
        /// <summary>
        /// Contacts with unique user_id, first occurrence kept; this is what ListView1 shows.
        /// </summary>
        public ObservableCollection<getContact_List_ChatHistory> dt2 { get; set; }

        public ContactsPage_Tech()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            dt = new ObservableCollection<getContact_List_ChatHistory>();
            dt2 = new ObservableCollection<getContact_List_ChatHistory>();
            string tablename4 = "Message_To_ID";
            // GetTableInfo returns no columns for a missing table, so an empty result means the
            // table must be created.
            bool tableExists4 = _sqLiteConnection.GetTableInfo(tablename4).Any();
            if (!tableExists4)
            {
                _sqLiteConnection.CreateTable<Message_To_ID>();
            }
            // LoadList_Contact is async void, so the constructor continues without waiting for the
            // contacts.
            LoadList_Contact();
            ListView1.ItemSelected += ListView1_ItemSelected;
        }
        private void ListView1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e == null)
                return;
            try
            {
                var person = e.SelectedItem as getContact_List_ChatHistory;
                // PushAsync is not awaited, so the selection is cleared as soon as the push
                // starts. A null person throws here and the exception is swallowed.
                Navigation.PushAsync(new Message_Tech(person.user_id, person.fname));
                ListView1.SelectedItem = null;
            }
            catch
            {
            }
        }

        private async void LoadList_Contact()
        {
            // Resets the stored recipient ID in row 1 to empty each time the contact list loads.
            _sqLiteConnection.Update(new Message_To_ID() { ID = 1, TO_ID_SQL = "" });
            Student_login list = _sqLiteConnection.Get<Student_login>(1);
            string internet = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (internet == "Connected")
            {
                try
                {
                    Uri uri = new Uri(App.Server + "/School_API/api/chatRetrieval?user_id=" + list.user_id);
                    using (var client = new HttpClient())
                    {
                        var content = await client.GetStringAsync(uri);
                        dt = JsonConvert.DeserializeObject<ObservableCollection<getContact_List_ChatHistory>>(content);
                        var max1 = dt.Count();
                        for (int i = 0; i < max1; i++)
                        {
                            getContact_List_ChatHistory one_by_one_data = dt.ElementAt(i);
                            try
                            {
                                // Comparison ignores case, so "AB12" and "ab12" count as one
                                // contact. A null user_id throws, and that item is skipped.
                                var id_check = dt2.Where(x => x.user_id.ToLower().Equals(one_by_one_data.user_id.ToLower())).ToList().Count;
                                if (id_check == 0)
                                {
                                    dt2.Add(one_by_one_data);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    ListView1.IsVisible = true;
                    ListView1.ItemsSource = dt2;
                }
                catch (Exception)
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "Sorry No Message", "OK");
                    // Any failure, including an empty or malformed reply, replaces the whole
                    // navigation stack with MainPage_Tech after the alert.
                    Application.Current.MainPage = new MainPage_Tech();
                }
            }
            else
            {
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await DisplayAlert("Notification", "No Internet", "OK");
                Application.Current.MainPage = new MainPage_Tech();
            }
        }
    }
}
