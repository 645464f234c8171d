/*
 * Shows, in a popup, the notices from the endpoint and type given to the constructor for the user
 * in login row 1, and lets the user delete one. A delete posts a request to the same endpoint and
 * then reloads the list with the same GET. Any failure or lost connection shows an alert; on load
 * it also closes every popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Net.Http;
using System.Text;
using TelriLia.Classes.DATA.TeacherData.Notice;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;

namespace TelriLia.Teacher
{
	public partial class NoticeView_Tech : PopupPage
	{
		readonly SQLiteConnection _sqLiteConnection;
		/// <summary>
		/// Endpoint segment used both for the list GET and for the delete POST.
		/// </summary>
		private string API;
		private string TYPE;
		public ObservableCollection<GetNotice> dt { get; set; }


		public NoticeView_Tech(string api,string Type)
		{

			InitializeComponent();
			API = api;
			TYPE = Type;
			_sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
			dt = new ObservableCollection<GetNotice>();
		}

		public async void Notice_OnAppearing(object sender, EventArgs e)
		{
			dt.Clear();
			var data = _sqLiteConnection.Get<Student_login>(1);
			string a = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

			if (a == "Connected")
			{
				try
				{
					// For example, API "notice", user_id 7 and TYPE "News" give Server +
					// "/Quasarex_API/api/notice/7?type=News".
					Uri uri = new Uri(App.Server + "/Quasarex_API/api/" + API + "/" + data.user_id + "?type=" + TYPE ?? "");


					using (var client = new HttpClient())
					{
						string result = await client.GetStringAsync(uri);
						// The server reports failure as the JSON string "error", so it is compared
						// with the quotes included.
						if (result == "\"error\"")
						{
							Act.IsRunning = false;
							Act.IsVisible = false;
							ActLbl.IsVisible = false;
							await DisplayAlert("Notification", "No Data", "OK");
							await Navigation.PopAllPopupAsync();
						}
						else
						{
							// The collection is replaced rather than refilled, so ItemsSource must
							// be set again to show it.
							dt =
							JsonConvert.DeserializeObject<ObservableCollection<GetNotice>>(result);
							ListView1.ItemsSource = dt;
						}
						
					}
					// Also runs after the "error" branch, once its alert and popup removal have
					// finished.
					Act.IsRunning = false;
					Act.IsVisible = false;
					ActLbl.IsVisible = false;
					ListView1.IsVisible = true;
				}

				catch (Exception)
				{
					Act.IsRunning = false;
					Act.IsVisible = false;
					ActLbl.IsVisible = false;
					await DisplayAlert("Notification", "No Data", "OK");
					await Navigation.PopAllPopupAsync();
				}
			}
			else
			{
				Act.IsRunning = false;
				Act.IsVisible = false;
				ActLbl.IsVisible = false;
				await DisplayAlert("Notification", "No Internet", "OK");
				await Navigation.PopAllPopupAsync();
			}

			
		}


		private void OnCloseButtonTapped(object sender, EventArgs e)
		{
			CloseAllPopup();
		}

		private async void CloseAllPopup()
		{
			
				await Navigation.PopAllPopupAsync();
		}

		
		/// <summary>
		/// Nothing happens unless the user confirms. Only noticeid, dmltype "delete" and staffid
		/// carry values; every other field is sent as an empty string.
		/// </summary>
		private async void Delete(object sender, EventArgs e)
		{
			


			if (await DisplayAlert("Notification", "Do You Want To Delete ?", "OK", "Cancel"))
			{
				try
				{
					string result = null;
					var data = _sqLiteConnection.Get<Student_login>(1);
					PostNotice dObj = new PostNotice();

					string a = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

					if (a == "Connected")
					{
						var Get_Data = (GetNotice)((Button)sender).BindingContext;
						dObj.noticeid = Get_Data.noticeid;
						dObj.dmltype = "delete";
						dObj.staffid = data.user_id;
						dObj.classid = "";
						dObj.designationid = "";
						dObj.divid = "";
						dObj.mediumid = "";
						dObj.noticedate = "";
						dObj.noticefilename = "";
						dObj.noticefileurl = "";
						dObj.noticelink = "";
						dObj.noticesubtype = "";
						dObj.noticetext = "";
						dObj.noticetype = "";
						dObj.departmentid = "";
						dObj.studid = "";
						dObj.subjid = "";
						dObj.subtype = "";
						dObj.tostaffid = "";

						dynamic exObj = new ExpandoObject();

						Uri uri = new Uri(App.Server + "/Quasarex_API/api/" + API + "/");

						var json = JsonConvert.SerializeObject(dObj);
						// The JSON body is sent with the media type "text/json".
						var content = new StringContent(json, Encoding.UTF8, "text/json");
						using HttpClient client = new HttpClient();
						using HttpResponseMessage response = await client.PostAsync(uri, content);

							result = await response.Content.ReadAsStringAsync();
					
						// Only these two exact bodies count as failure; any other response body is
						// treated as a successful delete.
						if (result == "\"error\"" || result == "\"An error has occurred\"")
						{
							Act.IsRunning = false;
							Act.IsVisible = false;
							ActLbl.IsVisible = false;
							await DisplayAlert("Notification", "Error while Uploading Please Try Again", "OK");
							await Navigation.RemovePopupPageAsync(this);
						}
						else
						{
							Act.IsRunning = false;
							Act.IsVisible = false;
							ActLbl.IsVisible = false;
							await DisplayAlert("Notification", "Deleted Successfully", "OK");
							// IsRefreshing is turned off on both reload paths, after success or in
							// the "No Notice" case.
							ListView1.IsRefreshing = true;
							var errorFlag = 0;

							try
							{
								Uri uri1 = new Uri(App.Server + "/Quasarex_API/api/" + API + "/" + data.user_id + "?type=" + TYPE ?? "");

								using (var client1 = new HttpClient())
								{
									string result1 = await client1.GetStringAsync(uri1);

									dt =
									JsonConvert.DeserializeObject<ObservableCollection<GetNotice>>(result1);
									ListView1.ItemsSource = dt;
								}
								ListView1.IsRefreshing = false;
							}

							catch (Exception)
							{
								errorFlag = 1;
							}

							switch (errorFlag)
							{
								case 1:
									await DisplayAlert("Notification", "No Notice", "OK");
									ListView1.IsRefreshing = false;
									break;
							}

						}
					}
					else
					{
						await DisplayAlert("Notification", "No Internet", "OK");
					}
				}
				catch { }
			}


			}
		}
	}
