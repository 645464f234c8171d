/*
 * Looks up a student by the id typed into Std_id_Entry and shows their full name with a list of
 * academic-year rows. The View button on each row opens FeesHistory_Tech for that student, year
 * and class. Get shows a loading popup first and removes it on every exit path.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelriLia.Classes.DATA.TeacherData.fees;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;

namespace TelriLia.Teacher
{
	public partial class Fees_Tech : ContentPage
	{
		public ObservableCollection<GetFees> dt { get; set; }
		public ObservableCollection<YearDetail1> dt1 { get; set; }
		public Fees_Tech()
		{
			InitializeComponent();
			dt = new ObservableCollection<GetFees>();
			dt1 = new ObservableCollection<YearDetail1>();
		}
		private async void Get(object sender, EventArgs e)
		{
			LoadingPopupPage loadingPage = new LoadingPopupPage();
			await Navigation.PushPopupAsync(loadingPage);
			try
			{
				string connectionStatus = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
				if (connectionStatus == "Connected")
				{
					// The list is detached and both collections are cleared first, so a repeated
					// search replaces the earlier results instead of appending to them.
					ListView1.ItemsSource = null;
					dt.Clear();
					dt1.Clear();
					var uri = new Uri(App.Server + "/School_API/api/feesPayment?studid=" + Std_id_Entry.Text);
					using (var client = new System.Net.Http.HttpClient())
					{
						var response = await client.GetStringAsync(uri);
						// The API reports an unknown student by returning the JSON string "error"
						// as the whole response body.
						if (response == "\"error\"")
						{
							await Navigation.RemovePopupPageAsync(loadingPage);
							await DisplayAlert("Notification", "Invalid Student Id !!! Please Provide Proper Student Id", "OK");
						}
						else
						{
							var posts = JsonConvert.DeserializeObject<GetFees>(response);
							Full_Name.Text = posts.studfullname;
							foreach (var item in posts.yearDetail)
							{
								dt1.Add(item);
							}
							Lv_Stack.IsVisible = true;
							await Name_Stack.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
							ListView1.ItemsSource = dt1;
							await Navigation.RemovePopupPageAsync(loadingPage);
						}
					}
				}
				else
				{
					await Navigation.RemovePopupPageAsync(loadingPage);
					await DisplayAlert("Notification", "No Internet", "OK");
				}
			}

			catch (Exception)
			{
				// Failures only close the popup, with no alert, so the earlier results stay
				// cleared.
				await Navigation.RemovePopupPageAsync(loadingPage);
			}
		}
		public async void View(object sender, EventArgs e)
		{
			try
			{
				string connectionStatus = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
				if (connectionStatus == "Connected")
				{
					// The row's YearDetail1 supplies ayid and classid. The student id is read from
					// the entry again, so editing the entry after a search changes which student
					// is opened.
					var value = (YearDetail1)((Button)sender).BindingContext;
					await Navigation.PushAsync(new FeesHistory_Tech(Std_id_Entry.Text,value.ayid, value.classid));
				}
				else
				{
					await DisplayAlert("Notification", "No Internet", "OK");
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
