/*
 * Shows the news notices for the user stored in local login row 1, online or offline. When the
 * device is connected, it fetches them from the server and reshapes each one for display, setting
 * the text prefixes, a full file URL and the icon names. It then shows them and caches any not yet
 * stored in the Student_News table. When offline, it rebuilds the list from that user's cached
 * rows. Taps on an item's icons either open or download the attached file, or open the link in a
 * popup.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using TelriLia.Classes.DATA;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite.SQLite;
using XamarinForms.SQLite;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;
using TelriLia.interfaces;


namespace TelriLia.Teacher
{
	public partial class News_Tech : ContentPage
	{
		/// <summary>
		/// Connection comes from the platform ISQLite service and is used both for the login row
		/// and for the news cache.
		/// </summary>
		readonly SQLiteConnection _sqLiteConnection;


		public News_Tech()
		{
		
			InitializeComponent();
			_sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
			// Created once; News_OnAppearing clears and refills this same instance each time the
			// page appears.
			dt = new ObservableCollection<Notice_Data>();
		}



		public ObservableCollection<Notice_Data> dt { get; set; }
		
		


		public  async void News_OnAppearing(object sender, EventArgs e)
		{
			dt.Clear();
			// Primary key 1 is read as the logged-in user; its user_id builds the request URL and
			// filters the cached rows.
			var data = _sqLiteConnection.Get<Student_login>(1);

			// Connectivity is reduced to a string, and only "Connected" selects the network path.
			string a = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

			// The catch only sets this to 1; the switch after the try then hides the spinner,
			// alerts and removes the page.
			var errorFlag = 0;

			try{ 
			if (a == "Connected") { 

					
					// For example, user_id 42 gives Server +
					// "/Quasarex_API/api/notice/42?type=News".
					Uri uri = new Uri(App.Server + "/Quasarex_API/api/notice/" + data.user_id + "?type=News");


					using (var client = new HttpClient())
					{

						string result = await client.GetStringAsync(uri);

						// The body must be a JSON array of Notice_Data; anything else throws and
						// ends in the catch.
						Notice_Data[] data2 = JsonConvert.DeserializeObject<Notice_Data[]>(result);

						foreach (var x in data2)
						{
							var notify = new Notice_Data();
							notify.datetime = x.datetime;
							// The prefixed values are also what gets cached, so the offline path
							// copies them unchanged and adds no prefix itself.
							notify.noticeby = "Notice by :- " + x.noticeby;
							notify.noticedate = x.noticedate;
							if (x.noticefileurl != null && x.noticefileurl != "")
							{
								// The first two characters of the server path are dropped, so
								// "~/files/a.pdf" becomes Server + "/Quasarex_portal/files/a.pdf";
								// a one-character path throws here.
								notify.noticefileurl = App.Server + "/Quasarex_portal" + x.noticefileurl.Substring(2);
							}
							notify.noticeid = x.noticeid;
							notify.noticelink = x.noticelink;
							notify.noticetext = "--> " + x.noticetext;
							notify.noticetitle = x.noticetitle;
							notify.noticetoid = x.noticetoid;
							notify.noticetovalue = x.noticetovalue;
							notify.noticetype = x.noticetype;
							notify.year = x.year;
							// Download_Tab does nothing when the image file name is empty, so an
							// empty name here turns the download icon off.
							if (string.IsNullOrEmpty(x.noticefileurl))
							{
								notify.imgsrcDownload = "";
							}
							else
							{
								notify.imgsrcDownload = "downloads.png";
							}
							// Only an exact empty string hides the link icon; a null link still
							// gets "link.png", and Link_Tab then reports that no link is
							// available.
							if (x.noticelink == "")
							{
								notify.imgsrcLink = "";
							}
							else
							{
								notify.imgsrcLink = "link.png";
							}
							notify.noticeSubtyp = x.noticeSubtyp;

							dt.Add(notify);


						}

						//-----------------Save offline data

						var allItems = _sqLiteConnection.Table<Student_News>().ToList();
						// An empty table takes every item unchecked; otherwise an item is inserted
						// only when no cached row has the same user_id and noticeid, so repeat
						// visits add no duplicates.
						if (allItems.Any())
						{
							foreach (var ch in dt)
							{
								var all = allItems.Where(c => c.user_id == data.user_id && c.noticeid == ch.noticeid).Select(c => c.ID);
								if (!all.Any())
								{
									// Cached rows are stored with IsRead set to true.
									_sqLiteConnection.Insert(new Student_News
									{

										datetime = ch.datetime,
										noticeby = ch.noticeby,
										noticedate = ch.noticedate,
										noticefileurl = ch.noticefileurl,
										noticeid = ch.noticeid,
										noticelink = ch.noticelink,
										noticetext = ch.noticetext,
										noticetitle = ch.noticetitle,
										noticetoid = ch.noticetoid,
										noticetovalue = ch.noticetovalue,
										noticetype = ch.noticetype,
										year = ch.year,
										noticeSubtyp = ch.noticeSubtyp,
										user_id = data.user_id,
										IsRead = true

									});
								}

							}
						}
						else
						{
							foreach (var ch in dt)
							{
								_sqLiteConnection.Insert(new Student_News
								{

									datetime = ch.datetime,
									noticeby = ch.noticeby,
									noticedate = ch.noticedate,
									noticefileurl = ch.noticefileurl,
									noticeid = ch.noticeid,
									noticelink = ch.noticelink,
									noticetext = ch.noticetext,
									noticetitle = ch.noticetitle,
									noticetoid = ch.noticetoid,
									noticetovalue = ch.noticetovalue,
									noticetype = ch.noticetype,
									year = ch.year,
									noticeSubtyp = ch.noticeSubtyp,
									user_id = data.user_id,
									IsRead = true

								});
							}
						}

					}
					// The list is shown and the spinner hidden only after caching finishes, so a
					// database error leaves the spinner up until the catch handles it.
					ListView1.ItemsSource = dt;
					ListView1.IsVisible = true;
					Act.IsRunning = false;
					Act.IsVisible = false;
					ActLbl.IsVisible = false;


				}
				else
				{
					var allItems = _sqLiteConnection.Table<Student_News>().ToList();
					// An empty cache gives nothing to show offline, so the page alerts and removes
					// itself.
					if (allItems.Count == 0)
					{
						await DisplayAlert("Notification", "No Data Please Check Your Internet !! Try Again", "OK");
						Navigation.RemovePage(this);
					}
					else
					{
						// Cached IDs for this user are taken newest first, and each row is then
						// loaded one by one with Get.
						var all = allItems.OrderByDescending(item => item.ID)
							.Where(c => c.user_id == data.user_id)
							.Select(c => c.ID);

						if (all.Any())
						{
							
							foreach (var id in all)
							{
								var a_data = _sqLiteConnection.Get<Student_News>(id);
								var im = new Notice_Data();
								im.datetime = a_data.datetime;
								im.noticeby = a_data.noticeby;
								im.noticedate = a_data.noticedate;
								im.noticefileurl = a_data.noticefileurl;
								im.noticeid = a_data.noticeid;
								im.noticelink = a_data.noticelink;
								im.noticetext = a_data.noticetext;
								im.noticetitle = a_data.noticetitle;
								im.noticetoid = a_data.noticetoid;
								im.noticetovalue = a_data.noticetovalue;
								im.noticetype = a_data.noticetype;
								im.year = a_data.year;
								if (string.IsNullOrEmpty(a_data.noticefileurl))
								{
									im.imgsrcDownload = "";
								}
								else
								{
									im.imgsrcDownload = "downloads.png";
								}
								if (a_data.noticelink == "")
								{
									im.imgsrcLink = "";
								}
								else
								{
									im.imgsrcLink = "link.png";
								}

								dt.Add(im);

							}
							ListView1.ItemsSource = dt;
							ListView1.IsVisible = true;
							Act.IsRunning = false;
							Act.IsVisible = false;
							ActLbl.IsVisible = false;
						}
						else
						{
							// This branch runs when the cache holds rows, but none belong to this
							// user.
							await DisplayAlert("Notification", "No Data Please Check Your Internet !! Try Again", "OK");
							Navigation.RemovePage(this);
							Act.IsRunning = false;
							Act.IsVisible = false;
							ActLbl.IsVisible = false;
						}
					}
				}
			}
			catch (Exception)
			{
				errorFlag = 1;
			}

			switch (errorFlag)
			{
				case 1:
					Act.IsRunning = false;
					Act.IsVisible = false;
					ActLbl.IsVisible = false;
					await DisplayAlert("Notification", "No Data !!!", "OK");
					Navigation.RemovePage(this);
					break;
			}
		
		}

		/// <summary>
		/// The sender is the tapped Image, whose binding context is a Notice_Data. A loading popup
		/// covers the local lookup; the file is downloaded only when ISaveAndLoad.View returns
		/// exactly "Not exist".
		/// </summary>
		private async void Download_Tab(object sender, EventArgs e)
		{
			var loadingPage = new LoadingPopupPage();
			await Navigation.PushPopupAsync(loadingPage, true);
			// Tracks whether the loading popup is still pushed, so the catch removes it at most
			// once.
			var popupShown = true;
			try
			{
				var a_Image = (Image)sender;

				var abc = a_Image.BindingContext;
				var a = ((FileImageSource)a_Image.Source).File;
				if (!String.IsNullOrEmpty(a))
				{
					var data = (Notice_Data)abc;

					// The local file name is the text after the last '/', for example
					// ".../files/a.pdf" gives "a.pdf".
					string fileName = data.noticefileurl.Substring(data.noticefileurl.LastIndexOf('/') + 1);

					var path = DependencyService.Get<ISaveAndLoad>().View(fileName);
					await Navigation.RemovePopupPageAsync(loadingPage, true);
					popupShown = false;
					if (path == "Not exist")
					{
						string connection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
						if (connection == "Connected")
						{

							Act.IsRunning = true;
							Act.IsVisible = true;
							Act.Color = Color.Blue;

							using (var client = new HttpClient())
							{
								// The whole file is read into memory and then handed to
								// SaveAndView, which stores it under fileName.
								var stream = new MemoryStream(await client.GetByteArrayAsync(data.noticefileurl));
								DependencyService.Get<ISaveAndLoad>().SaveAndView(fileName, stream);

							}
							Act.IsRunning = false;
							Act.IsVisible = false;

						}
						else
						{
							await DisplayAlert("Notification", "No Internet", "OK");
						}
					}
				}
				else
				{
					await Navigation.RemovePopupPageAsync(loadingPage, true);
					popupShown = false;
				}
			}

			catch
			{
				Act.IsRunning = false;
				Act.IsVisible = false;
				if (popupShown)
				{
					await Navigation.RemovePopupPageAsync(loadingPage, true);
				}
				await DisplayAlert("Notification", "Please Try Again", "OK");
			}

		}


		/// <summary>
		/// Connectivity is read before the loading popup and its fixed 2-second delay. Any
		/// exception, including a sender that is not a FileImageSource image, is swallowed by the
		/// empty catch.
		/// </summary>
		private async void Link_Tab(object sender, EventArgs e)
		{
			try
			{
				var a_Image = (Image)sender;

				var abc = a_Image.BindingContext;
				var a = ((FileImageSource)a_Image.Source).File;
				if (!String.IsNullOrEmpty(a))
				{
					string msg = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

					var loadingPage = new LoadingPopupPage();
					await Navigation.PushPopupAsync(loadingPage, true);
					await System.Threading.Tasks.Task.Delay(2000);
					if (msg == "Connected")
					{
						var data = (Notice_Data)abc;

						var link = data.noticelink;
						if (link == null)
						{
							await Navigation.RemovePopupPageAsync(loadingPage, true);
							await DisplayAlert("Notification", "Sorry No Link Available", "OK");
							return;
						}

						// The link popup is pushed before the loading popup is removed.
						await Navigation.PushPopupAsync(new WebView(link));
						await Navigation.RemovePopupPageAsync(loadingPage, true);

					}
					else
					{
						await Navigation.RemovePopupPageAsync(loadingPage, true);
						await DisplayAlert("Notification", "No Internet", "OK");
					}
				}
			}
			catch { }
		}





	}
}
