/*
 * Drives the login popup: it validates the entered credentials, rejects an identifier already
 * saved in the local Sql_Accounts table, asks the school API to log in, and writes the returned
 * account into the Student_login row with ID 1. That row's LoginType then picks Student() or
 * Staff(). Each of these downloads the photo and profile, rewrites row 1, appends a copy to
 * Sql_Accounts and replaces the app's main page. A second panel in the same popup asks the server
 * for a forgotten password by user name, birth date and mobile number. The constructor first
 * creates any missing local SQLite tables, so the row-1 reads and writes have tables to work on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelriLia.Classes.DATA;
using System.Collections.ObjectModel;
using TelriLia.Teacher;

using System.Net.Http;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using XamForms.Controls;
using Plugin.Connectivity;
using SQLite;
using XamarinForms.SQLite;

namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class loginPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Public Variable Declaration
        /// <summary>
        /// Connection from the platform ISQLite dependency service; every table read and write on
        /// this page goes through it.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;

        /// <summary>
        /// Trimmed identifier typed in SignUP; Staff() reuses it as the staff id in its query, so
        /// Staff() depends on SignUP having set it first.
        /// </summary>
        String id;
        /// <summary>
        /// Trimmed password from SignUP, stored into row 1 together with the server's login result.
        /// </summary>
        String pwd;
        String NAV;
        public ObservableCollection<LOGIN_STUDENT> dt { get; set; }

        #endregion

        /// <summary>
        /// Nav is stored in NAV. create_table must run here, before any handler, since SignUP,
        /// Student() and Staff() read Sql_Accounts and Student_login row 1.
        /// </summary>
        public loginPopupPage(String Nav)
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection(); // Get Connection For SQL Database
            NAV = Nav;

            create_table();
            dt = new ObservableCollection<LOGIN_STUDENT>();
        }

        // Sign Up Button Event(For Login)
        private async void SignUP(object sender, EventArgs e)
        {
            // The loading popup is pushed before validation, so every exit branch below removes it
            // before showing its alert.
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage, true);
            if (UserName.Text == "" || UserName.Text == null || Pwd.Text == "" || Pwd.Text == null)
            {
                await Navigation.RemovePopupPageAsync(loadingPage, true);
                await DisplayAlert("Notification", "Please Enter Proper Credentials", "OK");
            }
            else
            {
                try
                {
                    id = UserName.Text.Trim();
                    pwd = Pwd.Text.Trim();

                    // Loads all saved accounts and compares their gov_Id, which holds the server's
                    // user_name, with the typed identifier; a match stops the login before any
                    // network call.
                    if (_sqLiteConnection.Table<Sql_Accounts>().ToList().Where(c => c.gov_Id == id).Any())
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        await DisplayAlert("Notification", "User Already Exist", "OK");
                    }
                    else if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
                    {
                        // Both values are escaped, so characters such as & or + in a password
                        // cannot split the query string.
                        var uri = new Uri(App.Server + "/School_API/api/getLogin?username=" + Uri.EscapeDataString(id) + "&password=" + Uri.EscapeDataString(pwd));
                        using (HttpClient client = new HttpClient())
                        {
                            var result = await client.GetStringAsync(uri);
                            // The API reports a failed login as the JSON string literal "error",
                            // quotes included, so the raw body is compared before any
                            // deserializing.
                            if (result == "\"error\"")
                            {
                                await Navigation.RemovePopupPageAsync(loadingPage, true);
                                // The two-button alert returns true for OK; only then are both
                                // fields cleared, while CANCEL keeps what was typed.
                                if ((await DisplayAlert("Notification", "Invalid USERNAME or PASSWORD", "OK", "CANCEL")).ToString() == "True")
                                {
                                    UserName.Text = "";
                                    Pwd.Text = "";
                                }
                            }
                            else
                            {
                                string form_save = null;
                                // k marks whether the first name has been written, so commas go
                                // only between names: forms Attendance and Notice give
                                // "attendance,notice"; no form_data leaves form_save null.
                                int k = 0;
                                Login_teacher obj = JsonConvert.DeserializeObject<Login_teacher>(result); // To Deserialize JSON
                                if (obj.form_data != null)
                                {
                                    foreach (var x in obj.form_data)
                                    {
                                        if (k == 0)
                                        {
                                            form_save = x.form_name.ToLower();
                                            k = 1;
                                        }
                                        else
                                        {
                                            form_save = form_save + "," + x.form_name.ToLower();
                                        }
                                    }
                                }
                                if (obj.photo_path == null || obj.photo_path == "")
                                {
                                    // INS_ID is the first seven characters of user_id, e.g.
                                    // "AB12345678" gives "AB12345"; a shorter user_id throws,
                                    // which the catch below turns into Please Try Again.
                                    string instr = obj.user_id.Substring(0, 7);
                                    _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = obj.loginType, user_id = obj.user_id, password = pwd, user_name = obj.name, form_name = form_save, gov_Id = obj.user_name, photo_path = "", INS_ID = instr });
                                }
                                else
                                {
                                    string instr = obj.user_id.Substring(0, 7);
                                    // photo_path drops its first two characters and is joined
                                    // under /School_portal, so "~/img/p.jpg" becomes App.Server +
                                    // "/School_portal/img/p.jpg".
                                    _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = obj.loginType, gov_Id = obj.user_name, user_id = obj.user_id, password = pwd, user_name = obj.name, form_name = form_save, photo_path = App.Server + "/School_portal" + obj.photo_path.Substring(2), INS_ID = instr });
                                }
                                // Row 1 is read back to choose the follow-up: LoginType "1" loads
                                // student data, any other value loads staff data.
                                if (_sqLiteConnection.Get<Student_login>(1).LoginType == "1")
                                {
                                    await Student();
                                    await Navigation.RemovePopupPageAsync(loadingPage, true);
                                }
                                else
                                {
                                    await Staff();
                                    await Navigation.RemovePopupPageAsync(loadingPage, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        // Connectivity is checked only after the duplicate check, so a duplicate
                        // identifier is reported even offline.
                        await DisplayAlert("Notification", "No Internet", "OK");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure above ends here, including HTTP errors, unreadable JSON and
                    // exceptions thrown inside the awaited Student() or Staff().
                    await Navigation.RemovePopupPageAsync(loadingPage, true);
                    await DisplayAlert("Notification", "Please Try Again", "OK");
                }
            }
        }

        // For Saving Teacher Data
        public async Task Staff()
        {
            // Expects row 1 to hold the login just written by SignUP; offline it only shows an
            // alert, leaving row 1 updated but adding no Sql_Accounts entry.
            if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
            {
                // Supplies the ids, LoginType, password and photo_path that are copied forward
                // unchanged.
                Student_login s = _sqLiteConnection.Get<Student_login>(1);//Get Username, Password From SQL 
                Byte[] bytes;
                using (HttpClient client = new HttpClient())
                {
                    if (s.photo_path == null || s.photo_path == "")
                    {
                        // An empty photo_path falls back to the portal's default avatar image, so
                        // DBytes gets an image either way.
                        bytes = await client.GetByteArrayAsync(App.Server + "/School_portal/dist/img/avatar04.png");
                    }
                    else
                    {
                        bytes = await client.GetByteArrayAsync(s.photo_path);
                    }
                }

                string FullName = null;
                string Email = null;
                string qualification = null;
                string designation = null;
                string department = null;
                string Gender = null;
                string Dob = null;
                // Queries by the typed identifier in the id field, not by the user_id stored in
                // row 1.
                var uri = new Uri(App.Server + "/School_API/api/Staff?staffid=" + Uri.EscapeDataString(id));
                using (HttpClient client = new HttpClient())
                {
                    var result = await client.GetStringAsync(uri);
                    TelriLia.Classes.DATA.TeacherData.ProfileData_Tech[] obj = JsonConvert.DeserializeObject< TelriLia.Classes.DATA.TeacherData.ProfileData_Tech[]>(result);
                    // Each record overwrites the previous values, so with several records the last
                    // one wins; within it, the last academic entry supplies qualification,
                    // designation and department.
                    foreach (var x in obj)
                    {
                        FullName = x.fname + " " + x.mname + " " + x.lname;
                        Email = x.email;
                        Gender = x.gender;
                        Dob = x.dob;
                        foreach (var y in x.staffAcademicArray)
                        {
                            qualification = y.qualification;
                            designation = y.designation;
                            department = y.department;
                        }
                    }
                }
                // Row 1 is rebuilt in full, with every column copied from s unless the profile
                // supplies it; for staff, classes holds the qualification and Roll the
                // designation.
                _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = s.LoginType, form_id = s.form_id, form_name = s.form_name, user_id = s.user_id, password = s.password, user_name = s.user_name, INS_ID = s.INS_ID, Full_Name = FullName, Email = Email, DOB = Dob, Gender = Gender, Div = department, classes = qualification, Roll = designation, DBytes = bytes, GR = s.GR, photo_path = s.photo_path, gov_Id = s.gov_Id });
                // The same data is appended to Sql_Accounts; this is the entry the duplicate check
                // in SignUP finds on a later login.
                _sqLiteConnection.Insert(new Sql_Accounts() { LoginType = s.LoginType, form_id = s.form_id, form_name = s.form_name, user_id = s.user_id, password = s.password, user_name = s.user_name, INS_ID = s.INS_ID, Full_Name = FullName, Email = Email, DOB = Dob, Gender = Gender, Div = department, classes = qualification, Roll = designation, DBytes = bytes, GR = s.GR, photo_path = s.photo_path, gov_Id = s.gov_Id });

                // MainPage is replaced before the popups close; CloseAllPopup is not awaited, so
                // this method returns while popups may still be closing.
                Application.Current.MainPage = new TelriLia.Teacher.MainPage_Tech();
                CloseAllPopup();
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
            }
        }

        /// <summary>
        /// async void, so callers cannot await it, and an exception here would not reach their
        /// catch blocks.
        /// </summary>
        private async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync();
        }

        /// <summary>
        /// Swaps the visible panel from the login form to the forgot-password form.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Login_stck.IsVisible = false;
            Forget_stack.IsVisible = true;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage, true);
            try
            {
                string Conn = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (Conn == "Connected")
                {
                    // Only user name and mobile are checked for emptiness; the birth date comes
                    // from the date picker, whose Date is a DateTime value.
                    if (username.Text == "" || username.Text == null || mob.Text == "" || mob.Text == null)
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        await DisplayAlert("Notification", "Please Fill All The Details !!!", "OK");
                        return;
                    }
                    // The date is sent as day, three-letter month and year without zero padding: 5
                    // March 2010 gives "5-Mar-2010".
                    String mon = getMonthName(DOB.Date.Month.ToString());
                    String dob = DOB.Date.Day + "-" + mon + "-" + DOB.Date.Year;
                    var uri = new Uri(App.Server + "/School_API/api/ForgotPassword?user_name=" + username.Text.Trim() + "&dob=" + dob + "&mobile=" + mob.Text.Trim());
                    // err records a failed request so the loading popup is removed and the alert
                    // shown after the inner catch.
                    int err = 0;
                    try
                    {
                        using (HttpClient client = new HttpClient())
                        {
                            var result = await client.GetStringAsync(uri);
                            TelriLia.Classes.DATA.forget_Pwd[] obj = JsonConvert.DeserializeObject<TelriLia.Classes.DATA.forget_Pwd[]>(result);
                            // One alert per returned record shows its password; an empty array
                            // shows none but still switches back to the login panel.
                            foreach (var x in obj)
                            {
                                String text = "Your Password is : " + x.password;
                                await DisplayAlert("Notification", text, "OK");
                            }
                            Forget_stack.IsVisible = false;
                            Login_stck.IsVisible = true;
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        }
                    }
                    catch (Exception)
                    {
                        err = 1;
                    }
                    if (err == 1)
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage, true);
                        await DisplayAlert("Notification", "Please Try Again !!!", "OK");
                        return;
                    }
                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage, true);
                    await DisplayAlert("Notification", "No Internet !!!", "OK");
                }
            }
            catch (Exception ex)
            {
                await Navigation.RemovePopupPageAsync(loadingPage, true);
                await DisplayAlert("Notification", "Please Try Again !!!", "OK");
            }
        }

        //For Saving Student Data
        public async Task Student()
        {
            // Mirrors Staff() for LoginType "1", but queries the profile by the user_id stored in
            // row 1 rather than the typed identifier.
            if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
            {
                Student_login s = _sqLiteConnection.Get<Student_login>(1);//Get Username, Password From SQL
                Byte[] bytes;
                using (HttpClient client = new HttpClient())
                {
                    if (s.photo_path == null || s.photo_path == "")
                    {
                        bytes = await client.GetByteArrayAsync(App.Server + "/School_portal/dist/img/avatar04.png");
                    }
                    else
                    {
                        bytes = await client.GetByteArrayAsync(s.photo_path);
                    }
                }

                string FullName = null;
                string Email = null;
                string Class = null;
                string Div = null;
                string Gr = null;
                string Roll = null;
                string Gender = null;
                string Dob = null;

                var uri = new Uri(App.Server + "/School_API/api/student?studid=" + s.user_id);
                using (HttpClient client = new HttpClient())
                {
                    var result = await client.GetStringAsync(uri);
                    ProfileData[] obj = JsonConvert.DeserializeObject<ProfileData[]>(result);
                    foreach (var x in obj)
                    {
                        FullName = x.fname + " " + x.mname + " " + x.lname;
                        Email = x.studemail;
                        Gender = x.gender;
                        Dob = x.dob;
                        // Only the first academic entry is used; an empty studAcademicArray makes
                        // First() throw, which reaches the catch in SignUP.
                        StudentAcademicDetail b = x.studAcademicArray.First();
                        Class = b.class_name;
                        Div = b.div_name;
                        Roll = b.roll_no;
                        Gr = b.grno;
                    }
                }
                // Student fields go to their own columns: classes holds the class name, Div the
                // division, Roll the roll number and GR the grno.
                _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = s.LoginType, form_id = s.form_id, form_name = s.form_name, user_id = s.user_id, password = s.password, user_name = s.user_name, INS_ID = s.INS_ID, Full_Name = FullName, Email = Email, classes = Class, Div = Div, DOB = Dob, Gender = Gender, GR = Gr, Roll = Roll, photo_path = s.photo_path, DBytes = bytes, gov_Id = s.gov_Id });
                _sqLiteConnection.Insert(new Sql_Accounts() { LoginType = s.LoginType, form_id = s.form_id, form_name = s.form_name, user_id = s.user_id, password = s.password, user_name = s.user_name, INS_ID = s.INS_ID, Full_Name = FullName, Email = Email, classes = Class, Div = Div, DOB = Dob, Gender = Gender, GR = Gr, Roll = Roll, photo_path = s.photo_path, DBytes = bytes, gov_Id = s.gov_Id });

                // Students land on MainPage, while Staff() opens MainPage_Tech instead.
                Application.Current.MainPage = new MainPage();
                CloseAllPopup();
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
            }
        }

        /// <summary>
        /// Returns from the forgot-password panel to the login panel.
        /// </summary>
        private void Button_Clicked_1(object sender, EventArgs e)
        {
            Login_stck.IsVisible = true;
            Forget_stack.IsVisible = false;
        }
        /// <summary>
        /// Maps a month number given as text, "1" to "12", to its three-letter English
        /// abbreviation; any other text yields an empty string.
        /// </summary>
        private String getMonthName(String mntID)
        {
            String M = "";
            if (mntID == "1")
            {
                M = "Jan";
            }
            else if (mntID == "2")
            {
                M = "Feb";
            }
            else if (mntID == "3")
            {
                M = "Mar";
            }
            else if (mntID == "4")
            {
                M = "Apr";
            }
            else if (mntID == "5")
            {
                M = "May";
            }
            else if (mntID == "6")
            {
                M = "Jun";
            }
            else if (mntID == "7")
            {
                M = "Jul";
            }
            else if (mntID == "8")
            {
                M = "Aug";
            }
            else if (mntID == "9")
            {
                M = "Sep";
            }
            else if (mntID == "10")
            {
                M = "Oct";
            }
            else if (mntID == "11")
            {
                M = "Nov";
            }
            else if (mntID == "12")
            {
                M = "Dec";
            }
            return M;
        }

        // Create All Tables in SQL
        public void create_table()
        {
            // Each table is created only when GetTableInfo returns no columns for its name, so
            // reopening the page leaves existing tables and their rows untouched.
            try
            {
                String table = "Student_login";
                if (!_sqLiteConnection.GetTableInfo(table).Any())
                {
                    _sqLiteConnection.CreateTable<Student_login>();
                    // A fresh Student_login table gets one placeholder row at once, because the
                    // login code here never inserts into it, only updates and reads the row with
                    // ID 1.
                    _sqLiteConnection.Insert(new Student_login()
                    {
                        user_id = "hello"
                    });
                }

                String table1 = "Student_Notice";
                if (!_sqLiteConnection.GetTableInfo(table1).Any())
                {
                    _sqLiteConnection.CreateTable<Student_Notice>();
                }

                String table2 = "Message_To_ID";
                if (!_sqLiteConnection.GetTableInfo(table2).Any())
                {
                    _sqLiteConnection.CreateTable<Message_To_ID>();
                    // Message_To_ID is likewise seeded with one placeholder row when first
                    // created.
                    _sqLiteConnection.Insert(new Message_To_ID()
                    {
                        TO_ID_SQL = ""
                    });
                }

                String table3 = "CHAT_HISTORY_SQL";
                if (!_sqLiteConnection.GetTableInfo(table3).Any())
                {
                    _sqLiteConnection.CreateTable<CHAT_HISTORY_SQL>();
                }

                String table4 = "Student_Attendance";
                if (!_sqLiteConnection.GetTableInfo(table4).Any())
                {
                    _sqLiteConnection.CreateTable<Student_Attendance>();
                }

                String table5 = "Student_Holidays243";
                if (!_sqLiteConnection.GetTableInfo(table5).Any())
                {
                    _sqLiteConnection.CreateTable<Student_Holidays243>();
                }

                String table6 = "Student_Profile";
                if (!_sqLiteConnection.GetTableInfo(table6).Any())
                {
                    _sqLiteConnection.CreateTable<Student_Profile>();
                }

                String table7 = "StudentAcademicDetailsql";
                if (!_sqLiteConnection.GetTableInfo(table7).Any())
                {
                    _sqLiteConnection.CreateTable<StudentAcademicDetailsql>();
                }

                String table8 = "Student_contact";
                if (!_sqLiteConnection.GetTableInfo(table8).Any())
                {
                    _sqLiteConnection.CreateTable<Student_contact>();
                }

                String table9 = "DailActivity_Sql";
                if (!_sqLiteConnection.GetTableInfo(table9).Any())
                {
                    _sqLiteConnection.CreateTable<DailActivity_Sql>();
                }

                String table10 = "Daily_Act_date_Sql";
                if (!_sqLiteConnection.GetTableInfo(table10).Any())
                {
                    _sqLiteConnection.CreateTable<Daily_Act_date_Sql>();
                }

                String table11 = "Student_News";
                if (!_sqLiteConnection.GetTableInfo(table11).Any())
                {
                    _sqLiteConnection.CreateTable<Student_News>();
                }

                String table12 = "Teacher_Daily_Ayid";
                if (!_sqLiteConnection.GetTableInfo(table12).Any())
                {
                    _sqLiteConnection.CreateTable<Teacher_Daily_Ayid>();
                }

                String table13 = "Sql_Event";
                if (!_sqLiteConnection.GetTableInfo(table13).Any())
                {
                    _sqLiteConnection.CreateTable<Sql_Event>();
                }

                String table14 = "Sql_Accounts";
                if (!_sqLiteConnection.GetTableInfo(table14).Any())
                {
                    _sqLiteConnection.CreateTable<Sql_Accounts>();
                }

                String table16 = "Sql_Notice_Student_list";
                if (!_sqLiteConnection.GetTableInfo(table16).Any())
                {
                    _sqLiteConnection.CreateTable<Sql_Notice_Student_list>();
                }

                String table17 = "Staff_Notice";
                if (!_sqLiteConnection.GetTableInfo(table17).Any())
                {
                    _sqLiteConnection.CreateTable<Staff_Notice>();
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining checks and is swallowed, so tables later in the
                // list may stay missing until the next call.
                return;
            }
        }
    }
}
