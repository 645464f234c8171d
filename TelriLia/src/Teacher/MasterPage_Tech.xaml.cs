/*
 * Builds the teacher side menu and handles logout against the local SQLite store. The constructor
 * reads the Student_login row with key 1 to fill the profile header, then binds a fixed list of
 * six MasterPageItem entries to listView, which the ListView property exposes outside the page.
 * Logout needs network connectivity and a confirmation before it clears local data. With exactly
 * one stored Sql_Accounts row it drops all sixteen listed tables and returns to a fresh Login
 * page; otherwise it deletes only the current user's rows and opens the account manager popup. The
 * tap handlers open the login and account popups and switch between the menu list and the account
 * panel.
 */
using TelriLia.Classes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;

namespace TelriLia.Teacher
{
    public partial class MasterPage_Tech : ContentPage
    { private readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Holds the login popup most recently opened by TapGestureRecognizer_Tapped. Each tap
        /// replaces it with a new instance, and no other member reads it.
        /// </summary>
        private loginPopupPage _loginPopup;
        /// <summary>
        /// Exposes the XAML-declared listView so code holding this page can reach the menu items
        /// bound in the constructor.
        /// </summary>
        public ListView ListView { get { return listView; } }

        /// <summary>
        /// Needs a Student_login row with primary key 1 to exist already, because sqlite-net's Get
        /// throws when no row matches and the page then fails to construct.
        /// </summary>
        public MasterPage_Tech()
        {
            // Must come first so the named XAML controls (Full_Name, Email, listView, Image1 and
            // the rest) exist before the lines below assign to them.
            InitializeComponent();

            // The connection comes from the platform ISQLite service and is kept in the field
            // because Logout reuses it for all of its table work.
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            // Row 1 is the single slot this page treats as the current login, and Logout later
            // overwrites this same row.
            var data = _sqLiteConnection.Get<Student_login>(1);


            Full_Name.Text = data.Full_Name;
            // Label names and field names differ: Email shows user_id, and the department,
            // designation and qualification labels show Div, Roll and classes. When editing the
            // header, change both sides together.
            Email.Text = data.user_id;
            BackgroundColor = Color.FromHex("#fcfdff");
            department_tx.Text = data.Div;
            designation_tx.Text = data.Roll;
            qualification_tx.Text = data.classes;

            try
            {
                // FromStream takes a factory, so each load of the image builds a fresh
                // MemoryStream over the same DBytes array. An exception thrown while assigning the
                // source is swallowed, which leaves Image1 unchanged and lets the menu below still
                // be built.
                Image1.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(data.DBytes));
            }
            catch (Exception e)
            {

            }



            // Insertion order here is the order shown in the menu. Each entry pairs a label and an
            // icon file name with a page type held in TargetType.
            var masterPageItems = new List<MasterPageItem>();
            masterPageItems.Add(new MasterPageItem
            {
                Title = "HOME",
                IconSource = "Home.png",
                TargetType = typeof(Home_Tech)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "ATTENDANCE",
                IconSource = "Attendance.png",
                TargetType = typeof(Teacher.Attendance_Tabbed_Page_Tech)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "PROFILE",
                IconSource = "Profile.png",
                TargetType = typeof(Teacher.Profile_Tech)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "NOTICE",
                IconSource = "Notice.png",
                TargetType = typeof(Notice_Tab_Page_Tech)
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

            // Assigned once. A plain List sends no change notifications, so items added to it
            // later would not appear unless ItemsSource were assigned again.
            listView.ItemsSource = masterPageItems;



        }

        /// <summary>
        /// Runs as an async void event handler, so exceptions raised after its first await are not
        /// observed by the caller. Flow: connectivity check, then confirmation, then loading popup,
        /// then a cleanup mode chosen by account count, then reset of login row 1, then popup
        /// removal.
        /// </summary>
        private async void Logout(object sender, EventArgs e)
        {
            var current = Plugin.Connectivity.CrossConnectivity.Current;
            // The connectivity flag is turned into a string and compared back. Only the exact
            // value "Connected" proceeds; every other state falls through to the no-internet alert
            // at the end.
            var name = current.IsConnected ? "Connected" : "No Connection";
            if (name == "Connected")
            {

                // DisplayAlert returns true only for the OK button, so cancel ends the method with
                // nothing changed.
                bool Answer = await DisplayAlert("Notification", "Are You Sure You Want To Logout", "OK", "cancel");
                if (Answer)
                {
                    // The loading popup stays up during the whole cleanup and is removed after
                    // both branches have finished.
                    LoadingPopupPage loadingPage = new LoadingPopupPage();
                    await (this.Navigation).PushPopupAsync(loadingPage);

                    // The number of stored accounts picks the cleanup mode. Exactly one means the
                    // last account is leaving, so everything is wiped. Zero, or two or more, takes
                    // the else branch, which keeps other accounts' data. Example: with accounts
                    // t01 and t02 and t01 logged in, only rows whose user_id is t01 are removed.
                    var Actdata = _sqLiteConnection.Table<Sql_Accounts>().ToList();
                    if (Actdata.Count == 1)
                    {
                        const string tableName1 = "Student_Notice";
                        // GetTableInfo returns the table's column list, which is empty when the
                        // table was never created. Each drop in this file is therefore guarded by
                        // Any().
                        var result1 = _sqLiteConnection.GetTableInfo(tableName1);
                        if (result1.Any())
                        {
                            // In this branch tables are dropped outright rather than filtered by
                            // user, because no other account remains whose data needs keeping.
                            _sqLiteConnection.DropTable<Student_Notice>();
                        }
                        const string tableName2 = "Message_To_ID";
                        var result2 = _sqLiteConnection.GetTableInfo(tableName2);
                        if (result2.Any())
                        {
                            _sqLiteConnection.DropTable<Message_To_ID>();
                        }

                        const string tableName3 = "CHAT_HISTORY_SQL";
                        var result3 = _sqLiteConnection.GetTableInfo(tableName3);
                        if (result3.Any())
                        {
                            _sqLiteConnection.DropTable<CHAT_HISTORY_SQL>();
                        }
                        const string tableName4 = "Student_Attendance";
                        var result4 = _sqLiteConnection.GetTableInfo(tableName4);
                        if (result4.Any())
                        {
                            _sqLiteConnection.DropTable<Student_Attendance>();
                        }

                        const string tableName5 = "Student_Holidays243";
                        var result5 = _sqLiteConnection.GetTableInfo(tableName5);
                        if (result5.Any())
                        {
                            _sqLiteConnection.DropTable<Student_Holidays243>();
                        }

                        const string tableName6 = "Student_Profile";
                        var result6 = _sqLiteConnection.GetTableInfo(tableName6);
                        if (result6.Any())
                        {
                            _sqLiteConnection.DropTable<Student_Profile>();
                        }


                        const string tableName7 = "StudentAcademicDetailsql";
                        var result7 = _sqLiteConnection.GetTableInfo(tableName7);
                        if (result7.Any())
                        {
                            _sqLiteConnection.DropTable<StudentAcademicDetailsql>();
                        }
                        const string tableName8 = "Student_contact";
                        var result8 = _sqLiteConnection.GetTableInfo(tableName8);
                        if (result8.Any())
                        {
                            _sqLiteConnection.DropTable<Student_contact>();
                        }

                        const string tableName9 = "DailActivity_Sql";
                        var result9 = _sqLiteConnection.GetTableInfo(tableName9);
                        if (result9.Any())
                        {
                            _sqLiteConnection.DropTable<DailActivity_Sql>();
                        }


                        const string tableName10 = "Daily_Act_date_Sql";
                        var result10 = _sqLiteConnection.GetTableInfo(tableName10);
                        if (result10.Any())
                        {
                            _sqLiteConnection.DropTable<Daily_Act_date_Sql>();
                        }
                        const string tableName11 = "Student_News";
                        var result11 = _sqLiteConnection.GetTableInfo(tableName11);
                        if (result11.Any())
                        {
                            _sqLiteConnection.DropTable<Student_News>();
                        }

                        const string tableName12 = "Teacher_Daily_Ayid";
                        var result12 = _sqLiteConnection.GetTableInfo(tableName12);
                        if (result12.Any())
                        {
                            _sqLiteConnection.DropTable<Teacher_Daily_Ayid>();
                        }

                        const string tableName13 = "Sql_Event";
                        var result13 = _sqLiteConnection.GetTableInfo(tableName13);
                        if (result13.Any())
                        {
                            _sqLiteConnection.DropTable<Sql_Event>();
                        }



                        const string tableName14 = "Sql_Accounts";
                        var result14 = _sqLiteConnection.GetTableInfo(tableName14);
                        if (result14.Any())
                        {
                            // Sql_Accounts itself is dropped too, so no stored accounts remain
                            // after this branch.
                            _sqLiteConnection.DropTable<Sql_Accounts>();
                        }



                        const string tableName15 = "Sql_Notice_Student_list";
                        var result15 = _sqLiteConnection.GetTableInfo(tableName15);
                        if (result15.Any())
                        {
                            _sqLiteConnection.DropTable<Sql_Notice_Student_list>();
                        }

                        const string tableName16 = "Staff_Notice";
                        var result16 = _sqLiteConnection.GetTableInfo(tableName16);
                        if (result16.Any())
                        {
                            _sqLiteConnection.DropTable<Staff_Notice>();
                        }

                        // MainPage is replaced rather than pushed, so the navigation stack holding
                        // this menu is discarded. SetHasNavigationBar hides the bar on the Login
                        // page.
                        var nav = new NavigationPage(new Login());
                        NavigationPage.SetHasNavigationBar(nav.CurrentPage, false);
                        Application.Current.MainPage = nav;
                    }
                    else
                    {
                        // Identifies the current user by the user_id of row 1. It is read here,
                        // before the Update calls below overwrite that row.
                        var data = _sqLiteConnection.Get<Student_login>(1);
                        const string tableName1 = "Student_Notice";
                        var result1 = _sqLiteConnection.GetTableInfo(tableName1);
                        if (result1.Any())
                        {
                            // ToList loads every row into memory first, so deleting by ID while
                            // enumerating the lazy ids query does not alter the sequence being
                            // iterated. Delete<T>(key) removes by primary key, so ID has to be
                            // that type's key.
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Student_Notice>().ToList();
                            if (list.Any())
                            {
                                // Rows are matched on exact user_id equality; rows belonging to
                                // any other user_id stay in the table.
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Student_Notice>(item);
                                    }
                                }
                            }
                        }


                        const string tableName2 = "Message_To_ID";
                        var result2 = _sqLiteConnection.GetTableInfo(tableName2);
                        if (result2.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Message_To_ID>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Message_To_ID>(item);
                                    }
                                }
                            }
                        }



                        const string tableName3 = "CHAT_HISTORY_SQL";
                        var result3 = _sqLiteConnection.GetTableInfo(tableName3);
                        if (result3.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.CHAT_HISTORY_SQL>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<CHAT_HISTORY_SQL>(item);
                                    }
                                }
                            }
                        }

                        const string tableName4 = "Student_Attendance";
                        var result4 = _sqLiteConnection.GetTableInfo(tableName4);
                        if (result4.Any())
                        {
                            // Attendance and holiday tables are dropped for every user even in
                            // this branch, so the remaining accounts lose that cached data as
                            // well.
                            _sqLiteConnection.DropTable<Student_Attendance>();
                        }

                        const string tableName5 = "Student_Holidays243";
                        var result5 = _sqLiteConnection.GetTableInfo(tableName5);
                        if (result5.Any())
                        {
                            _sqLiteConnection.DropTable<Student_Holidays243>();
                        }


                        const string tableName6 = "Student_Profile";
                        var result6 = _sqLiteConnection.GetTableInfo(tableName6);
                        if (result6.Any())
                        {
                            // Same per-user pattern as the notice table: materialise, filter on
                            // user_id, delete each matching key.
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Student_Profile>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Student_Profile>(item);
                                    }
                                }
                            }
                        }
                        const string tableName7 = "StudentAcademicDetailsql";
                        var result7 = _sqLiteConnection.GetTableInfo(tableName7);
                        if (result7.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.StudentAcademicDetailsql>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<StudentAcademicDetailsql>(item);
                                    }
                                }
                            }
                        }
                        const string tableName8 = "Student_contact";
                        var result8 = _sqLiteConnection.GetTableInfo(tableName8);
                        if (result8.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Student_contact>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Student_contact>(item);
                                    }
                                }
                            }
                        }

                        const string tableName9 = "DailActivity_Sql";
                        var result9 = _sqLiteConnection.GetTableInfo(tableName9);
                        if (result9.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.DailActivity_Sql>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<DailActivity_Sql>(item);
                                    }
                                }
                            }
                        }


                        const string tableName10 = "Daily_Act_date_Sql";
                        var result10 = _sqLiteConnection.GetTableInfo(tableName10);
                        if (result10.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Daily_Act_date_Sql>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Daily_Act_date_Sql>(item);
                                    }
                                }
                            }
                        }
                        const string tableName11 = "Student_News";
                        var result11 = _sqLiteConnection.GetTableInfo(tableName11);
                        if (result11.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Student_News>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Student_News>(item);
                                    }
                                }
                            }

                        }

                        const string tableName12 = "Teacher_Daily_Ayid";
                        var result12 = _sqLiteConnection.GetTableInfo(tableName12);
                        if (result12.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Teacher_Daily_Ayid>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Teacher_Daily_Ayid>(item);
                                    }
                                }
                            }
                        }

                        const string tableName13 = "Sql_Event";
                        var result13 = _sqLiteConnection.GetTableInfo(tableName13);
                        if (result13.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Sql_Event>().ToList();
                            if (list.Any())
                            {
                                // Sql_Event rows are selected by ID1 instead of ID, so ID1 has to
                                // be the value Delete<Sql_Event> treats as the primary key.
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID1);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Sql_Event>(item);
                                    }
                                }
                            }
                        }

                        const string tableName14 = "Sql_Accounts";
                        var result14 = _sqLiteConnection.GetTableInfo(tableName14);
                        if (result14.Any())
                        {
                            // Removes the logging-out account's own Sql_Accounts rows, so that
                            // account no longer counts in Actdata on a later logout.
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Sql_Accounts>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Sql_Accounts>(item);
                                    }
                                }
                            }
                        }


                        const string tableName15 = "Sql_Notice_Student_list";
                        var result15 = _sqLiteConnection.GetTableInfo(tableName15);
                        if (result15.Any())
                        {
                            // Sql_Notice_Student_list is dropped whole in both branches, not
                            // filtered by user.
                            _sqLiteConnection.DropTable<Sql_Notice_Student_list>();
                        }

                        const string tableName16 = "Staff_Notice";
                        var result16 = _sqLiteConnection.GetTableInfo(tableName16);
                        if (result16.Any())
                        {
                            var list = _sqLiteConnection.Table<XamarinForms.SQLite.Staff_Notice>().ToList();
                            if (list.Any())
                            {
                                var ids = list.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                if (ids.Any())
                                {
                                    foreach (var item in ids)
                                    {
                                        _sqLiteConnection.Delete<Staff_Notice>(item);
                                    }
                                }
                            }
                        }



                        // sqlite-net's Update writes every mapped column of the given object by
                        // primary key. Row 1 keeps ID 1 and user_id "hello", while its other
                        // columns take the defaults of a new Student_login. The account manager
                        // popup is then pushed without an await, so the method continues
                        // immediately.
                        _sqLiteConnection.Update(new Student_login { ID = 1, user_id = "hello" });
                        (this.Navigation).PushPopupAsync(new manage_account("Main_Login"));
                    }
                    // Runs after either branch, so row 1 is reset in the single-account branch
                    // too. Student_login is not among the dropped tables, so the row is still
                    // there to update.
                    _sqLiteConnection.Update(new Student_login { ID = 1, user_id = "hello" });
                    // The loading popup is removed by reference, so a popup pushed above it, such
                    // as the account manager, stays open.
                    await (this.Navigation).RemovePopupPageAsync(loadingPage);
                }
            }
            else
            {
                // Reached for any state other than connected. No local data is touched on this
                // path.
                await DisplayAlert("Notification", "No Internet Please Try Again !!!", "OK");
            }


        }


        /// <summary>
        /// Each tap creates a new login popup with the argument "Not" and awaits its push.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            _loginPopup = new loginPopupPage("Not");
            await (this.Navigation).PushPopupAsync(_loginPopup);
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {

            // Opens the account manager with the argument "not". The push is not awaited, so the
            // handler returns before the popup has finished appearing.
            this.Navigation.PushPopupAsync(new manage_account("not"));
        }

        /// <summary>
        /// Switches between the menu list and the Account panel and flips the up/down indicators.
        /// The two pairs toggle independently, each from its own current state, so they stay
        /// matched only if the XAML starts each pair with one member visible. Example: listView and
        /// up visible; one tap shows Account and down, and a second tap restores the start.
        /// </summary>
        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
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


            // Flips the indicator pair on its own; nothing ties it to the listView state checked
            // above.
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
    }
}
