/*
 * Popup listing the cached activities whose homework_date equals the date passed in. The date
 * comes from the daily activity list, and the rows come from the local table that page fills when
 * it loads online. Filtering happens once, in the constructor.
 */
using Rg.Plugins.Popup.Pages;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;
using Rg.Plugins.Popup.Services;
using TelriLia.Classes.DATA;

namespace TelriLia
{
    public partial class DailyActivity_View : PopupPage
    {
        public ObservableCollection<TelriLia.Classes.DATA.Activity> GetData { get; set; }
        private readonly SQLiteConnection _sqLiteConnection;
        public string DATE;
        public DailyActivity_View(string date)
        {
            InitializeComponent();
            GetData = new ObservableCollection<TelriLia.Classes.DATA.Activity>();
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
            DATE = date;
            Daily();
        }
        void Daily()
        {
            try
            {
                // The match ignores case, so "12-Mar" matches "12-mar"; if a null field throws,
                // the catch leaves the list unbound.
                ListView1.ItemsSource = _sqLiteConnection.Table<DailActivity_Sql>().ToList().Where(x => x.homework_date.ToLower().Equals(DATE.ToLower())).ToList();
            }
            catch (Exception)
            {
            }
        }
    }
}
