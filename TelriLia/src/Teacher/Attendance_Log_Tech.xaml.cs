/*
 * Lets a staff member record a timed log entry. When the page opens, it fetches the academic years
 * from the server and fills the year picker. The save handler posts the chosen date, start and end
 * times and note text as a save request. Both network steps check connectivity and read the stored
 * login row with key 1 for the institution or user id. The year index picked at save time is
 * looked up in dt_year, which the loader fills in picker order.
 */
using TelriLia.Classes.DATA.TeacherData.Attendance;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelriLia.Teacher
{
	public partial class Attendance_Log_Tech : ContentPage
	{
		/// <summary>
		/// Replaced wholesale by the loaded list; its order matches Year_Pick.Items, so a picker
		/// index is also an index into it.
		/// </summary>
		public ObservableCollection<YEAR> dt_year { get; set; }
		private readonly SQLite.SQLiteConnection _sqLiteConnection;

		public Attendance_Log_Tech()
		{
			InitializeComponent();
			_sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
			dt_year = new ObservableCollection<YEAR>();
			LoadYear();
		}

		/// <summary>
		/// Runs without being awaited from the constructor, so the page shows before the years
		/// arrive; any failure, including a bad response or a missing login row, jumps to the "No
		/// Data" alert and skips the reveal steps below.
		/// </summary>
		private async void LoadYear()
		{
			if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
			{
				try
				{
					var xxx = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);
					var uri = new Uri(App.Server + "/School_API/api/master/" + xxx.INS_ID + "?ddID=year");
					using (var client = new HttpClient())
					{
						dt_year = JsonConvert.DeserializeObject<ObservableCollection<YEAR>>(await client.GetStringAsync(uri));
						Year_Pick.Items.Clear();

						// Each year's name goes into the picker in list order; selecting index 0
						// preselects the first year returned.
						foreach (var item in dt_year)
						{
							Year_Pick.Items.Add(item.name);
						}

						Year_Pick.SelectedIndex = 0;

					}
					Act_Stack.IsVisible = false;
					Act.IsRunning = false;
					Act.IsVisible = false;
					ActLbl.IsVisible = false;
					scr.IsVisible = true;
					// Scaling to 1 at the app's shared animation speed brings the revealed form
					// into view.
					await scr.ScaleTo(1, App.AnimationSpeed, Easing.BounceIn);
				}
				catch (Exception)
				{
					await DisplayAlert("Notification", "No Data !!!.", "OK");
				}
			}
			else
			{
				await DisplayAlert("Notification", "No Internet", "OK");
			}
		}

		/// <summary>
		/// Emulates an editor placeholder: the gray "Enter Log Text" counts as empty, is cleared on
		/// focus and comes back on unfocus when nothing was typed.
		/// </summary>
		void NotesEditor_Focused(object sender, FocusEventArgs e)
		{
			if (Log_Text.Text.Equals("Enter Log Text"))
			{
				Log_Text.Text = "";
				Log_Text.TextColor = Color.Black;
				Log_Text.Focus();
			}
		}

		void NotesEditor_Unfocused(object sender, FocusEventArgs e)
		{
			if (Log_Text.Text.Equals(""))
			{
				Log_Text.Text = "Enter Log Text";
				Log_Text.TextColor = Color.Gray;
			}
		}

		private async void save_Log(object sender, EventArgs e)
		{

			int yr = Year_Pick.SelectedIndex;
			int s_hh = startTime_Pick_HH.SelectedIndex;
			int s_mm = startTime_Pick_MM.SelectedIndex;
			int e_hh = endTime_Pick_HH.SelectedIndex;
			int e_mm = endTime_Pick_MM.SelectedIndex;

			// SelectedIndex is -1 when nothing is chosen, so the year and all four time pickers
			// must be set; the date picker always has a value.
			if (yr == -1 || s_hh == -1 || s_mm == -1 || e_hh == -1 || e_mm == -1)
			{
				await DisplayAlert("Notification", "Please Select All The Fields", "OK");
			}
			else
			{

				// Maps month numbers 1 to 12 to three-letter English abbreviations for the date
				// text sent to the server.
				var mnth = Date_Pick.Date.Month;
				var mon = "";
				if (mnth == 1)
				{
					mon = "Jan";
				}
				else if (mnth == 2)
				{
					mon = "Feb";
				}
				else if (mnth == 3)
				{
					mon = "Mar";
				}
				else if (mnth == 4)
				{
					mon = "Apr";
				}
				else if (mnth == 5)
				{
					mon = "May";
				}
				else if (mnth == 6)
				{
					mon = "Jun";
				}
				else if (mnth == 7)
				{
					mon = "Jul";
				}
				else if (mnth == 8)
				{
					mon = "Aug";
				}
				else if (mnth == 9)
				{
					mon = "Sep";
				}
				else if (mnth == 10)
				{
					mon = "Oct";
				}
				else if (mnth == 11)
				{
					mon = "Nov";
				}
				else if (mnth == 12)
				{
					mon = "Dec";
				}

				// Both times share the picked date, and the day is not zero-padded; for example,
				// day 5 of month 3 with hour item "09" and minute item "30" gives "5-Mar-<year>
				// 09:30:00".
				var str_date_time = Date_Pick.Date.Day + "-" + mon + "-" + Date_Pick.Date.Year + " " + startTime_Pick_HH.Items[startTime_Pick_HH.SelectedIndex] + ":" + startTime_Pick_MM.Items[startTime_Pick_MM.SelectedIndex] + ":00";
				var end_date_time = Date_Pick.Date.Day + "-" + mon + "-" + Date_Pick.Date.Year + " " + endTime_Pick_HH.Items[endTime_Pick_HH.SelectedIndex] + ":" + endTime_Pick_MM.Items[endTime_Pick_MM.SelectedIndex] + ":00";

				// Valid because yr was checked against -1 and the picker items were added in
				// dt_year order.
				var yearid = dt_year.ElementAt(yr).id;

				ActLbl.Text = "Please Wait While Uploading...";
				Act_Stack.IsVisible = true;
				scr.IsVisible = false;
				ActLbl.IsVisible = true;
				Act.IsRunning = true;
				Act.IsVisible = true;
				if ((CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection") == "Connected")
				{

					var xxx = _sqLiteConnection.Get<XamarinForms.SQLite.Student_login>(1);

					// Only the year, staff id, both times and remark carry data; the lecture and
					// log fields go as empty strings for a plain save.
					var request = new Classes.DATA.TeacherData.Attendance.Log
					{
						ayid = yearid,
						dmltype = "save",
						end_time = end_date_time,
						staffid = xxx.user_id,
						str_time = str_date_time,
						remark = Log_Text.Text,
						lectend_time = "",
						lectstr_time = "",
						lect_id = "",
						logtype = "",
						log_id = ""
					};

					var logUri = new Uri(App.Server + "/School_API/api/staffLog/");
					var jsonData = JsonConvert.SerializeObject(request);

					var reply = "";
					try
					{
						using var client = new HttpClient();
						// The body is the JSON-serialized request, posted as UTF-8 with a
						// text/json content type.
						var message = await client.PostAsync(logUri, new StringContent(jsonData, Encoding.UTF8, "text/json"));
						reply = await message.Content.ReadAsStringAsync();
					}
					catch (Exception)
					{
						// a request that fails is answered as a failed save below
					}
					// The server answers with a JSON string, so success means the literal text
					// including its quotes; a thrown request leaves reply empty and lands in the
					// failure branch.
					if (reply == "\"success\"")
					{
						Act_Stack.IsVisible = false;
						Act.IsRunning = false;
						Act.IsVisible = false;
						ActLbl.IsVisible = false;
						await DisplayAlert("Notification", "Uploaded Successfully", "OK");
						// Resetting the time pickers to -1 forces a fresh choice for the next
						// entry, while the year and date are kept.
						Log_Text.Text = "Enter Log Text";
						Log_Text.TextColor = Color.Gray;
						startTime_Pick_HH.SelectedIndex = -1;
						endTime_Pick_HH.SelectedIndex = -1;
						startTime_Pick_MM.SelectedIndex = -1;
						endTime_Pick_MM.SelectedIndex = -1;
						scr.IsVisible = true;
					}
					else
					{
						Act.IsRunning = false;
						Act.IsVisible = false;
						ActLbl.IsVisible = false;
						scr.IsVisible = true;
						await DisplayAlert("Notification", "Error while Uploading Please Try Again", "OK");
					}
				}
				else
				{
					Act.IsRunning = false;
					Act.IsVisible = false;
					ActLbl.IsVisible = false;
					scr.IsVisible = true;
					await DisplayAlert("Notification", "No Internet", "OK");
				}
			}
		}
	}
}
