/*
 * Side menu page: it builds the navigation list, shows the signed-in student's details from
 * Student_login row 1, and handles logout plus the login and account popups. Every database call
 * goes through one connection taken from the platform ISQLite service in the constructor. Logout
 * branches on how many rows Sql_Accounts holds. With exactly one row it drops every local table
 * and restarts at Login; otherwise it deletes only rows tagged with the current user_id and opens
 * the account manager popup. Both paths then overwrite Student_login row 1, the same row
 * ContentPage_Appearing reads each time the page shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SQLite;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;
using TelriLia.Classes;

namespace TelriLia
{
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Single connection used by every handler in this page; it comes from the platform's
        /// ISQLite implementation and is assigned only in the constructor.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;

        /// <summary>
        /// Holds the most recent login popup opened by the header tap; each tap replaces it with a
        /// new instance.
        /// </summary>
        loginPopupPage _loginPopup;

        /// <summary>
        /// Exposes the XAML-defined list so code outside this page can reach its items and
        /// selection events.
        /// </summary>
        public ListView ListView { get { return listView; } }

        public MasterPage()
        {
            // InitializeComponent must run first so that listView and the other XAML-named
            // elements exist before ItemsSource is assigned below.
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            // Each menu entry pairs a caption, an icon file and the page type it stands for. The
            // order in which entries are added is the order the list displays them.
            var masterPageItems = new List<MasterPageItem>();
            masterPageItems.Add(new MasterPageItem
            {
                Title = "HOME",
                IconSource = "Home.png",
                TargetType = typeof(HomePage)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "ATTENDANCE",
                IconSource = "Attendance.png",
                TargetType = typeof(Attendance_page)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "PROFILE",
                IconSource = "Profile.png",
                TargetType = typeof(Profile)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "FEES",
                IconSource = "Fees.png",
                TargetType = typeof(Fees_Tab)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "EVENT",
                IconSource = "event.png",
                TargetType = typeof(Event)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "CHANGE PASSWORD",
                IconSource = "Logout_Ic.png",
                TargetType = typeof(Change_Password)
            });

            // Assigned once from a plain List, which raises no change notifications, so adding
            // entries to it after this point would not refresh the view.
            listView.ItemsSource = masterPageItems;
        }
        /// <summary>
        /// Logout handler: it checks connectivity, asks for confirmation, clears local data
        /// according to the account count, and resets Student_login row 1. The loading popup covers
        /// the whole database phase.
        /// </summary>
        async void Logout(Object sender, EventArgs e)
        {
            // Only the device connectivity flag is tested. Nothing in this method contacts a
            // server, yet logout is refused while offline.
            var networkStatus = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (networkStatus == "Connected")
            {
                // DisplayAlert returns true only when OK is chosen; cancelling leaves all local
                // data untouched.
                if (await DisplayAlert("Notification", "Are You Sure You Want To Logout", "OK", "cancel"))
                {
                    // The loading popup stays up through all the table work and is removed at the
                    // end of this confirmed block.
                    LoadingPopupPage loadingPage = new LoadingPopupPage();
                    await Navigation.PushPopupAsync(loadingPage);
                    // The number of stored accounts picks the branch. Exactly one means a full
                    // wipe; zero, or two or more, means only the current user's rows are removed.
                    // Example: with accounts A and B stored and A signed in, the else branch runs,
                    // and B's notices, chats and profile rows survive.
                    var Getdata = _sqLiteConnection.Table<Sql_Accounts>().ToList();
                    if (Getdata.Count == 1)
                    {


                        // Each table is checked with GetTableInfo, which returns its column list
                        // and is empty when the table does not exist, before it is dropped. All
                        // sixteen tables here are dropped, Sql_Accounts included; Student_login is
                        // not among them and keeps its row.
                        string tab1 = "Student_Notice";
                        if (_sqLiteConnection.GetTableInfo(tab1).Any())
                        {
                            _sqLiteConnection.DropTable<Student_Notice>();
                        }
                        string tab2 = "Message_To_ID";
                        if (_sqLiteConnection.GetTableInfo(tab2).Any())
                        {
                            _sqLiteConnection.DropTable<Message_To_ID>();
                        }

                        string tab3 = "CHAT_HISTORY_SQL";
                        if (_sqLiteConnection.GetTableInfo(tab3).Any())
                        {
                            _sqLiteConnection.DropTable<CHAT_HISTORY_SQL>();
                        }
                        string tab4 = "Student_Attendance";
                        if (_sqLiteConnection.GetTableInfo(tab4).Any())
                        {
                            _sqLiteConnection.DropTable<Student_Attendance>();
                        }
                        string tab5 = "Student_Holidays243";
                        if (_sqLiteConnection.GetTableInfo(tab5).Any())
                        {
                            _sqLiteConnection.DropTable<Student_Holidays243>();
                        }
                        string tab6 = "Student_Profile";
                        if (_sqLiteConnection.GetTableInfo(tab6).Any())
                        {
                            _sqLiteConnection.DropTable<Student_Profile>();
                        }
                        string tab7 = "StudentAcademicDetailsql";
                        if (_sqLiteConnection.GetTableInfo(tab7).Any())
                        {
                            _sqLiteConnection.DropTable<StudentAcademicDetailsql>();
                        }
                        string tab8 = "Student_contact";
                        if (_sqLiteConnection.GetTableInfo(tab8).Any())
                        {
                            _sqLiteConnection.DropTable<Student_contact>();
                        }
                        string tab9 = "DailActivity_Sql";
                        if (_sqLiteConnection.GetTableInfo(tab9).Any())
                        {
                            _sqLiteConnection.DropTable<DailActivity_Sql>();
                        }
                        string tab10 = "Daily_Act_date_Sql";
                        if (_sqLiteConnection.GetTableInfo(tab10).Any())
                        {
                            _sqLiteConnection.DropTable<Daily_Act_date_Sql>();
                        }
                        string tab11 = "Student_News";
                        if (_sqLiteConnection.GetTableInfo(tab11).Any())
                        {
                            _sqLiteConnection.DropTable<Student_News>();
                        }
                        string tab12 = "Teacher_Daily_Ayid";
                        if (_sqLiteConnection.GetTableInfo(tab12).Any())
                        {
                            _sqLiteConnection.DropTable<Teacher_Daily_Ayid>();
                        }
                        string tab13 = "Sql_Event";
                        if (_sqLiteConnection.GetTableInfo(tab13).Any())
                        {
                            _sqLiteConnection.DropTable<Sql_Event>();
                        }
                        string tab14 = "Sql_Accounts";
                        if (_sqLiteConnection.GetTableInfo(tab14).Any())
                        {
                            _sqLiteConnection.DropTable<Sql_Accounts>();
                        }
                        string tab15 = "Sql_Notice_Student_list";
                        if (_sqLiteConnection.GetTableInfo(tab15).Any())
                        {
                            _sqLiteConnection.DropTable<Sql_Notice_Student_list>();
                        }
                        string tab16 = "Staff_Notice";
                        if (_sqLiteConnection.GetTableInfo(tab16).Any())
                        {
                            _sqLiteConnection.DropTable<Staff_Notice>();
                        }

                        // Replacing MainPage with a new navigation root on Login discards the
                        // current page stack, including this menu. The navigation bar is hidden on
                        // the login page itself.
                        var GoToLoginPage = new NavigationPage(new Login());
                        NavigationPage.SetHasNavigationBar(GoToLoginPage.CurrentPage, false);
                        App.Current.MainPage = GoToLoginPage;
                    }
                    else
                    {


                        // Row key 1 of Student_login holds the signed-in user, and its user_id
                        // selects the rows deleted below. Get throws if no row has key 1, which
                        // would stop the rest of this branch.
                        var data = _sqLiteConnection.Get<Student_login>(1);



                        string tab1 = "Student_Notice";
                        if (_sqLiteConnection.GetTableInfo(tab1).Any())
                        {
                            // The whole table is loaded into memory, the IDs whose user_id equals
                            // the current one are kept, and each is passed to Delete as the
                            // primary key. Rows belonging to other accounts stay. The tables that
                            // follow use the same pattern, except those that are dropped outright.
                            var qp = _sqLiteConnection.Table<Student_Notice>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Student_Notice>(id);
                                    }
                                }
                            }
                        }

                        string tab2 = "Message_To_ID";
                        if (_sqLiteConnection.GetTableInfo(tab2).Any())
                        {
                            var qp = _sqLiteConnection.Table<Message_To_ID>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Message_To_ID>(id);
                                    }
                                }
                            }
                        }

                        string tab3 = "CHAT_HISTORY_SQL";
                        if (_sqLiteConnection.GetTableInfo(tab3).Any())
                        {
                            var qp = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<CHAT_HISTORY_SQL>(id);
                                    }
                                }
                            }
                        }


                        // The attendance and holiday tables are dropped whole rather than
                        // filtered, so they are cleared for every stored account, not just the
                        // current one.
                        string tab4 = "Student_Attendance";
                        if (_sqLiteConnection.GetTableInfo(tab4).Any())
                        {
                            _sqLiteConnection.DropTable<Student_Attendance>();
                        }
                        string tab5 = "Student_Holidays243";
                        if (_sqLiteConnection.GetTableInfo(tab5).Any())
                        {
                            _sqLiteConnection.DropTable<Student_Holidays243>();
                        }
                        string tab6 = "Student_Profile";
                        if (_sqLiteConnection.GetTableInfo(tab6).Any())
                        {
                            var qp = _sqLiteConnection.Table<Student_Profile>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Student_Profile>(id);
                                    }
                                }
                            }
                        }
                        string tab7 = "StudentAcademicDetailsql";
                        if (_sqLiteConnection.GetTableInfo(tab7).Any())
                        {
                            var qp = _sqLiteConnection.Table<StudentAcademicDetailsql>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<StudentAcademicDetailsql>(id);
                                    }
                                }
                            }
                        }
                        string tab8 = "Student_contact";
                        if (_sqLiteConnection.GetTableInfo(tab8).Any())
                        {
                            var qp = _sqLiteConnection.Table<Student_contact>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Student_contact>(id);
                                    }
                                }
                            }
                        }
                        string tab9 = "DailActivity_Sql";
                        if (_sqLiteConnection.GetTableInfo(tab9).Any())
                        {
                            var qp = _sqLiteConnection.Table<DailActivity_Sql>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<DailActivity_Sql>(id);
                                    }
                                }
                            }
                        }
                        string tab10 = "Daily_Act_date_Sql";
                        if (_sqLiteConnection.GetTableInfo(tab10).Any())
                        {
                            var qp = _sqLiteConnection.Table<Daily_Act_date_Sql>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Daily_Act_date_Sql>(id);
                                    }
                                }
                            }
                        }
                        string tab11 = "Student_News";
                        if (_sqLiteConnection.GetTableInfo(tab11).Any())
                        {
                            var qp = _sqLiteConnection.Table<Student_News>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Student_News>(id);
                                    }
                                }
                            }
                        }
                        string tab12 = "Teacher_Daily_Ayid";
                        if (_sqLiteConnection.GetTableInfo(tab12).Any())
                        {

                            var qp = _sqLiteConnection.Table<Teacher_Daily_Ayid>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Teacher_Daily_Ayid>(id);
                                    }
                                }
                            }
                        }
                        string tab13 = "Sql_Event";
                        if (_sqLiteConnection.GetTableInfo(tab13).Any())
                        {
                            var qp = _sqLiteConnection.Table<Sql_Event>().ToList();
                            if (qp.Any())
                            {
                                // Sql_Event rows are selected by ID1 rather than ID, so ID1 is the
                                // key handed to Delete for this table.
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID1).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Sql_Event>(id);
                                    }
                                }
                            }
                        }
                        string tab14 = "Sql_Accounts";
                        if (_sqLiteConnection.GetTableInfo(tab14).Any())
                        {
                            // Deleting the current user's Sql_Accounts row leaves the other stored
                            // accounts in place for the account manager popup opened below.
                            var qp = _sqLiteConnection.Table<Sql_Accounts>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Sql_Accounts>(id);
                                    }
                                }
                            }
                        }
                        string tab15 = "Sql_Notice_Student_list";
                        if (_sqLiteConnection.GetTableInfo(tab15).Any())
                        {
                            // The notice student list is dropped for all accounts, the same as in
                            // the full-wipe branch.
                            _sqLiteConnection.DropTable<Sql_Notice_Student_list>();
                        }
                        string tab16 = "Staff_Notice";
                        if (_sqLiteConnection.GetTableInfo(tab16).Any())
                        {
                            var qp = _sqLiteConnection.Table<Staff_Notice>().ToList();
                            if (qp.Any())
                            {
                                var ids = (from c in qp where c.user_id == data.user_id select c.ID).ToList();
                                if (ids.Any())
                                {
                                    foreach (var id in ids)
                                    {
                                        _sqLiteConnection.Delete<Staff_Notice>(id);
                                    }
                                }
                            }
                        }

                        // Overwrites row 1 with only ID and user_id set. sqlite-net's Update
                        // writes every mapped column of the object by primary key, so the row's
                        // other fields are stored with their default values.
                        _sqLiteConnection.Update(new Student_login
                        {
                            ID = 1,
                            user_id = "hello",


                        });

                        // Not awaited, so execution continues to the shared update and the popup
                        // removal while the account manager opens. The string argument differs
                        // from the one used by the menu tap handler.
                        Navigation.PushPopupAsync(new manage_account("Main_Login"));
                    }

                    // Runs after either branch. In the multi-account path, row 1 is therefore
                    // written a second time with the same values. In the single-account path, this
                    // is the only write, since Student_login was not dropped.
                    _sqLiteConnection.Update(new Student_login
                    {
                        ID = 1,
                        user_id = "hello",


                    });
                    // Closes the loading popup pushed at the start of the confirmed path, once the
                    // chosen branch has finished its database work.
                    await Navigation.RemovePopupPageAsync(loadingPage);
                }
            }
            else
            {
                // Offline path: only this message is shown, and no local data or navigation
                // changes.
                await DisplayAlert("Notification", "No Internet Please Try Again !!!", "OK");
            }

        }

        /// <summary>
        /// Opens a fresh login popup with the string argument shown and keeps the instance in
        /// _loginPopup.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            _loginPopup = new loginPopupPage("Not");
            await Navigation.PushPopupAsync(_loginPopup);
        }

        void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Opens the account manager without awaiting it, so the handler returns at once.
            Navigation.PushPopupAsync(new manage_account("not"));
        }

        /// <summary>
        /// Switches between the menu list and the Account section, and flips the up and down arrows
        /// alongside. Each pair is swapped independently, so the two pairs stay in step only if
        /// exactly one element of each pair starts visible.
        /// </summary>
        void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            if (listView.IsVisible)
            {
                listView.IsVisible = false;
                Account.IsVisible = true;
            }
            else
            {
                listView.IsVisible = true;
                Account.IsVisible = false;
            }
            if (up.IsVisible)
            {
                up.IsVisible = false;
                down.IsVisible = true;
            }
            else
            {
                up.IsVisible = true;
                down.IsVisible = false;
            }
        }

        /// <summary>
        /// Runs every time the page appears and refreshes the header from Student_login row 1, so
        /// values written by logout or by other pages show on the next appearance. Get throws if
        /// that row is missing, before any label is set.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            var GetDataUser = _sqLiteConnection.Get<Student_login>(1);
            Full_Name.Text = GetDataUser.Full_Name;
            // The Email label is filled from gov_Id, not from an email field.
            Email.Text = GetDataUser.gov_Id;
            Class_tx.Text = GetDataUser.classes;
            div_tx.Text = GetDataUser.Div;
            rn_tx.Text = GetDataUser.Roll;
            try
            {
                // FromStream stores the lambda and builds the MemoryStream from DBytes when the
                // image actually loads, so the try covers only creating the source here. The empty
                // catch leaves the text fields already set if that step fails.
                Image1.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(GetDataUser.DBytes));
            }
            catch (Exception)
            {

            }
        }
    }
}
