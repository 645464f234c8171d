/*
 * Shows a logged-in student's notices and keeps a local SQLite copy of them for offline viewing.
 * Each time the page appears, it fetches the list from the server when a connection is reported,
 * reshapes each item for display and inserts the rows not yet cached. With no connection, it
 * rebuilds the list from the cached rows instead. Row taps and icon taps use the shown item's
 * fields: image attachments open in a popup, files are downloaded and handed to a platform
 * save-and-view service, and links open in a popup web view.
 */
using System;
using System.Collections.Generic;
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
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;

namespace TelriLia
{
    public partial class Notice : ContentPage
    {
        /// <summary>
        /// Shared by the constructor, the appearing handler and the item-selection handler; it
        /// comes from the platform's SQLite dependency service.
        /// </summary>
        readonly SQLiteConnection _sqLiteConnection;

        /// <summary>
        /// The constructor must run before Notice_OnAppearing, because it creates both the
        /// collection and the cache table that the handler uses.
        /// </summary>
        public Notice()
        {
            InitializeComponent();
            // A missing table gives an empty column list, so the Student_Notice table is created
            // only on first use and existing cached rows are kept.
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();

            dt = new ObservableCollection<Notice_Data>();

            string tableName = "Student_Notice";
            var tableInfo = _sqLiteConnection.GetTableInfo(tableName);
            if (!tableInfo.Any())
            {
                _sqLiteConnection.CreateTable<Student_Notice>();
            }
        }
        /// <summary>
        /// Backing collection for ListView1; both the online and the offline paths refill it.
        /// </summary>
        public ObservableCollection<Notice_Data> dt { get; set; }
        /// <summary>
        /// Clearing first stops a second appearance from adding the notices on top of the ones
        /// already shown.
        /// </summary>
        public async void Notice_OnAppearing(object sender, EventArgs e)
        {
            dt.Clear();
            bool err = false;
            // Reads the Student_login row with primary key 1 and uses its user_id both in the
            // request URL and as the owner of cached rows. If Get finds no row it throws, and the
            // catch below shows "No Data !!!" and removes the page.
            var data = _sqLiteConnection.Get<Student_login>(1);
            // Connectivity is sampled once here, so a connection lost mid-request surfaces as an
            // exception rather than as the offline path.
            string net = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            try
            {
                if (net == "Connected")
                {
                    // Requests the student's notices, for example App.Server +
                    // "/School_API/api/notice/42?type=student" when user_id is 42.
                    var uri = new Uri(App.Server + "/School_API/api/notice/" + data.user_id + "?type=student");
                    using (var client = new HttpClient())
                    {
                        // A failed request or invalid JSON throws here and ends in the catch
                        // block, so nothing is cached for that attempt.
                        Notice_Data[] noticeList = JsonConvert.DeserializeObject<Notice_Data[]>(await client.GetStringAsync(uri));

                        foreach (var x in noticeList)
                        {
                            var u = new Notice_Data();
                            u.datetime = x.datetime;
                            // The "Notice by :- " and "--> " prefixes are added before caching, so
                            // rows stored below already hold display-ready text, and the offline
                            // path shows them without adding them again.
                            u.noticeby = "Notice by :- " + x.noticeby;
                            u.noticedate = x.noticedate;
                            if (x.noticefileurl != null && x.noticefileurl != "")
                            {
                                // Drops the first two characters of the server's relative path and
                                // rebases it, e.g. "~/files/n1.pdf" becomes App.Server +
                                // "/School_portal/files/n1.pdf". This absolute URL is what gets
                                // cached and later downloaded.
                                u.noticefileurl = App.Server + "/School_portal" + x.noticefileurl.Substring(2);
                            }
                            u.noticeid = x.noticeid;
                            u.noticelink = x.noticelink;
                            u.noticetext = "--> " + x.noticetext;
                            u.noticetitle = x.noticetitle;
                            u.noticetoid = x.noticetoid;
                            u.noticetovalue = x.noticetovalue;
                            u.noticetype = x.noticetype;
                            u.year = x.year;
                            // An empty image source hides the download icon, and Download_Tab also
                            // checks for it to ignore taps on rows without a file.
                            if (string.IsNullOrEmpty(x.noticefileurl))
                            {
                                u.imgsrcDownload = "";
                            }
                            else
                            {
                                u.imgsrcDownload = "downloads.png";
                            }
                            // Only an empty string hides the link icon. A null link still gets
                            // "link.png", and Link_Tab then reports that no link is available.
                            if (x.noticelink == "")
                            {
                                u.imgsrcLink = "";
                            }
                            else
                            {
                                u.imgsrcLink = "link.png";
                            }
                            u.noticeSubtyp = x.noticeSubtyp;
                            dt.Add(u);
                        }
                    }
                    // The snapshot is taken once before inserting, and a notice counts as cached
                    // only when both user_id and noticeid match, so one notice can be cached
                    // separately for different users.
                    List<Student_Notice> allItems = _sqLiteConnection.Table<Student_Notice>().ToList();
                    if (allItems.Any())
                    {
                        foreach (var data1 in dt)
                        {
                            var collectionToCompare = allItems
                                .Where(c => c.user_id == data.user_id && c.noticeid == data1.noticeid)
                                .Select(c => c.ID);
                            if (!collectionToCompare.Any())
                            {
                                // New rows are inserted with IsRead set to true, and imgbyte stays
                                // unset until Notice_ImgShow downloads and stores the image.
                                _sqLiteConnection.Insert(new Student_Notice
                                {
                                    datetime = data1.datetime,
                                    noticeby = data1.noticeby,
                                    noticedate = data1.noticedate,
                                    noticefileurl = data1.noticefileurl,
                                    noticeid = data1.noticeid,
                                    noticelink = data1.noticelink,
                                    noticetext = data1.noticetext,
                                    noticetitle = data1.noticetitle,
                                    noticetoid = data1.noticetoid,
                                    noticetovalue = data1.noticetovalue,
                                    noticetype = data1.noticetype,
                                    year = data1.year,
                                    noticeSubtyp = data1.noticeSubtyp,
                                    user_id = data.user_id,
                                    IsRead = true
                                });
                            }
                        }
                    }
                    else
                    {
                        // With an empty table, no per-item lookup is needed, so every fetched
                        // notice is inserted.
                        foreach (var data1 in dt)
                        {

                            _sqLiteConnection.Insert(new Student_Notice
                            {
                                datetime = data1.datetime,
                                noticeby = data1.noticeby,
                                noticedate = data1.noticedate,
                                noticefileurl = data1.noticefileurl,
                                noticeid = data1.noticeid,
                                noticelink = data1.noticelink,
                                noticetext = data1.noticetext,
                                noticetitle = data1.noticetitle,
                                noticetoid = data1.noticetoid,
                                noticetovalue = data1.noticetovalue,
                                noticetype = data1.noticetype,
                                year = data1.year,
                                noticeSubtyp = data1.noticeSubtyp,
                                user_id = data.user_id,
                                IsRead = true
                            });
                        }
                    }
                    // The list is shown and the activity indicator and its label are hidden only
                    // after the cache has been updated.
                    ListView1.ItemsSource = dt;

                    ListView1.IsVisible = true;
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                }
                else
                {
                    // Offline path: the cached rows are the only source. An empty table shows the
                    // alert and removes this page from the navigation stack.
                    List<Student_Notice> allItems = _sqLiteConnection.Table<Student_Notice>().ToList();
                    if (allItems.Count == 0)
                    {
                        await DisplayAlert("Notification", "No Data Please Check Your Internet !! Try Again", "OK");
                        Navigation.RemovePage(this);
                        return;
                    }
                    // Descending ID puts the most recently inserted notices first. Only this
                    // user's rows are kept, and only their IDs are selected, for the lookups
                    // below.
                    var collectionToCompare = allItems
                        .OrderByDescending(item => item.ID)
                        .Where(c => c.user_id == data.user_id)
                        .Select(c => c.ID);
                    if (collectionToCompare.Any())
                    {
                        foreach (var id in collectionToCompare)
                        {
                            // Each ID comes from the current table, so Get loads the full row
                            // again for that ID.
                            var x = _sqLiteConnection.Get<Student_Notice>(id);

                            // noticeSubtyp is not copied on this path, and the text fields already
                            // carry the prefixes added when they were cached.
                            Notice_Data u = new Notice_Data
                            {
                                datetime = x.datetime,
                                noticeby = x.noticeby,
                                noticedate = x.noticedate,
                                noticefileurl = x.noticefileurl,
                                noticeid = x.noticeid,
                                noticelink = x.noticelink,
                                noticetext = x.noticetext,
                                noticetitle = x.noticetitle,
                                noticetoid = x.noticetoid,
                                noticetovalue = x.noticetovalue,
                                noticetype = x.noticetype,
                                year = x.year
                            };
                            if (string.IsNullOrEmpty(x.noticefileurl))
                            {
                                u.imgsrcDownload = "";
                            }
                            else
                            {
                                u.imgsrcDownload = "downloads.png";
                            }
                            if (x.noticelink == "")
                            {
                                u.imgsrcLink = "";
                            }
                            else
                            {
                                u.imgsrcLink = "link.png";
                            }
                            dt.Add(u);
                        }
                        ListView1.ItemsSource = dt;

                        ListView1.IsVisible = true;
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                    }
                    else
                    {
                        await DisplayAlert("Notification", "No Data Please Check Your Internet !! Try Again", "OK");
                        Navigation.RemovePage(this);
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                    }
                }
            }
            catch (Exception)
            {
                err = true;
            }
            // Any failure above, from the login lookup, the request, the JSON or SQLite, ends
            // here: the spinner is hidden, an alert is shown and the page is closed.
            if (err)
            {
                Act.IsRunning = false;
                Act.IsVisible = false;
                ActLbl.IsVisible = false;
                await DisplayAlert("Notification", "No Data !!!", "OK");
                Navigation.RemovePage(this);
            }
        }

        /// <summary>
        /// Tap handler for a row's download icon. The sender's BindingContext is the Notice_Data
        /// row it belongs to. The loading popup is pushed first and removed on every path,
        /// including the catch block.
        /// </summary>
        private async void Download_Tab(object sender, EventArgs e)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
                Image i = (Image)sender;
                var datacontext = i.BindingContext;
                // The icon's file name doubles as the "has attachment" flag: it is empty exactly
                // when imgsrcDownload was set to "" for a row without a file URL.
                string sb = ((FileImageSource)i.Source).File;
                if (sb == "" || sb == null)
                {
                    await Navigation.RemovePopupPageAsync(loadingPage);
                }
                else
                {
                    Notice_Data item = (Notice_Data)datacontext;
                    // Takes the text after the last '/', e.g. ".../School_portal/files/n1.pdf"
                    // gives "n1.pdf", and uses it as the local file name.
                    var ImgName = item.noticefileurl.Substring(item.noticefileurl.LastIndexOf('/') + 1);
                    // When the service answers with anything other than "Not exist", no download
                    // happens and only the popup is closed.
                    var viewImg = DependencyService.Get<ISaveAndLoad>().View(ImgName);
                    if (viewImg == "Not exist")
                    {
                        string net = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                        if (net == "Connected")
                        {
                            Act.IsRunning = true;
                            Act.IsVisible = true;
                            Act.Color = Color.Blue;
                            using (var client = new HttpClient())
                            {
                                // Downloads the whole file into memory before handing it to the
                                // platform service, which saves it under ImgName and opens it.
                                var stream1 = new System.IO.MemoryStream(await client.GetByteArrayAsync(item.noticefileurl));
                                DependencyService.Get<ISaveAndLoad>().SaveAndView(ImgName, stream1);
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


            }
            catch
            {
                await Navigation.RemovePopupPageAsync(loadingPage);
                await DisplayAlert("Notification", "Try Again", "OK");
            }
        }

        /// <summary>
        /// Tap handler for a row's link icon. Taps on an icon with an empty source do nothing, and
        /// every exception is swallowed without a message.
        /// </summary>
        private async void Link_Tab(object sender, EventArgs e)
        {
            try
            {
                Image i = (Image)sender;
                var datacontext = i.BindingContext;
                string sb = ((FileImageSource)i.Source).File;
                if (sb == "" || sb == null)
                {

                }
                else
                {
                    string net = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                    LoadingPopupPage loadingPage = new LoadingPopupPage();
                    await Navigation.PushPopupAsync(loadingPage);
                    // Connectivity is read before this fixed two-second wait, so the popup stays
                    // up at least that long even when offline.
                    await System.Threading.Tasks.Task.Delay(2000);
                    if (net == "Connected")
                    {
                        Notice_Data item = (Notice_Data)datacontext;
                        string weblink = item.noticelink;

                        // Catches the case where the link is null but "link.png" was still
                        // assigned.
                        if (weblink == null)
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "Sorry No Link Available", "OK");
                        }
                        else
                        {
                           
                            // The web view popup is pushed before the loading popup is removed, so
                            // there is no gap in which neither is shown.
                            await Navigation.PushPopupAsync(new WebView(weblink));
                            await Navigation.RemovePopupPageAsync(loadingPage);
                        }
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

        /// <summary>
        /// Opens the image viewer only for rows whose file URL ends in a common image extension.
        /// Other rows do nothing here, and their files are reached through the download icon
        /// instead.
        /// </summary>
        private async void ListView1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Notice_Data item = (Notice_Data)e.SelectedItem;
            // Resetting the selection lets the same row be tapped again. The reset raises this
            // event again with a null SelectedItem, which the null check below filters out.
            ListView1.SelectedItem = null;
            // A null URL becomes "", which has an empty extension and so never matches. The
            // comparison is case-insensitive through ToLower, e.g. "a.JPG" gives ".jpg".
            if (item != null && new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }.Contains(System.IO.Path.GetExtension(item.noticefileurl ?? "").ToLower()))
            {
                // Passes the cached bytes of the first stored row with this noticeid, whatever its
                // user. When imgbyte is still null, Notice_ImgShow downloads the image and stores
                // it in that row.
                await Navigation.PushPopupAsync(new Notice_ImgShow(item.noticeid, _sqLiteConnection.Table<Student_Notice>().ToList().First(x => x.noticeid == item.noticeid).imgbyte));
            }
        }

    }
}
