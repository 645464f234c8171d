/*
 * Shows a popup listing the stored events that fall on the date given as text. The constructor
 * gets a SQLite connection from the dependency service, reads every Sql_Event row and keeps each
 * event whose span from start to end covers that day. The kept events are bound to the list, and
 * the close handler removes the popup.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SQLite;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelriLia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Event_show_popup : PopupPage
	{
		public Event_show_popup(String dt)
		{
			InitializeComponent();
			_sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
			ev = new ObservableCollection<Sql_Event>();
			// A date that fails to parse or a failed database read is swallowed, so the list stays
			// unbound.
			try
			{
				foreach (var e in _sqLiteConnection.Table<Sql_Event>().ToList()) {
					// Dates are compared as unpadded day-month-year text, so the time of day is
					// ignored.
					String selected = Convert.ToDateTime (dt).Day + "-" + Convert.ToDateTime (dt).Month + "-" + Convert.ToDateTime (dt).Year;
					String end = Convert.ToDateTime (e.eventEndDateTime).Day + "-" + Convert.ToDateTime (e.eventEndDateTime).Month + "-" + Convert.ToDateTime (e.eventEndDateTime).Year;
					String str = Convert.ToDateTime (e.eventStrDateTime).Day + "-" + Convert.ToDateTime (e.eventStrDateTime).Month + "-" + Convert.ToDateTime (e.eventStrDateTime).Year;
					if((selected == str)&& (selected == end))
					{
						ev.Add (e);
					}
					else
					{
						// The loop starts at midnight of the start date and steps one day at a
						// time until it passes the end moment. For example, a start on the 3rd at
						// 22:00 and an end on the 5th at 01:00 visit the 3rd, 4th and 5th.
						for (DateTime ee = Convert.ToDateTime(e.eventStrDateTime).Date; ee <= Convert.ToDateTime(e.eventEndDateTime); ee = ee.AddDays(1)) {
							String f = Convert.ToDateTime(ee).Day + "-" +  Convert.ToDateTime(ee).Month + "-" +  Convert.ToDateTime(ee).Year;
							String g = Convert.ToDateTime(dt).Day + "-" + Convert.ToDateTime(dt).Month + "-" + Convert.ToDateTime(dt).Year;
							if (f == g) {
								ev.Add (e);
							}
						}
					}
				}
				// With no matches, the list keeps its earlier ItemsSource.
				if (ev.Count != 0) {
					ListView1.ItemsSource = ev;
				}
			} 
			catch (Exception) 
			{

			}
		}
		private readonly SQLiteConnection _sqLiteConnection;
		public ObservableCollection<Sql_Event> ev {
			get;
			set ;
		}
		private async void OnClose(object sender, EventArgs e)
		{
			// Pops the popup with animation.
			await Navigation.PopPopupAsync(true);
		}
	}
}
