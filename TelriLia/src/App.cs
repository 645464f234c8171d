using System;
using System.Linq;
using TelriLia.Teacher;
using SQLite;
using Xamarin.Forms;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;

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

            Student_login obj = _sqLiteConnection.GetTableInfo("Student_login").Any() ? _sqLiteConnection.Find<Student_login>(1) : null;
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
