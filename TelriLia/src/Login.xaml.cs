/*
 * Drives the app's login screen on top of a local SQLite database: the constructor creates any
 * missing tables and resets the single session row (primary key 1 in Student_login), and SignUP
 * checks typed credentials against accounts cached in Sql_Accounts before falling back to the
 * server's getLogin call. After a server login, SignUP writes row 1 and then calls Student or
 * Staff according to LoginType. Those methods read row 1 back, download the photo and profile,
 * rewrite row 1 with the full profile, append the account to Sql_Accounts and replace
 * Application.Current.MainPage. Every failure path resets row 1 the same way. A second panel runs
 * a forgot-password request built from the username, date of birth and mobile number.
 */
using TelriLia.Classes.DATA;
using TelriLia.Teacher;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms;
using XamarinForms.SQLite;

namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Opened once in the constructor and shared by every method here. Row 1 of Student_login
        /// is the current session, and Sql_Accounts holds accounts cached for offline login.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
       public ObservableCollection<LOGIN_STUDENT> dt { get; set; }
       
        /// <summary>
        /// Set by SignUP from the trimmed entry texts. Staff reads id again, so Staff must run only
        /// after SignUP has filled it.
        /// </summary>
        private string id;
        private string pwd;
        public Login()
        {
            InitializeComponent();
            // create_table must run before the Update below, because on a fresh install the
            // Student_login table and its seed row exist only after it.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            create_table();
            // sqlite-net's Update replaces every column of the row with primary key 1, so all
            // fields except user_id go back to their defaults. Each time the page is built, the
            // stored session is wiped. If no row 1 exists, nothing is written.
            _sqLiteConnection.Update(new Student_login() { ID = 1, user_id = "hello" });
            dt = new ObservableCollection<LOGIN_STUDENT>();

        }

        /// <summary>
        /// Login handler. It shows a loading popup, tries the offline account cache, then the
        /// server, and every branch removes the popup before showing an alert or leaving the page.
        /// </summary>
        private async void SignUP(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);

            // Blank or null username or password stops here, before any database or network work.
            if ((UserName.Text == "" || UserName.Text == null) || (Pwd.Text == "" || Pwd.Text == null))
            {
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "Please Enter Proper Credentials", "OK");
            }

            else
            {
                try
                {
                    id = UserName.Text.Trim();
                    pwd = Pwd.Text.Trim();
                    // Loads the whole Sql_Accounts table into memory and filters it with LINQ. A
                    // match needs both the stored gov_Id and the password to equal the trimmed
                    // input exactly.
                    List<Sql_Accounts> d = _sqLiteConnection.Table<Sql_Accounts>().ToList();
                    var query = d.Where(c => c.gov_Id  == id && c.password == pwd);
                    if (query.Any())
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        // A cached match signs in without any network call. If the user chooses
                        // cancel, nothing is written and the loading popup is already gone.
                        bool confirm = await DisplayAlert("Notification", "User Already Exist !! do you want to continue with this account ??", "OK", "cancel");
                        if (confirm)
                        {
                            // Each matching row rewrites session row 1 and replaces MainPage, so
                            // with duplicates the last row decides the final state.
                            foreach (var l in query)
                            {
                                // LoginType "1" opens the student shell (MainPage); any other
                                // value opens the staff shell (MainPage_Tech).
                                if (l.LoginType == "1")
                                {
                                    // Copies every cached column into row 1, including the photo
                                    // bytes in DBytes, so the main page can show the profile
                                    // without downloading it.
                                    _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = l.LoginType, form_id = l.form_id, form_name = l.form_name, user_id = l.user_id, password = l.password, user_name = l.user_name, INS_ID = l.INS_ID, Full_Name = l.Full_Name, Email = l.Email, classes = l.classes, Div = l.Div, DOB = l.DOB, Gender = l.Gender, GR = l.GR, Roll = l.Roll, photo_path = l.photo_path, DBytes = l.DBytes , gov_Id = l.gov_Id });

                                    Application.Current.MainPage = new MainPage();
                                    Navigation.PopAllPopupAsync();
                                }
                                else
                                {
                                    _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = l.LoginType, form_id = l.form_id, form_name = l.form_name, user_id = l.user_id, password = l.password, user_name = l.user_name, INS_ID = l.INS_ID, Full_Name = l.Full_Name, Email = l.Email, classes = l.classes, Div = l.Div, DOB = l.DOB, Gender = l.Gender, GR = l.GR, Roll = l.Roll, photo_path = l.photo_path, DBytes = l.DBytes, gov_Id = l.gov_Id });
                                    Application.Current.MainPage = new MainPage_Tech();
                                    Navigation.PopAllPopupAsync();
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no cached match, the server path needs a connection. Offline, the
                        // else branch resets the session row and reports no internet.
                        string status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                        if (status == "Connected")
                        {
                            // The typed id and password are URI-escaped so characters such as & or
                            // spaces do not break the query string.
                            var uri = new Uri(App.Server + "/School_API/api/getLogin?username=" + Uri.EscapeDataString(id) + "&password=" + Uri.EscapeDataString(pwd));
                            using (var client = new HttpClient())
                            {
                                // GetStringAsync throws on a non-success HTTP status. That jumps
                                // to the catch below, which resets row 1 and asks the user to try
                                // again.
                                var content = await client.GetStringAsync(uri);

                                // The server signals bad credentials with a body that is the JSON
                                // string "error", quotes included, so the literal is compared with
                                // its escaped quotes.
                                if (content == "\"error\"")
                                {
                                    await Navigation.RemovePopupPageAsync(loadingPage);

                                    var m = await DisplayAlert("Notification", "Invalid USERNAME or PASSWORD", "OK", "CANCEL");

                                    // bool.ToString() yields "True" only when OK was pressed, so
                                    // only OK clears both entry fields.
                                    if (m.ToString() == "True")
                                    {
                                        UserName.Text = "";
                                        Pwd.Text = "";
                                    }
                                }
                                else
                                {
                                    // formNames collects the lower-cased form names into one
                                    // comma-separated string. Example: form_data named "Fees" then
                                    // "Exam" gives "fees,exam". With no form_data, formNames stays
                                    // null.
                                    string formNames = null;
                                    int k = 0;
                                    // A body of "null" deserializes to null, and the next line
                                    // then throws into the catch below.
                                    Login_teacher jsonObject = JsonConvert.DeserializeObject<Login_teacher>(content);
                                    if (jsonObject.form_data != null)
                                    {
                                        foreach (var j in jsonObject.form_data)
                                        {
                                            if (k == 0)
                                            {
                                                formNames = j.form_name.ToLower();
                                                k = 1;
                                            }
                                            else
                                            {
                                                formNames = formNames + "," + j.form_name.ToLower();
                                            }
                                        }
                                    }
                                    if (jsonObject.photo_path == null || jsonObject.photo_path == "")
                                    {
                                        // The first seven characters of user_id are stored as
                                        // INS_ID. A user_id shorter than seven characters makes
                                        // Substring throw, and the catch resets the session.
                                        var INS_id_with_empty_photo = jsonObject.user_id.Substring(0, 7);
                                        // Writes only the login fields; the profile columns stay
                                        // empty until Student or Staff fills them. gov_Id takes
                                        // the server's user_name, and the password saved is the
                                        // one the user typed.
                                        _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = jsonObject.loginType, user_id = jsonObject.user_id, password = pwd, user_name = jsonObject.name, form_name = formNames, gov_Id = jsonObject.user_name, photo_path = "", INS_ID = INS_id_with_empty_photo });
                                    }
                                    else
                                    {
                                        var INS_id_with_photo = jsonObject.user_id.Substring(0, 7);
                                        // Drops the first two characters of the server's photo
                                        // path and puts it after App.Server + "/School_portal".
                                        // Example: "xy/img/p.png" becomes App.Server +
                                        // "/School_portal/img/p.png".
                                        _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = jsonObject.loginType, gov_Id = jsonObject.user_name, user_id = jsonObject.user_id, password = pwd, user_name = jsonObject.name, form_name = formNames, photo_path = App.Server + "/School_portal" + jsonObject.photo_path.Substring(2), INS_ID = INS_id_with_photo });
                                    }
                                    // Reads row 1 back to choose the profile loader. Both loaders
                                    // catch their own exceptions, so the popup removal after them
                                    // still runs.
                                    if (_sqLiteConnection.Get<Student_login>(1).LoginType == "1")
                                    {
                                        await Student();
                                        await Navigation.RemovePopupPageAsync(loadingPage);
                                    }
                                    else
                                    {
                                        await Staff();
                                        await Navigation.RemovePopupPageAsync(loadingPage);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Same reset as in the constructor, so a failed attempt leaves no
                            // partial session behind.
                            _sqLiteConnection.Update(new Student_login() { ID = 1, user_id = "hello" });
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "No Internet", "OK");
                        }
                    }
                }
                catch (Exception d)
                {
                    // Any exception in the try block lands here, including bad JSON, HTTP errors
                    // and short user ids. It resets row 1, removes the popup and asks for a retry.
                    _sqLiteConnection.Update(new Student_login() { ID = 1, user_id = "hello" });
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "Please Try Again", "OK");

                }
            }
        }

        /// <summary>
        /// Completes a staff login from session row 1. It downloads the photo and the staff
        /// profile, rewrites row 1, adds the account to Sql_Accounts for later offline logins and
        /// switches to MainPage_Tech.
        /// </summary>
        public async Task Staff()
        {
            try
            {
                string status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

                if (status == "Connected")
                {

                    // Get throws if row 1 is missing. The catch at the bottom then resets the
                    // session without showing an alert.
                    Student_login obj = _sqLiteConnection.Get<Student_login>(1);
                    byte[] a;
                    using (var client = new HttpClient())
                    {
                        if (obj.photo_path == null || obj.photo_path == "")
                        {
                            // A staff member with no photo path gets the server's default avatar
                            // image, so DBytes is always set on success.
                            a = await client.GetByteArrayAsync(App.Server + "/School_portal/dist/img/avatar04.png");
                        }
                        else
                        {
                            a = await client.GetByteArrayAsync(obj.photo_path);
                        }

                    }
                    string FullName=null;
                    string Email = null;
                    string qualification = null;
                    string designation =null;
                    string department =null;
                    string Gender = null;
                    string Dob = null;
                    // The staff profile is looked up by the id field that SignUP filled from the
                    // username entry, not by the user_id stored in row 1.
                    var uri = new Uri(App.Server + "/School_API/api/Staff?staffid=" + Uri.EscapeDataString(id));
                    using (var client = new HttpClient())
                    {
                        var content = await client.GetStringAsync(uri);

                        TelriLia.Classes.DATA.TeacherData.ProfileData_Tech[] jsonObject = JsonConvert.DeserializeObject<TelriLia.Classes.DATA.TeacherData.ProfileData_Tech[]>(content);

                        // If the array has several entries, the last one wins. Inside each entry,
                        // the last academic record supplies qualification, designation and
                        // department. An empty array leaves all of them null.
                        foreach (var jsonChild in jsonObject)
                        {
                            // Concatenating a null part gives an empty string. Example: fname "A",
                            // mname null, lname "B" gives "A  B", with two spaces.
                            FullName = jsonChild.fname +" "+ jsonChild.mname +" "+ jsonChild.lname;
                            Email = jsonChild.email;
                            Gender = jsonChild.gender;
                            Dob = jsonChild.dob;
                            foreach(var staffAcademic in jsonChild.staffAcademicArray)
                            {
                                qualification = staffAcademic.qualification;
                                designation = staffAcademic.designation;
                                department = staffAcademic.department;
                            }
                        }

                    }
                    // Staff fields go into the student-named columns: department into Div,
                    // qualification into classes and designation into Roll. Readers of row 1 must
                    // map them back the same way.
                    _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = obj.LoginType, form_id = obj.form_id, form_name = obj.form_name, user_id = obj.user_id, password = obj.password, user_name = obj.user_name, INS_ID = obj.INS_ID, Full_Name = FullName, Email = Email, DOB = Dob, Gender = Gender, Div = department, classes = qualification, Roll = designation, DBytes = a, GR = obj.GR, photo_path = obj.photo_path , gov_Id = obj.gov_Id});

                    // Insert always adds a new row. SignUP reaches this path only when no cached
                    // row matched gov_Id and password, and the new row makes the next identical
                    // login work offline.
                    _sqLiteConnection.Insert(new Sql_Accounts() { LoginType = obj.LoginType, form_id = obj.form_id, form_name = obj.form_name, user_id = obj.user_id, password = obj.password, user_name = obj.user_name, INS_ID = obj.INS_ID, Full_Name = FullName, Email = Email, DOB = Dob, Gender = Gender, Div = department, classes = qualification, Roll = designation, DBytes = a, GR = obj.GR, photo_path = obj.photo_path , gov_Id = obj.gov_Id});

                    Application.Current.MainPage = new MainPage_Tech();
                }
                else
                {
                    // The connection dropped after SignUP's own check, so the session is reset and
                    // the user is told there is no internet.
                    _sqLiteConnection.Update(new Student_login() { ID = 1, user_id = "hello" });
                    await DisplayAlert("Notification", "No Internet", "OK");
                }

            }
            catch (Exception)
            {
                // Errors are swallowed after the session reset. The user sees no message, and
                // SignUP then removes the loading popup.
                _sqLiteConnection.Update(new Student_login() { ID = 1, user_id = "hello" });
            }

        }



        /// <summary>
        /// Switches from the login panel to the forgot-password panel. Button_Clicked_1 switches
        /// back.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Login_stck.IsVisible = false;
            Forget_stack.IsVisible = true;
        }

        /// <summary>
        /// Forgot-password handler. It sends username, date of birth and mobile number to the
        /// server and shows each returned password in an alert.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);

            try
            {
                string status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (status == "Connected")
                {
                    if ((username.Text == "" || username.Text == null) || (mob.Text == "" || mob.Text == null))
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "Please Fill All The Details !!!", "OK");
                    }
                    else
                    {
                        string MonthName;
                        string dob;
                        // Month numbers 1 to 12 map to three-letter names. The server expects the
                        // date as day-Mon-year, so a birth date of 5 March 2010 becomes
                        // "5-Mar-2010" with no zero padding.
                        MonthName = getMonthName(DOB.Date.Month.ToString());
                        dob = DOB.Date.Day +"-"+ MonthName +"-"+ DOB.Date.Year;
                        var uri = new Uri(App.Server + "/School_API/api/ForgotPassword?user_name=" + username.Text.Trim() + "&dob=" + dob + "&mobile=" + mob.Text.Trim());
                        // flag records a failed request from the inner catch so the popup can be
                        // removed and the alert shown outside it.
                        int flag=0;
                        try
                        {
                            using (var client = new HttpClient())
                            {
                                var content = await client.GetStringAsync(uri);
                                forget_Pwd[] jsonObject = JsonConvert.DeserializeObject<forget_Pwd[]>(content);
                                // One alert is shown per returned entry. An empty array shows none
                                // but still returns to the login panel.
                                foreach (var jsonChild in jsonObject)
                                {
                                    var Pwd = "Your Password is : " + jsonChild.password;
                                    await DisplayAlert("Notification", Pwd, "OK");
                                }
                                Forget_stack.IsVisible = false;
                                Login_stck.IsVisible = true;
                                // On success the popup is removed only after every alert has been
                                // closed.
                                await Navigation.RemovePopupPageAsync(loadingPage);

                            }

                        }
                        catch(Exception)
                        {
                            // Any network or JSON error sets the flag instead of rethrowing, so
                            // the outer catch does not also handle it.
                            flag = 1;
                        }

                        if (flag == 1)
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "Please Try Again !!!", "OK");
                            return;
                        }
                    }
                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                    await DisplayAlert("Notification", "No Internet !!!", "OK");
                }
            }
            catch (Exception d)
            {
                // Reached by errors outside the inner try, such as reading the entry or date
                // controls.
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "Please Try Again !!!", "OK");
            }

          
        }


        /// <summary>
        /// Completes a student login the same way Staff does, but looks the profile up by the
        /// user_id stored in row 1 and opens MainPage.
        /// </summary>
        public async Task Student()
        {
            try
            {
                string status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

                if (status == "Connected")
                {

                    Student_login obj = _sqLiteConnection.Get<Student_login>(1);
                    byte[] Image;
                    using (var client = new HttpClient())
                    {
                        if (obj.photo_path == null || obj.photo_path == "")
                        {
                            // As in Staff, a missing photo path falls back to the default avatar,
                            // so DBytes is always filled.
                            Image = await client.GetByteArrayAsync(App.Server + "/School_portal/dist/img/avatar04.png");
                        }
                        else
                        {
                            Image = await client.GetByteArrayAsync(obj.photo_path);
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
                    var uri = new Uri(App.Server + "/School_API/api/student?studid=" + obj.user_id);

                    using (var client = new HttpClient())
                    {
                        var content = await client.GetStringAsync(uri);

                        // If the array has several entries, the last one wins. An empty array
                        // leaves every profile field null.
                        ProfileData[] jsonObject = JsonConvert.DeserializeObject<ProfileData[]>(content);

                        foreach (var jsonChild in jsonObject)
                        {
                            FullName = jsonChild.fname +" "+ jsonChild.mname +" "+ jsonChild.lname;
                            Email = jsonChild.studemail;
                            Gender = jsonChild.gender;
                            Dob = jsonChild.dob;
                            // First() throws when a student has no academic records. The catch
                            // then resets the session and the login ends with no message.
                            var c = jsonChild.studAcademicArray.First();
                            Class = c.class_name;
                            Div = c.div_name;
                            Roll = c.roll_no;
                            Gr = c.grno;
                        }

                    }


                    // Rewrites row 1 with the profile and photo bytes while keeping the login
                    // fields written by SignUP.
                    _sqLiteConnection.Update(new Student_login() { ID = 1, LoginType = obj.LoginType, form_id = obj.form_id, form_name = obj.form_name, user_id = obj.user_id, password = obj.password, user_name = obj.user_name, INS_ID = obj.INS_ID, Full_Name = FullName,Email=Email,classes=Class,Div=Div,DOB=Dob,Gender=Gender,GR=Gr,Roll=Roll,photo_path=obj.photo_path,DBytes=Image, gov_Id = obj.gov_Id });

                    // Caches the whole account, photo included, in Sql_Accounts, so SignUP's
                    // offline check can match it next time.
                    _sqLiteConnection.Insert(new Sql_Accounts() { LoginType = obj.LoginType, form_id = obj.form_id, form_name = obj.form_name, user_id = obj.user_id, password = obj.password, user_name = obj.user_name, INS_ID = obj.INS_ID, Full_Name = FullName, Email = Email, classes = Class, Div = Div, DOB = Dob, Gender = Gender, GR = Gr, Roll = Roll, photo_path = obj.photo_path, DBytes = Image, gov_Id = obj.gov_Id });
                    Application.Current.MainPage = new MainPage();
                }
                else
                {
                    _sqLiteConnection.Update(new Student_login() { ID = 1, user_id = "hello" });
                    await DisplayAlert("Notification", "No Internet", "OK");
                }

            }
            catch (Exception)
            {
                // Same silent reset as in Staff. SignUP removes the loading popup after this
                // returns.
                _sqLiteConnection.Update(new Student_login() { ID = 1, user_id = "hello" });
            }

        }


        private void Button_Clicked_1(object sender, EventArgs e)
        {
            Login_stck.IsVisible = true;
            Forget_stack.IsVisible = false;
        }


        /// <summary>
        /// Takes the month as its decimal string ("1" to "12") and returns a three-letter English
        /// abbreviation. Any other input returns an empty string.
        /// </summary>
        private string getMonthName(string mntID)
        {
            var month = "";
            if (mntID == "1")
            {
                month = "Jan";
            }
            else if (mntID == "2")
            {
                month = "Feb";
            }
            else if (mntID == "3")
            {
                month = "Mar";
            }
            else if (mntID == "4")
            {
                month = "Apr";
            }
            else if (mntID == "5")
            {
                month = "May";
            }
            else if (mntID == "6")
            {
                month = "Jun";
            }
            else if (mntID == "7")
            {
                month = "Jul";
            }
            else if (mntID == "8")
            {
                month = "Aug";
            }
            else if (mntID == "9")
            {
                month = "Sep";
            }
            else if (mntID == "10")
            {
                month = "Oct";
            }
            else if (mntID == "11")
            {
                month = "Nov";
            }
            else if (mntID == "12")
            {
                month = "Dec";
            }
            return month;
        }



        /// <summary>
        /// Creates each table only when GetTableInfo reports no columns for its name, so calling it
        /// on every page load does not touch existing data.
        /// </summary>
        public void create_table()
        {
            try
            {
                String LoginTable = "Student_login";

                // Student_login gets exactly one seed row when the table is created. The rest of
                // the page reads and updates row 1 by primary key, so it relies on this row being
                // stored with ID 1.
                if (!_sqLiteConnection.GetTableInfo(LoginTable).Any())
                {
                    _sqLiteConnection.CreateTable<Student_login>();
                    _sqLiteConnection.Insert(new Student_login() { user_id = "hello" });
                }

                String PostTable = "Student_Notice";
                if (!_sqLiteConnection.GetTableInfo(PostTable).Any())
                {
                    _sqLiteConnection.CreateTable<Student_Notice>();
                }

                String MessageToIDTable = "Message_To_ID";
                if (!_sqLiteConnection.GetTableInfo(MessageToIDTable).Any())
                {
                    // Message_To_ID is also seeded with a single row at creation.
                    _sqLiteConnection.CreateTable<Message_To_ID>();
                    _sqLiteConnection.Insert(new Message_To_ID() { TO_ID_SQL = "" });
                }

                String ChatHistoryTable = "CHAT_HISTORY_SQL";
                if (!_sqLiteConnection.GetTableInfo(ChatHistoryTable).Any())
                {
                    _sqLiteConnection.CreateTable<CHAT_HISTORY_SQL>();
                }

                String atendence = "Student_Attendance";
                if (!_sqLiteConnection.GetTableInfo(atendence).Any())
                {
                    _sqLiteConnection.CreateTable<Student_Attendance>();

                }

                String holidays = "Student_Holidays243";
                if (!_sqLiteConnection.GetTableInfo(holidays).Any())
                {
                    _sqLiteConnection.CreateTable<Student_Holidays243>();

                }

                String profile = "Student_Profile";
                if (!_sqLiteConnection.GetTableInfo(profile).Any())
                {
                    _sqLiteConnection.CreateTable<Student_Profile>();

                }

                String StudentAcademicDetail = "StudentAcademicDetailsql";
                if (!_sqLiteConnection.GetTableInfo(StudentAcademicDetail).Any())
                {
                    _sqLiteConnection.CreateTable<XamarinForms.SQLite.StudentAcademicDetailsql>();

                }

                String Student_contact = "Student_contact";
                if (!_sqLiteConnection.GetTableInfo(Student_contact).Any())
                {
                    _sqLiteConnection.CreateTable<Student_contact>();
                    

                }

                String DailActivity_Sql = "DailActivity_Sql";
                if (!_sqLiteConnection.GetTableInfo(DailActivity_Sql).Any())
                {
                    _sqLiteConnection.CreateTable<DailActivity_Sql>();

                }




                String Daily_Act_date_Sql = "Daily_Act_date_Sql";
                if (!_sqLiteConnection.GetTableInfo(Daily_Act_date_Sql).Any())
                {
                    _sqLiteConnection.CreateTable<Daily_Act_date_Sql>();

                }

              



                
                String Student_News = "Student_News";
                if (!_sqLiteConnection.GetTableInfo(Student_News).Any())
                {
                    _sqLiteConnection.CreateTable<Student_News>();


                }


                String Teacher_Daily_Ayid = "Teacher_Daily_Ayid";
                if (!_sqLiteConnection.GetTableInfo(Teacher_Daily_Ayid).Any())
                {
                    _sqLiteConnection.CreateTable<Teacher_Daily_Ayid>();

                }

                String Sql_Event = "Sql_Event";
                if (!_sqLiteConnection.GetTableInfo(Sql_Event).Any())
                {
                    _sqLiteConnection.CreateTable<Sql_Event>();

                }

                // Sql_Accounts is the offline account cache read by SignUP and appended to by
                // Student and Staff.
                String Sql_Accounts = "Sql_Accounts";
                if (!_sqLiteConnection.GetTableInfo(Sql_Accounts).Any())
                {
                    _sqLiteConnection.CreateTable<Sql_Accounts>();

                }
                String Sql_Notice_Student_list = "Sql_Notice_Student_list";
                if (!_sqLiteConnection.GetTableInfo(Sql_Notice_Student_list).Any())
                {
                    _sqLiteConnection.CreateTable<Sql_Notice_Student_list>();

                }
                String Staff_Notice = "Staff_Notice";
                if (!_sqLiteConnection.GetTableInfo(Staff_Notice).Any())
                {
                    _sqLiteConnection.CreateTable<Staff_Notice>();

                }

            }
            catch (Exception)
            {

            }

        }
    }
}
