/*
 * Code-behind for a staff profile page. When the page appears, it reads the stored login row and
 * photo from local SQLite. If the device is online, it then fetches the staff record, fills the
 * labels, lists academic details in ListView1 and swaps the spinner for Main. Offline, or on any
 * exception, it shows a "No Internet" alert and removes the page.
 */
using TelriLia.Classes.DATA.TeacherData;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using TelriLia.Classes.DATA;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using XamarinForms.SQLite;
using Xamarin.Forms.Xaml;
namespace TelriLia.Teacher
{
	public partial class Profile_Tech : ContentPage
	{
		public ObservableCollection<ProfileData_Tech> dt { get; set;}
        public ObservableCollection<staffAcademicDetail> dt1 { get; set;}
        private readonly SQLite.SQLiteConnection _sqLiteConnection;
		public Profile_Tech ()
		{
			InitializeComponent ();
            dt = new ObservableCollection<ProfileData_Tech>();
            dt1 = new ObservableCollection<staffAcademicDetail>();
            // The connection comes from the platform's ISQLite implementation through
            // DependencyService, once per page instance.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();

        }

        public async void Profile_OnAppearing(object sender, EventArgs e)
        {
            int Error_No = 0;
            try
            {
                // Photo loading has its own empty catch, so a missing row or bad bytes leaves the
                // default picture and the rest still runs.
                try
                {
                    var data = _sqLiteConnection.Get<Student_login>(1);

                    // FromStream takes a factory, so each image load opens a new MemoryStream over
                    // the stored DBytes.
                    var retSource = ImageSource.FromStream(() => new System.IO.MemoryStream(data.DBytes));
                    await Task.Delay(100);
                    UserPic.Source = retSource;

                } catch (Exception) { }

                // Read again outside the inner try, so if row 1 is absent here, the outer catch
                // shows the alert and removes the page.
                Student_login _login = _sqLiteConnection.Get<Student_login>(1);

                var connection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if(connection == "Connected")
                {
                    var uri = new Uri(App.Server + "/School_API/api/Staff?staffid=" + _login.user_id);

                    using (var client = new HttpClient())
                    {
                        // GetStringAsync throws on a network failure or a non-success status, and
                        // that lands in the outer catch.
                        string text = await client.GetStringAsync(uri);

                        // Expects a JSON array; with several records, the labels keep the last
                        // record's values while every record's academic details are added to dt1.
                        ProfileData_Tech[] res = JsonConvert.DeserializeObject<ProfileData_Tech[]>(text);


                        dt1.Clear();
                        foreach (ProfileData_Tech d in res)
                        {
                            UserName.Text = d.fname + " " + d.mname + " " + d.lname;
                            Staff_Id.Text = d.staffid;
                            AYID.Text = d.currentAcademic;
                            Fname.Text = d.fname;
                            Mname.Text = d.mname;
                            Lname.Text = d.lname;
                            DOB.Text = d.dob;
                            Gender.Text = d.gender;
                            // Any value other than exactly "Male", null included, switches the
                            // icon to girl.png.
                            if (Gender.Text != "Male")
                            {
                                Gen_IMG.Source = "girl.png";
                            }
                            Mob.Text = d.mob;
                            email.Text = d.email;
                            city.Text = d.city;
                            pin.Text = d.pincode;
                            address.Text = d.address1;

                            // A null staffAcademicArray throws here and ends in the error alert.
                            foreach (staffAcademicDetail d1 in d.staffAcademicArray)
                            {
                                dt1.Add(d1);
                            }

                            ListView1.ItemsSource = dt1;
                        }

                        // The last detail supplies designation and department; with no details at
                        // all, the empty object gives null text instead of throwing.
                        staffAcademicDetail lastDetail = dt1.LastOrDefault() ?? new staffAcademicDetail();
                        designation.Text = lastDetail.designation;
                        dept.Text = lastDetail.department;
                        desig.Text = lastDetail.designation;

                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        Main.IsVisible = true;

                    }



                }
                else
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    await DisplayAlert("Notification", "No Internet", "OK");
                    Navigation.RemovePage(this);
                }
            }
            catch (Exception)
            {
                // Any failure above, whether from the server, JSON or the database, is reported as
                // "No Internet".
                Error_No = 1;
            }

            if (Error_No == 1)
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                Navigation.RemovePage(this);
            }
        }
	}
}
