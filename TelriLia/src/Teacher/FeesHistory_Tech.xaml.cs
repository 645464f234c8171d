/*
 * Fetches one student's fee transactions for a single class and academic year from the school API
 * and shows the transaction masters in MainList. The response's lists are copied into separate
 * observable collections. Load runs from the constructor, so the collections fill only after the
 * request completes. Tapping a master row runs Minus_Tab, which picks that master's child
 * transactions from studTransChild and toggles a nested list showing them. If there is no
 * connection, or anything fails, an alert is shown and the page removes itself from navigation.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TelriLia.Classes.DATA.TeacherData.fees;
using Newtonsoft.Json;
using Plugin.Connectivity;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite.SQLite;

namespace TelriLia.Teacher
{
	public partial class FeesHistory_Tech : ContentPage
	{
		public ObservableCollection<FeeMasterComp> feeMasterComp { get; set; }
		public ObservableCollection<FeeMasterNonComp> feeMasterNonComp { get; set; }
		public ObservableCollection<StudTransMaster> studTransMaster { get; set; }
		public ObservableCollection<StudTransChild> studTransChild { get; set; }
		public ObservableCollection<StudTransChild> studTransChild1 { get; set; }
		public ObservableCollection<StudTransSum> studTransSum { get; set; }
		public ObservableCollection<GetTransaction_History> Root { get; set; }
		public string STUDENT_ID, CLASS_ID, AY_ID;
		private readonly SQLiteConnection _sqLiteConnection;

		public FeesHistory_Tech(string stud_ID, string Ay_ID, string Class_ID)
		{
			InitializeComponent();
			feeMasterComp = new ObservableCollection<FeeMasterComp>();
			feeMasterNonComp = new ObservableCollection<FeeMasterNonComp>();
			studTransMaster = new ObservableCollection<StudTransMaster>();
			studTransChild = new ObservableCollection<StudTransChild>();
			studTransChild1 = new ObservableCollection<StudTransChild>();
			studTransSum = new ObservableCollection<StudTransSum>();
			Root = new ObservableCollection<GetTransaction_History>();
			_sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();

			STUDENT_ID = stud_ID;
			CLASS_ID = Class_ID;
			AY_ID = Ay_ID;

			Load();
		}

		public async void Load()
		{
			try
			{
				string connectionStatus = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
				if (connectionStatus == "Connected")
				{
					// The three ids given to the constructor become the query parameters, so the
					// response covers one student, class and year.
					var uri = new Uri(App.Server + "/School_API/api/feesPayment?studid=" + STUDENT_ID + "&classid=" + CLASS_ID + "&ayid=" + AY_ID);

					using (var client = new System.Net.Http.HttpClient())
					{
						var response = await client.GetStringAsync(uri);
						var posts = JsonConvert.DeserializeObject<GetTransaction_History>(response);
						// Root receives one deserialized response per Load call, so when Load runs
						// only from the constructor the loop below runs once.
						Root.Add(posts);
						foreach (var post in Root)
						{
							// Each list in the response is copied as-is; a missing list would
							// throw here and fall into the catch.
							foreach (var post1 in post.studTransSum)
							{
								studTransSum.Add(post1);
							}
							foreach (var post1 in post.feeMasterComp)
							{
								feeMasterComp.Add(post1);
							}
							foreach (var post2 in post.feeMasterNonComp)
							{
								feeMasterNonComp.Add(post2);
							}
							foreach (var post3 in post.studTransMaster)
							{
								studTransMaster.Add(post3);
							}
							foreach (var post4 in post.studTransChild)
							{
								studTransChild.Add(post4);
							}
							// The loading layout is hidden only after all lists are copied, so
							// MainList never binds to a half-filled masters collection.
							ActLayout.IsVisible = false;
							MainLayout.IsVisible = true;
							MainList.ItemsSource = studTransMaster;
						}
					}
				}
				else
				{
					await DisplayAlert("Notification", "No Internet", "OK");
					Navigation.RemovePage(this);
				}
			}
			catch (Exception)
			{
				// Network errors, deserialization errors and null lists all end here: the user
				// sees the same alert and the page is closed.
				await DisplayAlert("Notification", "No Data !!!", "OK");
				Navigation.RemovePage(this);
			}
		}

		/// <summary>
		/// Expects sender to be a Frame bound to a StudTransMaster, whose content is a Grid with a
		/// Frame as its second child, that Frame in turn holding a ListView.
		/// </summary>
		private void Minus_Tab(object sender, EventArgs e)
		{
			Frame frame = (Frame)sender;
			var value1 = (StudTransMaster)frame.BindingContext;
			// Both sides are lowercased, so trans_id matching ignores case; a null trans_id on
			// either side throws.
			var filteredChildren = studTransChild.Where(x => x.trans_id.ToLower().Equals(value1.trans_id.ToLower())).ToList();

			studTransChild1.Clear();
			ObservableCollection<StudTransChild> dt = new ObservableCollection<StudTransChild>();
			foreach (var entry in filteredChildren)
			{
				dt.Add(entry);
			}
			Frame f = (Frame)sender;
			var content = ((ListView)f.Parent.Parent).ItemsSource.GetEnumerator();

			View i = f.Content;
			if (i.GetType() == typeof(Grid))
			{
				// Children[1] requires the grid to have at least two children.
				View innerItem = ((Grid)i).Children[1];
				if (innerItem.GetType() == typeof(Frame))
				{
					var innerframe = (Frame)innerItem;
					int dt1 = dt.Count;
					if (innerframe.IsVisible == true)
					{
						innerframe.IsVisible = false;
					}
					else
					{
						innerframe.IsVisible = true;
						// Each child row is given 20 units of height, so three matching children
						// make the inner frame 60 tall.
						innerframe.HeightRequest = dt1 * 20;
					}
					View grid1 = innerframe.Content;
					if (grid1.GetType() == typeof(ListView))
					{
						ListView IN = (ListView)grid1;
						IN.IsVisible = true;
						// The nested list gets a fresh collection on every tap, including taps
						// that hide it.
						IN.ItemsSource = dt;
					}
				}
			}
		}
	}
}
