/*
 * Code-behind for a page that lists news notices for the logged-in student, fetched from the
 * school server when online and from a local SQLite cache when offline. News_OnAppearing picks the
 * source, fills the shared dt collection and binds it to ListView1, and when online it also writes
 * notices not yet cached into the Student_News table. The offline path reads back what earlier
 * online visits stored. Download_Tab and Link_Tab react to taps on the per-row icons, and they
 * rely on imgsrcDownload and imgsrcLink being set only for rows that have a file or a link.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using TelriLia.Classes.DATA;
using TelriLia.interfaces;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Xamarin.Forms;
using XamarinForms.SQLite;


using Student_News = XamarinForms.SQLite.Student_News;

namespace TelriLia
{
    public partial class News : ContentPage

    {
        /// <summary>
        /// One connection from the platform ISQLite service, created in the constructor and reused
        /// by every handler for the login lookup and the news cache.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;

        /// <summary>
        /// Rows shown in ListView1. News_OnAppearing clears and refills it on each appearance, so
        /// returning to the page does not append a second copy of the list.
        /// </summary>
        public ObservableCollection<Notice_Data> dt { get; set; }

        public News()
        {
            InitializeComponent();
            // The table check below needs this connection, so it has to be opened first.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            dt = new ObservableCollection<Notice_Data>();
            const string tableName = "Student_News";
            // GetTableInfo returns no columns for a table that does not exist, so the table is
            // created only on first use and cached rows from earlier visits are kept.
            if (!_sqLiteConnection.GetTableInfo(tableName).Any())
            {
                _sqLiteConnection.CreateTable<Student_News>(CreateFlags.None);
            }
        }

        /// <summary>
        /// The spinner (Act, ActLbl) is hidden only once a list is bound or an alert is shown. Any
        /// exception inside the try, such as a failed HTTP call, bad JSON or a too-short file path,
        /// sets i and falls through to the generic "No Data" alert, and the page is then removed.
        /// </summary>
        public async void News_OnAppearing(object sender, EventArgs e)
        {
            dt.Clear();
            // The logged-in student is read as the row with primary key 1 of Student_login. Its
            // user_id is used both in the request URL and as the owner key of every cached row.
            var data = _sqLiteConnection.Get<Student_login>(1);
            var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            // Acts as a flag: it stays 0 on every normal path, so the check after the try returns
            // early, and it becomes 1 only in the catch block.
            var i = 0;
            try
            {
                if (status == "Connected")
                {
                    var ustr = new Uri(App.Server + "/School_API/api/notice/" + data.user_id + "?type=News");
                    using (var client = new HttpClient())
                    {
                        var response = await client.GetStringAsync(ustr);

                        // Each server record is copied into a new Notice_Data rather than used
                        // directly, so display prefixes and icon names can be added without
                        // changing the server fields.
                        var noti = JsonConvert.DeserializeObject<Notice_Data[]>(response);
                        foreach (var x in noti)
                        {
                            var notice = new Notice_Data();
                            notice.datetime = x.datetime;
                            notice.noticeby = "Notice by :- " + x.noticeby;
                            notice.noticedate = x.noticedate;
                            // The stored path loses its first two characters before being appended
                            // to App.Server plus "/School_portal". A path of exactly one character
                            // makes Substring throw, which lands in the catch block.
                            if (x.noticefileurl != null && x.noticefileurl != "")
                            {
                                notice.noticefileurl = App.Server + "/School_portal" + x.noticefileurl.Substring(2);
                            }
                            notice.noticeid = x.noticeid;
                            notice.noticelink = x.noticelink;
                            notice.noticetext = "--> "+x.noticetext;
                            notice.noticetitle = x.noticetitle;
                            notice.noticetoid = x.noticetoid;
                            notice.noticetovalue = x.noticetovalue;
                            notice.noticetype = x.noticetype;
                            notice.year = x.year;
                            // A non-empty icon name is the marker Download_Tab checks before it
                            // acts. Rows without a file get an empty source, so tapping them does
                            // nothing.
                            if (string.IsNullOrEmpty(x.noticefileurl))
                                notice.imgsrcDownload = "";
                            else
                                notice.imgsrcDownload = "downloads.png";
                            // Only an exact empty string hides the link icon. A null noticelink
                            // still gets link.png, and Link_Tab then shows "Sorry No Link
                            // Available" for it.
                            if (x.noticelink == "")
                                notice.imgsrcLink = "";
                            else
                                notice.imgsrcLink = "link.png";
                            notice.noticeSubtyp = x.noticeSubtyp;
                            dt.Add(notice);
                        }
                    }

                    // Cached rows are stored after the display prefixes were added, so "Notice by
                    // :- " and "--> " are already in the saved text and the offline path shows
                    // them without adding them again.
                    var savedData = _sqLiteConnection.Table<Student_News>().ToList();

                    if (savedData.Any())
                    {
                        foreach (var item in dt)
                        {
                            // The cache is keyed by the pair of user_id and noticeid. savedData is
                            // read once before the loop, so the check only compares against rows
                            // that existed before this refresh.
                            if (!savedData.Where(c => c.user_id == data.user_id && c.noticeid == item.noticeid).Select(c => c.ID).Any())
                            {
                                var itos = new Student_News
                                {
                                    datetime = item.datetime,
                                    noticeby = item.noticeby,
                                    noticedate = item.noticedate,
                                    noticefileurl = item.noticefileurl,
                                    noticeid = item.noticeid,
                                    noticelink = item.noticelink,
                                    noticetext = item.noticetext,
                                    noticetitle = item.noticetitle,
                                    noticetoid = item.noticetoid,
                                    noticetovalue = item.noticetovalue,
                                    noticetype = item.noticetype,
                                    year = item.year,
                                    noticeSubtyp = item.noticeSubtyp,
                                    user_id = data.user_id,
                                    IsRead = true

                                };
                                _sqLiteConnection.Insert(itos);
                            }
                        }
                    }
                    else
                    {
                        // With an empty cache, every fetched notice is inserted without a
                        // duplicate check.
                        foreach (var notice in dt)
                        {
                            {
                                var item = new Student_News
                                {
                                    datetime = notice.datetime,
                                    noticeby = notice.noticeby,
                                    noticedate = notice.noticedate,
                                    noticefileurl = notice.noticefileurl,
                                    noticeid = notice.noticeid,
                                    noticelink = notice.noticelink,
                                    noticetext = notice.noticetext,
                                    noticetitle = notice.noticetitle,
                                    noticetoid = notice.noticetoid,
                                    noticetovalue = notice.noticetovalue,
                                    noticetype = notice.noticetype,
                                    year = notice.year,
                                    noticeSubtyp = notice.noticeSubtyp,
                                    user_id = data.user_id,
                                    IsRead = true
                                };
                                _sqLiteConnection.Insert(item);
                            }
                        }
                    }


                    // Binding after the cache writes means a failed insert skips the binding and
                    // goes to the catch alert instead of showing the list.
                    ListView1.ItemsSource = dt;

                    ListView1.IsVisible = true;
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                }
                else
                {
                    var allItems = _sqLiteConnection.Table<Student_News>().ToList();

                    // An empty cache table means no user has any offline data, so the page alerts
                    // and removes itself.
                    if (allItems.Count == 0)
                    {
                        await DisplayAlert("Notification", "No Data Please Check Your Internet !! Try Again", "OK");
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        // Ordering by ID descending puts the most recently inserted rows first.
                        // For example, IDs 3, 7 and 5 for this user are shown as 7, 5, 3. Only
                        // rows with this student's user_id are kept.
                        var savedIds = allItems.OrderByDescending(item => item.ID)
                            .Where(c => c.user_id == data.user_id).Select(c => c.ID);

                        if (savedIds.Any())
                        {
                            foreach (var item in savedIds)
                            {
                                // Each row is loaded again by primary key. The already listed
                                // allItems holds the same data, but this lookup is what the loop
                                // uses.
                                var savedData = _sqLiteConnection.Get<Student_News>(item);
                                var itos = new Notice_Data();
                                {
                                    // noticeSubtyp is not copied back from the cache, so offline
                                    // rows leave it at its default.
                                    itos.datetime = savedData.datetime;
                                    itos.noticeby = savedData.noticeby;
                                    itos.noticedate = savedData.noticedate;
                                    itos.noticefileurl = savedData.noticefileurl;
                                    itos.noticeid = savedData.noticeid;
                                    itos.noticelink = savedData.noticelink;
                                    itos.noticetext = savedData.noticetext;
                                    itos.noticetitle = savedData.noticetitle;
                                    itos.noticetoid = savedData.noticetoid;
                                    itos.noticetovalue = savedData.noticetovalue;
                                    itos.noticetype = savedData.noticetype;
                                    itos.year = savedData.year;
                                    // The icon markers are rebuilt with the same rules as the
                                    // online path, so Download_Tab and Link_Tab behave the same
                                    // offline. Download_Tab still needs a connection unless the
                                    // file is already saved.
                                    if (string.IsNullOrEmpty(savedData.noticefileurl))
                                        itos.imgsrcDownload = "";
                                    else
                                        itos.imgsrcDownload = "downloads.png";
                                    if (savedData.noticelink == "")
                                        itos.imgsrcLink = "";
                                    else
                                        itos.imgsrcLink = "link.png";
                                };
                                dt.Add(itos);
                            }

                            ListView1.ItemsSource = dt;

                            ListView1.IsVisible = true;
                            Act.IsRunning = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                        }
                        else
                        {
                            // The cache has rows, but none belong to this user, so this is handled
                            // the same as an empty cache.
                            await
                                DisplayAlert("Notification", "No Data Please Check Your Internet !! Try Again", "OK");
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
                i = 1;
            }
            // Every path that finished normally returns here. Only a caught exception goes on to
            // hide the spinner and show the alert.
            if (i != 1) return;
            Act.IsRunning = false;
            Act.IsVisible = false;
            ActLbl.IsVisible = false;
            await DisplayAlert("Notification", "No Data !!!", "OK");
            Navigation.RemovePage(this);
        }

        /// <summary>
        /// Opens a notice's attachment. It reuses a file that was already saved on the device, and
        /// otherwise downloads it and then saves and opens it. The loading popup is removed on
        /// every branch, including the catch, so it does not stay on screen.
        /// </summary>
        private async void Download_Tab(object sender, EventArgs e)
        {
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
                var img = (Image)sender;
                var obj = img.BindingContext;
                // The cast assumes the icon was set from a file name. Any other source type throws
                // and ends in the "Please Try Again" alert.
                var currentsource = ((FileImageSource)img.Source).File;
                // An empty or null file name means the row has no attachment, set in
                // News_OnAppearing, so the tap only closes the popup.
                if (currentsource != "" && currentsource != null)
                {
                    var sel = (Notice_Data)obj;
                    // The local file name is the part of the URL after the last slash. For
                    // example, ".../School_portal/files/a.pdf" gives "a.pdf". The same name is
                    // used to find and to save the file.
                    string file = sel.noticefileurl.Substring(sel.noticefileurl.LastIndexOf('/') + 1);
                    var res = DependencyService.Get<ISaveAndLoad>().View(file);
                    // Only the result "Not exist" leads to a download. Any other result is taken
                    // to mean the service already handled the existing file.
                    if (res == "Not exist")
                    {
                        var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                        if (status == "Connected")
                        {
                            Act.IsRunning = true;
                            Act.IsVisible = true;
                            Act.Color = Color.Blue;
                            using (var client = new HttpClient())
                            {
                                // noticefileurl already holds the absolute URL built in
                                // News_OnAppearing or restored from the cache, so it is requested
                                // as it is.
                                var res1 = await client.GetByteArrayAsync(sel.noticefileurl);

                                // The downloaded bytes are wrapped in a stream because SaveAndView
                                // takes a stream together with the target file name.
                                var ms = new System.IO.MemoryStream(res1);
                                DependencyService.Get<ISaveAndLoad>().SaveAndView(file, ms);
                            }
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            Act.IsRunning = false;
                            Act.IsVisible = false;
                        }
                        else
                        {
                            await DisplayAlert("Notification", "No Internet", "OK");
                            await Navigation.RemovePopupPageAsync(loadingPage);
                        }
                    }
                    else
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                    }
                }
                else
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                }
            }
            catch
            {
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "Please Try Again", "OK");
            }
        }

        /// <summary>
        /// Opens a notice's link in a popup. The loading popup is pushed only after the icon check
        /// passes, so taps on rows without a link open nothing.
        /// </summary>
        private async void Link_Tab(object sender, EventArgs e)
        {
            try
            {
                var img = (Image)sender;
                var obj = img.BindingContext;
                var currentsource = ((FileImageSource)img.Source).File;
                if (currentsource != "" && currentsource != null)
                {
                    // Connectivity is read before the two-second delay, so a connection change
                    // during the delay is not seen.
                    var status = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                    var loadingPage = new LoadingPopupPage();
                    await Navigation.PushPopupAsync(loadingPage);
                    // Keeps the loading popup visible for a fixed two seconds before the link is
                    // opened or an alert is shown.
                    await System.Threading.Tasks.Task.Delay(2000);
                    if (status == "Connected")
                    {
                        var sel = (Notice_Data)obj;
                        var link = sel.noticelink;
                        // A null link can reach this point because the icon is hidden only for an
                        // empty string, so the tap is answered here with an alert.
                        if (link == null)
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "Sorry No Link Available", "OK");
                            return;
                        }
                        // The link popup is pushed before the loading popup is removed, so the
                        // loading popup covers the switch.
                        await Navigation.PushPopupAsync(new WebView(link));
                        await Navigation.RemovePopupPageAsync(loadingPage);
                    }
                    else
                    {
                        await Navigation.RemovePopupPageAsync(loadingPage);
                        await DisplayAlert("Notification", "No Internet", "OK");
                    }
                }
            }
            catch
            {
            }
        }
    }
}
