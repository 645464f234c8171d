/*
 * Shows the notices addressed to the logged-in staff user, with a local SQLite cache for offline
 * use. Each time Notice_OnAppearing runs, it reads the user row and checks connectivity. Online,
 * it fetches the notices from the server API, prepares them for display and stores any notice not
 * yet cached for this user in the Staff_Notice table. Offline, it rebuilds the list from that
 * user's cached rows instead. Both paths fill the dt collection and bind it to ListView1, whose
 * download and link icons call Download_Tab and Link_Tab with the tapped row as the Image's
 * BindingContext.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelriLia.Classes.DATA;
using TelriLia.interfaces;
using ImageCircle.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using Plugin.FilePicker;

namespace TelriLia.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notice_to_me_Tech : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and shared by every handler, so the constructor must run
        /// before any of them.
        /// </summary>
        private readonly SQLite.SQLiteConnection _sqLiteConnection;

        /// <summary>
        /// The one collection bound to ListView1; each appearance clears and refills it rather than
        /// replacing it.
        /// </summary>
        public ObservableCollection<Notice_Data> dt { get; set; }

        public Notice_to_me_Tech()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();

            dt = new ObservableCollection<Notice_Data>();
        }

        public async void Notice_OnAppearing(object sender, EventArgs e)
        {
            // Row key 1 is read as the current user, and its user_id drives both the API URL and
            // the cache filter; this call sits outside the try, so a failure here is not turned
            // into the "No Data" alert.
            var data = _sqLiteConnection.Get<Student_login>(1);

            dt.Clear();

            var checkconnect = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

            // Set to 1 only by the outer catch, so the alert after the try runs only when the
            // online or offline path threw.
            var errorFlag = 0;
            try
            {
                if (checkconnect == "Connected")
                {
                    dt.Clear();

                    // With a user_id of 42 this yields App.Server +
                    // "/School_API/api/staffNotice/42?type=self".
                    var url =
                        new Uri(App.Server + "/School_API/api/staffNotice/" + data.user_id + "?type=self");

                    using (var client = new HttpClient())
                    {
                        // A failed request or non-success status throws here and ends in the outer
                        // catch, which shows "No Data !!!".
                        var content = await client.GetStringAsync(url);

                        var itemlist = JsonConvert.DeserializeObject<Notice_Data[]>(content);

                        foreach (var i in itemlist)
                        {
                            // Each server item is copied into a new object so display text and
                            // icon names can be set without touching the deserialized array.
                            var datData = new Notice_Data();

                            datData.datetime = i.datetime;
                            // These prefixes are stored in the cache as well, which is why the
                            // offline path copies noticeby and noticetext unchanged.
                            datData.noticeby = "Notice by :- " + i.noticeby;
                            datData.noticedate = i.noticedate;
                            datData.noticeid = i.noticeid;
                            datData.noticelink = i.noticelink;
                            datData.noticetext = "--> " + i.noticetext;
                            datData.noticetitle = i.noticetitle;
                            datData.noticetoid = i.noticetoid;
                            datData.noticetovalue = i.noticetovalue;
                            datData.noticetype = i.noticetype;
                            datData.year = i.year;

                            // When the server sends no file path, noticefileurl stays unset and
                            // the blank icon name tells Download_Tab there is nothing to fetch.
                            if (string.IsNullOrEmpty(i.noticefileurl))
                            {
                                datData.imgsrcDownload = "";
                            }
                            else
                            {
                                // The first two characters of the server path are dropped before
                                // joining, so a path such as "~/Uploads/a.pdf" becomes App.Server
                                // + "/School_portal/Uploads/a.pdf"; a one-character path makes
                                // Substring throw into the outer catch.
                                datData.noticefileurl = App.Server + "/School_portal" + i.noticefileurl.Substring(2);

                                datData.imgsrcDownload = "downloads.png";
                            }
                            // Only an exact empty string hides the link icon; a null link still
                            // gets "link.png", and Link_Tab then reports that no link is
                            // available.
                            if (i.noticelink == "")
                            {
                                datData.imgsrcLink = "";
                            }
                            else
                            {
                                datData.imgsrcLink = "link.png";
                            }
                            datData.noticeSubtyp = i.noticeSubtyp;

                            dt.Add(datData);
                        }

                        _sqLiteConnection.Table<Staff_Notice>().ToList().Count();

                        var count = itemlist.Count();

                        // dt was cleared and filled from itemlist in the same order, so an index
                        // into itemlist is also an index into dt.
                        var counter = count; //Find total items

                        try
                        {
                            // An exception not handled by the inner catch, such as a failing
                            // insert, ends the loop here, leaving later notices uncached while the
                            // list is still shown.
                            for (var z = 0; z < count; z++)
                            {
                                //Starting with the last objects first

                                var j = z + 1;

                                // Indices run from the end: with count 3, z = 0, 1 and 2 read
                                // dt[2], dt[1] and dt[0], so the last server notice is cached
                                // first; the offline path later lists rows by descending ID.
                                var dt_new = dt.ElementAt(counter - j);

                                try
                                {
                                    // The match is keyed on both user and notice id, so a notice
                                    // cached for a different user does not stop it being stored
                                    // for this one.
                                    var dt_ext = _sqLiteConnection.Table<Staff_Notice>().First(c => c.user_id == data.user_id && c.noticeid == dt_new.noticeid);

                                    if (dt_ext.noticeid != dt_new.noticeid)
                                    {
                                        // Execute an insert command

                                        _sqLiteConnection.Insert(new Staff_Notice
                                        {
                                            datetime = dt_new.datetime,
                                            noticeby = dt_new.noticeby,
                                            noticedate = dt_new.noticedate,
                                            noticefileurl = dt_new.noticefileurl,
                                            noticeid = dt_new.noticeid,
                                            noticelink = dt_new.noticelink,
                                            noticetext = dt_new.noticetext,
                                            noticetitle = dt_new.noticetitle,
                                            noticetoid = dt_new.noticetoid,
                                            noticetovalue = dt_new.noticetovalue,
                                            noticetype = dt_new.noticetype,
                                            year = dt_new.year,
                                            noticeSubtyp = dt_new.noticeSubtyp,
                                            user_id = data.user_id,
                                            IsRead = true
                                        });
                                    }
                                }
                                catch (Exception)
                                {
                                    // First throws when this user has no row of this notice, so the notice is inserted
                                    _sqLiteConnection.Insert(new Staff_Notice
                                    {
                                        datetime = dt_new.datetime,
                                        noticeby = dt_new.noticeby,
                                        noticedate = dt_new.noticedate,
                                        noticefileurl = dt_new.noticefileurl,
                                        noticeid = dt_new.noticeid,
                                        noticelink = dt_new.noticelink,
                                        noticetext = dt_new.noticetext,
                                        noticetitle = dt_new.noticetitle,
                                        noticetoid = dt_new.noticetoid,
                                        noticetovalue = dt_new.noticetovalue,
                                        noticetype = dt_new.noticetype,
                                        year = dt_new.year,
                                        noticeSubtyp = dt_new.noticeSubtyp,
                                        user_id = data.user_id,
                                        IsRead = true
                                    });
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // The spinner is hidden and the list bound only after the caching loop, so
                        // the user sees the list once the database writes are done.
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;

                        ListView1.ItemsSource = dt;
                        ListView1.IsVisible = true;
                    }
                }

                else //if internet is off
                {
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;

                    // The whole table is loaded first; if it holds no rows for any user, the alert
                    // is shown and the list stays empty.
                    var allItems = _sqLiteConnection.Table<Staff_Notice>().ToList();

                    if (allItems.Count == 0)
                    {
                        await DisplayAlert("Notification", "No Data Please Check Your Internet !! Try Again", "OK");
                        return;
                    }

                    dt.Clear();

                    // The query is deferred: Any and the foreach each run it over allItems,
                    // filtered to this user, highest ID first.
                    var userNotices = allItems.OrderByDescending(item => item.ID).Where(x => x.user_id == data.user_id);

                    if (userNotices.Any())
                    {
                        foreach (var dt11 in userNotices)
                        {
                            var notice = new Notice_Data();

                            notice.datetime = dt11.datetime;
                            // No prefix is added here, because the cached values already carry the
                            // prefixes added on the online path.
                            notice.noticeby = dt11.noticeby;
                            notice.noticedate = dt11.noticedate;
                            notice.noticefileurl = dt11.noticefileurl;
                            notice.noticeid = dt11.noticeid;
                            notice.noticelink = dt11.noticelink;
                            notice.noticetext = dt11.noticetext;
                            notice.noticetitle = dt11.noticetitle;
                            notice.noticetoid = dt11.noticetoid;
                            notice.noticetovalue = dt11.noticetovalue;
                            notice.noticetype = dt11.noticetype;
                            notice.year = dt11.year;

                            // Icons are rebuilt from the cached values, with the same empty checks
                            // as the online path, so the tap handlers behave the same offline.
                            if (string.IsNullOrEmpty(dt11.noticefileurl))
                            {
                                notice.imgsrcDownload = "";
                            }
                            else
                            {
                                notice.imgsrcDownload = "downloads.png";
                            }
                            if (dt11.noticelink == "")
                            {
                                notice.imgsrcLink = "";
                            }
                            else
                            {
                                notice.imgsrcLink = "link.png";
                            }
                            dt.Add(notice);
                        }

                        ListView1.ItemsSource = dt;
                        ListView1.IsVisible = true;

                        return;
                    }

                    // Reached when the cache has rows but none belong to this user.
                    await DisplayAlert("Notification", "No Data Please Check Your Internet !! Try Again", "OK");
                }
            }
            catch (Exception)
            {
                errorFlag = 1;
            }

            switch (errorFlag)
            {
                case 1: // catch
                {
                    // The online path hides the spinner only on success, so the error path hides
                    // it here as well.
                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;

                    await DisplayAlert("Notification", "No Data !!!", "OK");
                    break;
                    }
            }
        }

        /// <summary>
        /// Pushes a loading popup first and removes it on every path, including the catch, before
        /// any alert is shown.
        /// </summary>
        private async void Download_Tab(object sender, EventArgs e)
        {
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            try
            {
                var btn = (Image) sender;
                var con = btn.BindingContext;

                // A null or non-file image source makes the cast or the File read throw, which
                // lands in the catch and shows "Try Again".
                var imageSource = (FileImageSource) btn.Source;

                var check = imageSource.File;

                // A blank icon name means the notice had no file, set when the list was built, so
                // nothing is fetched.
                if (check != "" && check != null)
                {
                    var t = (Notice_Data) con;
                    // The file name is the last path segment, so ".../Uploads/a.pdf" gives
                    // "a.pdf", the name passed to the platform save service.
                    var name = t.noticefileurl.Substring(t.noticefileurl.LastIndexOf('/') + 1);
                    var checking = DependencyService.Get<ISaveAndLoad>().View(name);

                    // Only the "Not exist" result leads to a download; any other result from View
                    // skips the request and just closes the popup.
                    if (checking == "Not exist")
                    {
                        var checkconnect = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

                        if (checkconnect == "Connected")
                        {
                            // The page's own spinner runs alongside the popup while the bytes are
                            // fetched.
                            Act.IsRunning = true;
                            Act.IsVisible = true;
                            Act.Color = Color.Blue;

                            using (var client = new HttpClient())
                            {
                                // for file
                                var willBeSaveStream =
                                    new System.IO.MemoryStream(await client.GetByteArrayAsync(t.noticefileurl));

                                // for view
                                DependencyService.Get<ISaveAndLoad>().SaveAndView(name, willBeSaveStream);
                            }

                            // Removed only after SaveAndView returns, so the popup covers both the
                            // download and the hand-off to the platform service.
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

                await DisplayAlert("Notification", "Try Again", "OK");
            }
        }

        /// <summary>
        /// Any exception is swallowed, so a failed tap gives the user no message.
        /// </summary>
        private async void Link_Tab(object sender, EventArgs e)
        {
            try
            {
                var btn1 = (Image) sender;

                var con = btn1.BindingContext;

                var imageSource = (FileImageSource) btn1.Source;

                var check = imageSource.File;

                // The same blank icon check as Download_Tab, so tapping a row with no link does
                // nothing.
                if (check != "" && check != null)
                {
                    // Connectivity is read before the two-second delay, so the branch below uses
                    // the state at the moment of the tap.
                    var checkconnect = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";

                    var loadingPage = new LoadingPopupPage();
                    await Navigation.PushPopupAsync(loadingPage);

                    await Task.Delay(2000);

                    if (checkconnect == "Connected")
                    {
                        var t = (Notice_Data) con;

                        var link = t.noticelink;

                        // Only null is checked here, because an empty link already gave a blank
                        // icon and was stopped by the check above.
                        if (link == null)
                        {
                            await Navigation.RemovePopupPageAsync(loadingPage);
                            await DisplayAlert("Notification", "Sorry No Link Available", "OK");

                            return;
                        }

                        // The WebView type built with the link is pushed as a popup, and only then
                        // is the loading popup removed.
                        await Navigation.PushPopupAsync(new WebView(link));
                        await Navigation.RemovePopupPageAsync(loadingPage);
                    }
                    else
                    {
                        // The popup is removed before the alert, so the alert is not hidden behind
                        // it.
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
