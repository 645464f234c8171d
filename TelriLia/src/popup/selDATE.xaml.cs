/*
 * Builds a popup that lists the holidays for one date. It gets the SQLite connection from the
 * platform service and creates the attendance table if it is absent. It then filters the stored
 * holidays by that date and the logged-in user, and binds the matches to the list. Closing pops
 * only this popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelriLia.Classes.DATA;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Internals;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Connectivity;
using ImageCircle.Forms.Plugin.Abstractions;
using Rg.Plugins.Popup.Pages;
using SQLite;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;

namespace TelriLia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class selDATE : PopupPage { 
        private readonly SQLiteConnection _sqLiteConnection;
        public ObservableCollection<lectureAttendance> GetData { get; set; }
        public ObservableCollection<monthAttendance> month { get; set; }
        
		public selDATE(string dt)
		{
			InitializeComponent ();
                      
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            var Table = "Student_Attendance";
            // GetTableInfo returns no columns for a missing table, so the table is created only on
            // first use.
            if (!_sqLiteConnection.GetTableInfo(Table).Any())
            {
                _sqLiteConnection.CreateTable<Student_Attendance>();
            }
            GetData = new ObservableCollection<lectureAttendance>();
            month = new ObservableCollection<monthAttendance>();
            try
            {
                var s = _sqLiteConnection.Table<Student_Holidays243>().ToList();
                // The login row with primary key 1 supplies the user id; if Get finds no such row
                // it throws, and the empty catch leaves the list unbound.
                var login = _sqLiteConnection.Get<Student_login>(1);
                // Date parts are joined as stored, so dt must match that text exactly: parts 2020,
                // 3, 5 give "2020-3-5", which "2020-03-05" would not equal.
                var holidays = s.Where(c => c.year + "-" + c.month + "-" + c.day == dt && c.user_id == login.user_id).Select(c => c.holiday_name);
                if (holidays.Any())
                {
                    foreach (var h in holidays)
                    {
                        var M = new monthAttendance()
                        {
                            Holoiday_Name = h,
                            Holiday_date = dt
                        };
                        month.Add(M);
                       

                    }
                    ListView1.ItemsSource = month;
                }


            }
            catch (Exception)
            {
            }


            
        }
        async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync(true);

        }
}
}
