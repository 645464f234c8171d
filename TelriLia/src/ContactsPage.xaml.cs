/*
 * Shows the signed-in user's contacts and opens a message page for the one tapped. When the device
 * is online, the constructor's load fetches contacts from the school API for the stored login's
 * user_id, drops duplicate staff ids, shows them and mirrors them into the local Student_contact
 * table. When offline, it shows that cached table instead. Because the list can hold either server
 * objects or cached rows, the selection handler tries both types. On any load failure, or an empty
 * offline cache, it alerts and removes the page.
 */
using TelriLia.Classes.DATA.Message;
using Plugin.Connectivity;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;

namespace TelriLia
{
    public partial class ContactsPage : ContentPage
    {
        /// <summary>
        /// Holds the raw server response; the load replaces this instance with the deserialized
        /// list, so it may contain repeated staff ids.
        /// </summary>
        public ObservableCollection<getContact_List> dt { get; set; }
        /// <summary>
        /// Holds one entry per staff id, in server order; it is what the online list shows and what
        /// gets cached.
        /// </summary>
        public ObservableCollection<getContact_List> dt2 { get; set; }
        private readonly SQLiteConnection _sqLiteConnection;
        public ContactsPage()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            dt = new ObservableCollection<getContact_List>();
            dt2 = new ObservableCollection<getContact_List>();
            var tableInfoAssignment = "Message_To_ID";
            // LoadList_Contact updates Message_To_ID right away, so the table has to exist before
            // that call.
            if (!_sqLiteConnection.GetTableInfo(tableInfoAssignment).Any())
            {
                _sqLiteConnection.CreateTable<Message_To_ID>();
            }
            LoadList_Contact();
            ListView1.ItemSelected += ListView1_ItemSelected;
        }

        /// <summary>
        /// Opens the message page for the tapped contact's staff_id and fname; the item's type
        /// depends on which branch of LoadList_Contact filled the list.
        /// </summary>
        private void ListView1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            try
            {
                // The online branch binds getContact_List items; if this cast or member access
                // throws, the catch retries with the cached row type.
                var data = (getContact_List)e.SelectedItem;
                Navigation.PushAsync(new Message(data.staff_id, data.fname));
                // Clearing the selection lets the same contact be tapped again, and it raises this
                // event once more with no selected item.
                ListView1.SelectedItem = null;
            }
            catch
            {
                try
                {
                    var data = (Student_contact)e.SelectedItem;
                    Navigation.PushAsync(new Message(data.staff_id, data.fname));
                    ListView1.SelectedItem = null;
                }
                catch (Exception)
                {
                }

            }
        }

        async void LoadList_Contact()
        {
            // Overwrites TO_ID_SQL in the row with ID 1 each time contacts load.
            _sqLiteConnection.Update(new XamarinForms.SQLite.Message_To_ID
            {
                ID = 1,
                TO_ID_SQL = "",
            });
            // The login is kept as the row with key 1; its user_id selects whose contacts the API
            // returns.
            var data = _sqLiteConnection.Get<Student_login>(1);
            var checkConnection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";


            try
            {
                if (checkConnection == "Connected")
                {
                    var uri = new Uri(App.Server + "/School_API/api/teacherComm?user_id=" + data.user_id);
                    using (var client = new HttpClient())
                    {
                        var getInfo = await client.GetStringAsync(uri);
                        // The response is a JSON array of contacts.
                        dt = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<getContact_List>>(getInfo);
                        var count1 = dt.Count();
                        for (int i = 0; i < count1; i++)
                        {
                            var data2 = dt.ElementAt(i);
                            try
                            {
                                // A contact is added only if no kept entry has the same staff_id,
                                // ignoring case, so "T7" then "t7" keeps only the first. If a
                                // comparison throws, that entry is skipped.
                                if (dt2.Where(x => x.staff_id.ToLower().Equals(data2.staff_id.ToLower())).ToList().Count == 0)
                                {
                                    dt2.Add(data2);
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                        try
                        {

                            // Reading row 1 throws when no cached contact exists, which sends
                            // control to the catch that fills an empty table.
                            var name = _sqLiteConnection.Get<Student_contact>(1);
                            var count = dt2.Count;
                            for (int i = 0; i < count; i++)
                            {

                                var GetData = dt2.ElementAt(i);
                                // Rows are written with IDs 1 to count in dt2 order, replacing
                                // whatever held those IDs before.
                                _sqLiteConnection.InsertOrReplace(new Student_contact
                                {
                                    ID = i + 1,
                                    subject_name = GetData.subject_name,
                                    count = GetData.count,
                                    fname = GetData.fname,
                                    photoPath = GetData.photoPath,
                                    staff_id = GetData.staff_id,
                                    subject_id = GetData.subject_id,
                                    user_id = name.user_id

                                });
                            }
                            // Trims rows left from a longer earlier list: if 5 were cached and 3
                            // arrive now, IDs 1 to 3 are replaced and 4 and 5 are deleted.
                            _sqLiteConnection.Table<Student_contact>().Delete(x => x.ID > count);
                        }
                        catch (Exception)
                        {
                            // First-time cache: rows are inserted without setting ID, and user_id
                            // comes from the login row.
                            var count = dt2.Count;
                            for (int i = 0; i < count; i++)
                            {
                                var GetData = dt2.ElementAt(i);
                                _sqLiteConnection.Insert(new Student_contact
                                {
                                    user_id = data.user_id,
                                    subject_name = GetData.subject_name,
                                    count = GetData.count,
                                    fname = GetData.fname,
                                    photoPath = GetData.photoPath,
                                    staff_id = GetData.staff_id,
                                    subject_id = GetData.subject_id,
                                });
                            }
                        }

                    }

                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    ListView1.IsVisible = true;
                    // Binds getContact_List items, the first type the selection handler tries.
                    ListView1.ItemsSource = dt2;
                }
                else
                {
                    // Offline, the cache from the last online load is shown, so items here are
                    // Student_contact rows.
                    var allItems = _sqLiteConnection.Table<Student_contact>().ToList();
                    if (allItems.Count == 0)
                    {
                        await DisplayAlert("Notification", "Sorry No Contacts", "OK");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        ListView1.ItemsSource = allItems;
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        ListView1.IsVisible = true;
                    }
                }

            }
            catch (Exception)
            {
                // Any failure, from network to JSON to database, ends the same way: alert and
                // leave the page.
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await DisplayAlert("Notification", "Sorry No Contacts", "OK");
                Navigation.RemovePage(this);
            }

        }
    }
}
