using System;
using System.Linq;
using TelriLia.Teacher;
using SQLite;
using Xamarin.Forms;
using XamarinForms.SQLite.SQLite;
using XamarinFormsm.SQLite;

namespace TelriLia
{
    public class App : Application
    {
        public static uint AnimationSpeed = 250;
        public static string Server = Environment.GetEnvironmentVariable("TELRILIA_SERVER") ?? "http://203.0.113.10";
        public static string Payments = Environment.GetEnvironmentVariable("TELRILIA_PAYMENTS") ?? "http://payments.school.example";

        private readonly SQLiteConnection _sqLiteConnection;

        public App()
        {
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();

            String after = "Student_login";
            if (!_sqLiteConnection.GetTableInfo(after).Any())
            {
                _sqLiteConnection.CreateTable<Student_login>();
                _sqLiteConnection.Insert(new Student_login() { user_id = "hello" });
            }

            Student_login obj = _sqLiteConnection.Find<Student_login>(1);
            if (obj == null || obj.user_id == "hello")
            {
                var GoToLoginPage = new NavigationPage(new Login());
                NavigationPage.SetHasNavigationBar(GoToLoginPage.CurrentPage, false);
                MainPage = GoToLoginPage;
            }
            else if (obj.LoginType == "1")
            {
                MainPage = new MainPage();
            }
            else
            {
                MainPage = new MainPage_Tech();
            }
        }
    }
}
