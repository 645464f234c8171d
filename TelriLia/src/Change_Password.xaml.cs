/*
 * Lets a signed-in user change their password from a page with three entry fields, old_pwd,
 * new_pwd and cnf_pwd. The handler checks, in order, connectivity, empty fields, a match with the
 * locally stored password, and agreement between the new and confirm values. Once these pass, the
 * request is posted as JSON to the server, and only a body that is exactly the JSON string success
 * counts as done. On success the stored login row is overwritten and cached SQLite data is
 * cleared: every listed table is dropped when a single account is saved, otherwise mostly this
 * user's rows are deleted. The app then restarts at a fresh Login page, and a loading popup stays
 * up until each branch removes it before its alert.
 */
using TelriLia.Classes.DATA;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;

namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Change_Password : ContentPage
	{
        /// <summary>
        /// Connection to the app's local SQLite database, obtained once in the constructor; it is
        /// used both to read the stored login and for all clearing done after a successful change.
        /// </summary>
        SQLiteConnection _sqLiteConnection;
        public Change_Password ()
		{
			// Builds the controls declared in the page's XAML, including the three entries read by
			// Button_Clicked, so it must run before any of them are touched.
			InitializeComponent ();
            // The connection comes from whichever platform implementation of ISQLite is registered
            // with DependencyService, and the result of GetConnection is kept for the page's
            // lifetime.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
        }
        /// <summary>
        /// Handles the change-password button. Because it is async void, no caller could observe a
        /// thrown exception, so the whole body sits in one try whose catch shows a generic retry
        /// message. Every exit path removes the loading popup before showing its alert.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The popup is pushed before any check so it covers the network call, and nothing else
            // dismisses it, so each branch below must remove it itself.
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
                // Connectivity is turned into a string and compared right after. Only the exact
                // text Connected proceeds; anything else ends in the No Internet alert near the
                // bottom.
                var check = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (check == "Connected")
                {
                    // Each of the three fields must be neither null nor empty, because an
                    // untouched Entry can have null Text. Whitespace alone passes this test, so a
                    // new password of three spaces goes on to the match check.
                    if(old_pwd.Text == "" || old_pwd.Text == null || new_pwd.Text == "" || new_pwd.Text == null 
                        || cnf_pwd.Text == "" || cnf_pwd.Text == null)
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "Please Fill All The Details !!!" , "OK");
                    }
                    else
                    {
                        // Reads the saved login with primary key 1, and the stored password and
                        // user_id used below both come from this row. If no row has key 1,
                        // sqlite-net's Get throws and the catch shows Please Try Again.
                        var data = _sqLiteConnection.Get<Student_login>(1);
                        // The old password is compared exactly, without trimming, against the
                        // stored value. A trailing space typed by the user makes this fail, even
                        // though a trimmed copy is what gets sent to the server.
                        if(data.password != old_pwd.Text)
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "Old Password is not matching", "OK");
                        }
                        else
                        {
                            // New and confirm are compared after Trim, so "abc1 " and "abc1" count
                            // as equal, and the trimmed value is what the server receives.
                            if (new_pwd.Text.Trim() == cnf_pwd.Text.Trim())
                            {
                                // Payload for the server: user_name carries the stored user_id,
                                // and all three passwords are sent trimmed. Newtonsoft serializes
                                // the property names exactly as written here.
                                ChangePassword p = new ChangePassword()
                                {
                                    user_name = data.user_id,
                                    newpassword = new_pwd.Text.Trim(),
                                    cnfrmpassword = cnf_pwd.Text.Trim(),
                                    oldpassword = old_pwd.Text.Trim(),
                                };

                                ExpandoObject x = new ExpandoObject();
                                // The endpoint is the App.Server base plus a fixed path.
                                // App.Server must form an absolute URI, or the Uri constructor
                                // throws and the catch reports a retry.
                                Uri uri = new Uri(App.Server + "/Quasarex_API/api/changePassword/");
                                string json = JsonConvert.SerializeObject(p);
                                // A fresh HttpClient is created per click and disposed when the
                                // handler's scope ends.
                                using var client = new HttpClient();
                                // The JSON is sent as UTF-8 with media type text/json. The HTTP
                                // status code is not inspected, so only the response body decides
                                // the outcome below.
                                var r = await client.PostAsync(uri, new StringContent(json, Encoding.UTF8, "text/json"));
                                var jsonString = await r.Content.ReadAsStringAsync();

                                // Success requires the body to be the JSON-encoded string success,
                                // quotes included. A bare success without quotes, an error page or
                                // any other text falls to the not-changed alert.
                                if (jsonString == "\"success\"")
                                {
                                    // Replaces the stored row with key 1 by a new object that
                                    // carries only ID and this user_id value. The local variable
                                    // data still holds the user_id read before this update, and
                                    // the deletions below filter by that earlier value.
                                    _sqLiteConnection.Update(new Student_login()
                                    {
                                        ID = 1,
                                        user_id = "hello",
                                    });

                                    #region Truncate
                                    // Decides how much cached data to clear. With exactly one
                                    // saved account, every listed table is dropped outright. With
                                    // zero or several, the else branch deletes this user's rows
                                    // from most tables and drops a few tables in full.
                                    if(_sqLiteConnection.Table<Sql_Accounts>().ToList().Count == 1)
                                    {
                                        // Truncate All Other Tables
                                        string StudentNoticeTableName = "Student_Notice";
                                        // GetTableInfo returns the table's columns, which is empty
                                        // when the table does not exist, so each drop runs only
                                        // for tables already created on this device. The same
                                        // guard precedes every table below.
                                        if (_sqLiteConnection.GetTableInfo(StudentNoticeTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Student_Notice>();
                                        }
                                        string MsgTableName = "Message_To_ID";
                                        if (_sqLiteConnection.GetTableInfo(MsgTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Message_To_ID>();
                                        }
                                        string CHAT_HISTORY_SQLTableName = "CHAT_HISTORY_SQL";
                                        if (_sqLiteConnection.GetTableInfo(CHAT_HISTORY_SQLTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<CHAT_HISTORY_SQL>();
                                        }
                                        string SANewTableName = "Student_Attendance";
                                        if (_sqLiteConnection.GetTableInfo(SANewTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Student_Attendance>();
                                        }
                                        string SHTableName = "Student_Holidays243";
                                        if (_sqLiteConnection.GetTableInfo(SHTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Student_Holidays243>();
                                        }
                                        string SPTableName = "Student_Profile";
                                        if (_sqLiteConnection.GetTableInfo(SPTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Student_Profile>();
                                        }
                                        string SADSTableName = "StudentAcademicDetailsql";
                                        if (_sqLiteConnection.GetTableInfo(SADSTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<StudentAcademicDetailsql>();
                                        }
                                        string SCTableName = "Student_contact";
                                        if (_sqLiteConnection.GetTableInfo(SCTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Student_contact>();
                                        }
                                        string DATableName = "DailActivity_Sql";
                                        if (_sqLiteConnection.GetTableInfo(DATableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<DailActivity_Sql>();
                                        }
                                        string DADTableName = "Daily_Act_date_Sql";
                                        if (_sqLiteConnection.GetTableInfo(DADTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Daily_Act_date_Sql>();
                                        }
                                        string SNTableName = "Student_News";
                                        if (_sqLiteConnection.GetTableInfo(SNTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Student_News>();
                                        }
                                        string TDATableName = "Teacher_Daily_Ayid";
                                        if (_sqLiteConnection.GetTableInfo(TDATableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Teacher_Daily_Ayid>();
                                        }
                                        string SEVTableName = "Sql_Event";
                                        if (_sqLiteConnection.GetTableInfo(SEVTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Sql_Event>();
                                        }
                                        string SACTableName = "Sql_Accounts";
                                        if (_sqLiteConnection.GetTableInfo(SACTableName).Any())
                                        {
                                            // Sql_Accounts is dropped as well, so no saved account
                                            // remains once this branch finishes.
                                            _sqLiteConnection.DropTable<Sql_Accounts>();
                                        }

                                        string SNSLTableName = "Sql_Notice_Student_list";
                                        if (_sqLiteConnection.GetTableInfo(SNSLTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Sql_Notice_Student_list>();
                                        }
                                        string SFNTableName = "Staff_Notice";
                                        if (_sqLiteConnection.GetTableInfo(SFNTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Staff_Notice>();
                                        }

                                    }
                                    else
                                    {
                                        // In the multi-account branch, each per-user table is
                                        // loaded in full into memory, filtered by the original
                                        // user_id, and its matching rows are deleted one by one by
                                        // primary key. For example, with rows ID 3 and 7 belonging
                                        // to this user and ID 5 to another, Delete runs for 3 and
                                        // 7 and row 5 stays.
                                        string StudentNoticeTableName = "Student_Notice";
                                        if (_sqLiteConnection.GetTableInfo(StudentNoticeTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<Student_Notice>().ToList();
                                            if (cct.Any())
                                            {
                                                // ct is a deferred query over the in-memory list
                                                // cct, not over the database, so deleting rows while
                                                // enumerating it does not change what it yields.
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        // Delete<T> with a single value removes the row
                                                        // whose primary key equals that value, and ID is
                                                        // passed as that key.
                                                        _sqLiteConnection.Delete<Student_Notice>(item);
                                                    }
                                                }
                                            }
                                        }
                                        string MsgTableName = "Message_To_ID";
                                        if (_sqLiteConnection.GetTableInfo(MsgTableName).Any())
                                        {
                                            // Message_To_ID and the per-user tables that follow
                                            // use the same load, filter and delete pattern as
                                            // Student_Notice above.
                                            var cct = _sqLiteConnection.Table<Message_To_ID>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<Message_To_ID>(item);
                                                    }
                                                }

                                            }
                                        }
                                        string CHAT_HISTORY_SQLTableName = "CHAT_HISTORY_SQL";
                                        if (_sqLiteConnection.GetTableInfo(CHAT_HISTORY_SQLTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<CHAT_HISTORY_SQL>(item);
                                                    }
                                                }

                                            }
                                        }
                                        // Unlike the per-user tables around it, attendance and the
                                        // holidays table are dropped whole in this branch too, so
                                        // other saved accounts lose these caches as well.
                                        string SANewTableName = "Student_Attendance";
                                        if (_sqLiteConnection.GetTableInfo(SANewTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Student_Attendance>();
                                        }
                                        string SHTableName = "Student_Holidays243";
                                        if (_sqLiteConnection.GetTableInfo(SHTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Student_Holidays243>();
                                        }
                                        string SPTableName = "Student_Profile";
                                        if (_sqLiteConnection.GetTableInfo(SPTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<Student_Profile>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<Student_Profile>(item);
                                                    }
                                                }

                                            }
                                        }
                                        string SADSTableName = "StudentAcademicDetailsql";
                                        if (_sqLiteConnection.GetTableInfo(SADSTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<StudentAcademicDetailsql>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<StudentAcademicDetailsql>(item);
                                                    }
                                                }

                                            }
                                        }
                                        string SCTableName = "Student_contact";
                                        if (_sqLiteConnection.GetTableInfo(SCTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<Student_contact>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<Student_contact>(item);
                                                    }
                                                }

                                            }
                                        }
                                        string DATableName = "DailActivity_Sql";
                                        if (_sqLiteConnection.GetTableInfo(DATableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<DailActivity_Sql>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<DailActivity_Sql>(item);
                                                    }
                                                }

                                            }
                                        }
                                        string DADTableName = "Daily_Act_date_Sql";
                                        if (_sqLiteConnection.GetTableInfo(DADTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<Daily_Act_date_Sql>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<Daily_Act_date_Sql>(item);
                                                    }
                                                }

                                            }
                                        }
                                        string SNTableName = "Student_News";
                                        if (_sqLiteConnection.GetTableInfo(SNTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<Student_News>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<Student_News>(item);
                                                    }
                                                }

                                            }
                                        }
                                        string TDATableName = "Teacher_Daily_Ayid";
                                        if (_sqLiteConnection.GetTableInfo(TDATableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<Teacher_Daily_Ayid>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<Teacher_Daily_Ayid>(item);
                                                    }
                                                }

                                            }
                                        }
                                        string SEVTableName = "Sql_Event";
                                        if (_sqLiteConnection.GetTableInfo(SEVTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<Sql_Event>().ToList();
                                            if (cct.Any())
                                            {
                                                // Sql_Event keys its rows by ID1 rather than ID, so
                                                // ID1 values are what get passed to Delete here.
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID1);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<Sql_Event>(item);
                                                    }
                                                }

                                            }
                                        }
                                        // Only this user's entries are removed from Sql_Accounts,
                                        // which leaves other saved accounts in place and keeps the
                                        // count used by the branch test above meaningful for them.
                                        string SACTableName = "Sql_Accounts";
                                        if (_sqLiteConnection.GetTableInfo(SACTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<Sql_Accounts>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<Sql_Accounts>(item);
                                                    }
                                                }

                                            }
                                        }
                                        // Sql_Notice_Student_list has no per-user filter and is
                                        // dropped entirely, just as in the single-account branch.
                                        string SNSLTableName = "Sql_Notice_Student_list";
                                        if (_sqLiteConnection.GetTableInfo(SNSLTableName).Any())
                                        {
                                            _sqLiteConnection.DropTable<Sql_Notice_Student_list>();
                                        }
                                        // Staff_Notice is the last table handled, and after this
                                        // block both branches meet at the navigation back to
                                        // Login.
                                        string SFNTableName = "Staff_Notice";
                                        if (_sqLiteConnection.GetTableInfo(SFNTableName).Any())
                                        {
                                            var cct = _sqLiteConnection.Table<Staff_Notice>().ToList();
                                            if (cct.Any())
                                            {
                                                var ct = cct.Where(c => c.user_id == data.user_id).Select(c => c.ID);
                                                if (ct.Any())
                                                {
                                                    foreach (var item in ct)
                                                    {
                                                        _sqLiteConnection.Delete<Staff_Notice>(item);
                                                    }
                                                }
                                            }

                                        }

                                    }
                                    #endregion
                                    // Starts a new navigation stack rooted at Login with its bar
                                    // hidden and makes it the app's main page, so the stack that
                                    // led to this page no longer sits under the new root.
                                    var nextpage = new NavigationPage(new Login());
                                    NavigationPage.SetHasNavigationBar(nextpage.CurrentPage, false);
                                    Application.Current.MainPage = nextpage;
                                    // The popup is removed and the success alert shown only after
                                    // the main page has been swapped.
                                    await Navigation.RemovePopupPageAsync(loadingPage);
                                    await DisplayAlert("Notification", "Password is successfully changed !!!", "OK");
                                    // Finally removes this page from its navigation stack.
                                    Navigation.RemovePage(this);
                                }
                                else
                                {
                                    // Reached for any body other than the quoted success string.
                                    // Local data and the stored login row are left unchanged in
                                    // this case.
                                    await Navigation.RemovePopupPageAsync(loadingPage);
                                    await DisplayAlert("Notification", "Password is not changed please Try Again !!!", "OK");
                                }
                            }
                            else
                            {
                                // The trimmed new and confirm values differ, so nothing is sent
                                // and nothing local changes.
                                await Navigation.RemovePopupPageAsync(loadingPage);
                                await DisplayAlert("Notification", "Confirm password is not matching", "OK");
                            }
                        }
                    }
                }
                else
                {
                    // CrossConnectivity reports no network. The local database is not read and
                    // nothing is sent.
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Internet !!!", "OK");
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try lands here, whether from the stored-login read,
                // Uri construction, the HTTP call or the table clearing, and it is reported only
                // as a generic retry. The clearing steps run without a transaction, so tables
                // cleared before an exception stay cleared.
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "Please Try Again !!!", "OK");
            }
        }
    }
}
