/*
 * Runs a one-to-one chat screen between the logged-in user and one partner, using a local SQLite
 * cache and an HTTP API. On appearing, the page records the partner as the active conversation in
 * the Message_To_ID row and uploads any of the user's pending messages. It then shows the cached
 * rows for the pair or, when there are none, downloads the history and caches it. After that, a
 * 5-second timer calls CN_Chat to fetch new messages until OnDisappearing cancels the shared
 * token. Send_Message shows a message at once as pending, stores it, posts it and rebuilds the
 * list from the cache on a success reply. The loading, sending and polling methods all share dt as
 * the ListView's item source.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TelriLia.Classes.DATA.TeacherData.Message;
using Newtonsoft.Json;
using Plugin.Connectivity;
using SQLite;
using XamarinForms.SQLite.SQLite;
using Xamarin.Forms;
using XamarinForms.SQLite;
using Xamarin.Forms.Xaml;


using System.Net.Http;

using System.Text;

using System.Threading;

using System.Threading.Tasks;

namespace TelriLia.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Message_Tech : ContentPage
    {
        /// <summary>
        /// Connection from the platform's ISQLite service. Every cache read and write on this page
        /// goes through it: Message_To_ID, Student_login and CHAT_HISTORY_SQL.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// A new source is created on each appearance, and its token is captured by the polling
        /// timers. OnDisappearing cancels it. Get_fresh_Data reads it too, so it must not run
        /// before Message_Appearing has set it.
        /// </summary>
        public CancellationTokenSource CancellationToken { get; set; }
        /// <summary>
        /// Partner ID for this page. Messages whose to_id equals it are drawn as the user's own,
        /// and CN_Chat compares it with the stored active-conversation marker.
        /// </summary>
        public string To_ID_Global;
        /// <summary>
        /// Logged-in user's ID, taken from Student_login row 1 in Message_Appearing. UPDATEALL_SQL
        /// and Send_Message filter on it, so it has to be set before they run.
        /// </summary>
        public string From_ID_Global;
        /// <summary>
        /// Bubbles currently shown. It is cleared and refilled from the cache, appended to by
        /// Get_fresh_Data, Send_Message and CN_Chat, and reassigned as ListView1.ItemsSource after
        /// each change.
        /// </summary>
        public ObservableCollection<getContact_List_ChatHistory> dt { get; set; }

        /// <summary>
        /// Only stores the partner ID and uses Name as the page title. All loading waits for the
        /// Appearing handler.
        /// </summary>
        public Message_Tech(string TO_ID, string Name)
        {
            InitializeComponent();

            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();

            dt = new ObservableCollection<getContact_List_ChatHistory>();

            Title = Name;
            To_ID_Global = TO_ID;
        }
        /// <summary>
        /// On each appearance, marks this partner as active, flushes pending uploads, and then
        /// draws the conversation from the cache or falls back to a server download. It ends by
        /// starting the 5-second poll.
        /// </summary>
        private async void Message_Appearing(object sender, EventArgs e)
        {
          
            // A fresh source is needed because the previous one was cancelled in OnDisappearing,
            // and a cancelled token would stop a new timer on its first tick.
            CancellationToken = new CancellationTokenSource();
            var token = CancellationToken.Token;
                {
                    // Row 1 of Message_To_ID acts as a single "open conversation" marker. CN_Chat
                    // polls only while the marker still equals this page's partner, and
                    // OnBackButtonPressed resets it to an empty string.
                    Message_To_ID sql_update_message_to_ID = new Message_To_ID
                    {
                        ID = 1,
                        TO_ID_SQL = To_ID_Global
                    };
                    // sqlite-net Update writes only to an existing row with this primary key and
                    // never creates one, so row 1 is expected to exist already.
                    _sqLiteConnection.Update(sql_update_message_to_ID);

                    // These reads sit before the try, so a missing Student_login row 1 is not
                    // handled by the catch below.
                    Student_login s1 = _sqLiteConnection.Get<Student_login>(1);
                    From_ID_Global = s1.user_id;

                    try
                    {
                        // Runs after From_ID_Global is set, so earlier unsent messages from this
                        // user are retried before the list is drawn.
                        await UPDATEALL_SQL();
                        Act.IsRunning = false;
                        Act.IsVisible = false;
                        ActLbl.IsVisible = false;


                        // The whole table is loaded and filtered in memory, and each matching ID
                        // is then read again with Get.
                        var d4 = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();

                        // Selects both directions of the conversation: the user to the partner,
                        // and the partner to the user.
                        var ids = (from c in d4
                                   where (c.to_id == To_ID_Global && c.from_id == From_ID_Global) ||
                                   (c.to_id == From_ID_Global && c.from_id == To_ID_Global)
                                   select c.ID);

                        // With cached rows, the page renders from the cache without calling the
                        // history endpoint.
                        if (ids.Any())
                        {
                            // The list is detached while dt is refilled, so it is not told about
                            // each Add and is redrawn once on reattach.
                            dt.Clear();

                            ListView1.ItemsSource = null;

                            foreach (var id in ids)
                            {
                                // Copies the cached row into a display object and adds the layout
                                // properties, which the cache row type does not hold as Color or
                                // LayoutOptions.
                                var item = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(id);

                                getContact_List_ChatHistory obj = new getContact_List_ChatHistory();

                                obj.chat_id = item.chat_id;
                                obj.count = item.count;
                                obj.del_by = item.del_by;
                                obj.del_date = item.del_date;
                                obj.del_flag = item.del_flag;
                                obj.file_path = item.file_path;
                                obj.fname = item.fname;
                                obj.from_id = item.from_id;
                                obj.group_id = item.group_id;
                                obj.IS_ON_Server = item.IS_ON_Server;
                                obj.link = item.link;
                                obj.photo_path = item.photo_path;
                                obj.seen_by = item.seen_by;
                                obj.send_date = item.send_date;
                                obj.stud_id = item.stud_id;
                                obj.text = item.text;
                                obj.to_id = item.to_id;
                                obj.user_id = item.user_id;
                                // A row sent to the partner is the user's own message:
                                // right-aligned with a pink frame and white text. Every other row
                                // is left-aligned grey with black text.
                                if (item.to_id == To_ID_Global)
                                {
                                    obj.Horiz_Opt = LayoutOptions.End;
                                    obj.FrameBackClr = Color.FromHex("#E91E63");
                                    // The check icon marks a row the server has accepted. The
                                    // clock icon marks one still waiting for UPDATEALL_SQL or
                                    // Send_Message to confirm it.
                                    if (obj.IS_ON_Server)
                                    {
                                        obj.Imgsrc = ImageSource.FromFile("check.png");
                                    }
                                    else
                                    {
                                        obj.Imgsrc = ImageSource.FromFile("time.png");
                                    }


                                    obj.TextColor = Color.FromHex("#FFFFFF");

                                }
                                else
                                {
                                    obj.Horiz_Opt = LayoutOptions.Start;
                                    obj.FrameBackClr = Color.FromHex("#90A4AE");

                                    obj.TextColor = Color.FromHex("#000000");
                                }
                                dt.Add(obj);
                            }



                            ListView1.IsVisible = true;

                            ListView1.ItemsSource = dt;

                            // Scrolls to the newest bubble without animation. On an empty source
                            // LastOrDefault gives null.
                            var LastItem = ListView1.ItemsSource.Cast<object>().LastOrDefault();

                            ListView1.ScrollTo(LastItem, ScrollToPosition.End, false);

                            // Animates the send area to full scale only after the list is
                            // populated.
                            await Message_Send_Stack.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);


                            // Polls every 5 seconds for as long as the callback returns true. Once
                            // the token from this appearance is cancelled, the next tick returns
                            // false and the timer stops.
                            Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                            {
                                if (token.IsCancellationRequested) return false;
                                CN_Chat();
                                return true;
                            });

                        }
                        else
                        {
                            // Reached when the cache has no rows for either direction of this
                            // pair.
                            Act.IsRunning = false;
                            Act.IsVisible = false;
                            ActLbl.IsVisible = false;
                            ListView1.IsVisible = true;

                            var d5 = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();

                            var ids1 = (from c in d5
                                        where (c.from_id == s1.user_id && c.to_id == To_ID_Global)
                                        select c.ID);
                            if (ids1.Any())
                            {
                                dt.Clear();

                                ListView1.ItemsSource = null;

                                foreach (var id in ids1)
                                {
                                    var item = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(id);

                                    getContact_List_ChatHistory obj = new getContact_List_ChatHistory();

                                    obj.chat_id = item.chat_id;
                                    obj.count = item.count;
                                    obj.del_by = item.del_by;
                                    obj.del_date = item.del_date;
                                    obj.del_flag = item.del_flag;
                                    obj.file_path = item.file_path;
                                    obj.fname = item.fname;
                                    obj.from_id = item.from_id;
                                    obj.group_id = item.group_id;
                                    obj.IS_ON_Server = item.IS_ON_Server;
                                    obj.link = item.link;
                                    obj.photo_path = item.photo_path;
                                    obj.seen_by = item.seen_by;
                                    obj.send_date = item.send_date;
                                    obj.stud_id = item.stud_id;
                                    obj.text = item.text;
                                    obj.to_id = item.to_id;
                                    obj.user_id = item.user_id;
                                    if (item.to_id == To_ID_Global)
                                    {
                                        obj.Horiz_Opt = LayoutOptions.End;
                                        obj.FrameBackClr = Color.FromHex("#E91E63");
                                        obj.Imgsrc = ImageSource.FromFile("check.png");
                                        obj.TextColor = Color.FromHex("#FFFFFF");
                                    }
                                    else
                                    {
                                        obj.Horiz_Opt = LayoutOptions.Start;
                                        obj.FrameBackClr = Color.FromHex("#90A4AE");
                                        obj.TextColor = Color.FromHex("#000000");
                                    }
                                    dt.Add(obj);
                                }



                                ListView1.IsVisible = true;

                                ListView1.ItemsSource = dt;

                                var LastItem = ListView1.ItemsSource.Cast<object>().LastOrDefault();

                                ListView1.ScrollTo(LastItem, ScrollToPosition.End, false);



                                await Message_Send_Stack.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);


                                Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                                {
                                    if (token.IsCancellationRequested) return false;
                                    CN_Chat();
                                    return true;
                                });

                            }
                            else
                            {
                                // No cached history for this pair, so it is downloaded, cached and
                                // shown by Get_fresh_Data.
                                Get_fresh_Data();
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }
            





        }
        /// <summary>
        /// Downloads the full history for this pair, appends it to dt, and caches any rows not
        /// stored yet. It shows the result sorted by time, then starts polling. Any failure instead
        /// shows a "first message" header and still starts polling.
        /// </summary>
        public async void Get_fresh_Data()
        {
            Student_login sl = _sqLiteConnection.Get<Student_login>(1);
            // Reads the source created in Message_Appearing, so this method depends on that
            // handler having run first.
            var token = CancellationToken.Token;

            // Offline, the page shows an alert and removes itself instead of loading.
            var current = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (current == "Connected")
            {
                // Pending uploads go first, so the history fetched next can already include them.
                await UPDATEALL_SQL();
                int hadError = 0;
                try
                {
                     // The IDs are concatenated into the query string without encoding.
                     var uri = new Uri(App.Server + "/Portal_API/api/chatRetrieval?from_id="+sl.user_id+"&to_id="+To_ID_Global);
                    using (var client = new HttpClient())
                    {

                        var result = await client.GetStringAsync(uri);
           

                        
                        // Every row returned here came from the server, so each one is flagged
                        // IS_ON_Server.
                        var res_Post = JsonConvert.DeserializeObject<getContact_List_ChatHistory[]>(result);

                        foreach (var c in res_Post)
                        {
                            getContact_List_ChatHistory obj = new getContact_List_ChatHistory();

                            obj.user_id = c.user_id;
                            obj.to_id = c.to_id;
                            obj.text = c.text;
                            obj.stud_id = c.stud_id;
                            obj.send_date = c.send_date;
                            obj.seen_by = c.seen_by;
                            obj.photo_path = c.photo_path;
                            obj.link = c.link;
                            obj.group_id = c.group_id;
                            obj.from_id = c.from_id;
                            obj.fname = c.fname;
                            obj.file_path = c.file_path;
                            obj.del_flag = c.del_flag;
                            obj.del_date = c.del_date;
                            obj.del_by = c.del_by;
                            obj.count = c.count;
                            obj.chat_id = c.chat_id;


                            obj.IS_ON_Server = true;
                            // Orientation is decided by sender here, whereas the cache path uses
                            // to_id. For a message from the logged-in user both pick the
                            // right-hand pink style.
                            if (sl.user_id == c.from_id)
                            {
                                obj.Horiz_Opt = LayoutOptions.End;
                                obj.FrameBackClr = Color.FromHex("#E91E63");
                                obj.Imgsrc = ImageSource.FromFile("check.png");
                                obj.TextColor = Color.FromHex("#FFFFFF");
                            }
                            else
                            {
                                obj.Horiz_Opt = LayoutOptions.Start;
                                obj.FrameBackClr = Color.FromHex("#90A4AE");
                                obj.TextColor = Color.FromHex("#000000");
                            }
                            // Rows are appended to whatever dt already holds, without clearing it
                            // first.
                            dt.Add(obj);

                        }

                    }




                    // A deferred query over dt that parses send_date with the invariant culture,
                    // so values such as "Jan" month names parse. It runs again on each
                    // enumeration, and any unparsable date throws into the catch below.
                    var r = dt.OrderBy(item => Convert.ToDateTime(item.send_date, System.Globalization.CultureInfo.InvariantCulture));


                    // Snapshot of the cache taken once, before the loop. Rows inserted during this
                    // loop are not part of it.
                    var d6 = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();

                    foreach (var p in r)
                    {
                        var c1 = p.chat_id;
                        var t1 = p.to_id;
                        var f1 = p.from_id;



                        // A server row counts as already cached when chat_id, to_id and from_id
                        // all match one cached row.
                        var d8 = (from c in d6
                                  where (c.chat_id == c1) && (c.to_id == t1) && (c.from_id == f1)
                                  select c.chat_id);

                        // Only rows with no match are inserted, and they are stored as already on
                        // the server, so UPDATEALL_SQL will not upload them.
                        if (!d8.Any())
                        {
                            CHAT_HISTORY_SQL SQL_CHAT_HISTORY = new CHAT_HISTORY_SQL
                            {
                                chat_id = p.chat_id,
                                count = p.count,
                                del_by = p.del_by,
                                del_date = p.del_date,
                                del_flag = p.del_flag,
                                file_path = p.file_path,
                                fname = p.fname,
                                from_id = p.from_id,
                                group_id = p.group_id,
                                link = p.link,
                                photo_path = p.photo_path,
                                seen_by = p.seen_by,
                                send_date = p.send_date,
                                stud_id = p.stud_id,
                                text = p.text,
                                to_id = p.to_id,
                                user_id = p.user_id,
                                IS_ON_Server = true
                            };
                            _sqLiteConnection.Insert(SQL_CHAT_HISTORY);
                        }


                    }


                    Act.IsRunning = false;
                    Act.IsVisible = false;
                    ActLbl.IsVisible = false;

                    ListView1.IsVisible = true;

                    // The list gets the sorted query rather than dt. A later change to dt shows
                    // only after ItemsSource is set to dt again, as Send_Message and CN_Chat do.
                    ListView1.ItemsSource = r;

                    var LastItem = ListView1.ItemsSource.Cast<object>().LastOrDefault();

                    ListView1.ScrollTo(LastItem, ScrollToPosition.End, false);


                    await Message_Send_Stack.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);


                    // Same 5-second poll as in Message_Appearing, tied to the token read at the
                    // top of this method.
                    Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                    {
                        if (token.IsCancellationRequested) return false;
                        CN_Chat();
                        return true;
                    });





                }

                catch (Exception ex)
                {
                    // Any exception in the try lands here, for example from the request, the JSON
                    // or a date conversion.
                    hadError = 1;

                }
                // On failure, the header invites a first message and polling still starts, so
                // incoming messages can appear later.
                switch (hadError)
                {
                    case 1:
                        // Send_Message clears this header again before sending.
                        ListView1.Header="               Send Your First Message ";

                        await Message_Send_Stack.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);


                        Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                        {
                            if (token.IsCancellationRequested) return false;
                            CN_Chat();
                            return true;
                        });

                        break;
                }


            }

            else
            {


                // RemovePage takes this page off the navigation stack after the alert is
                // dismissed.
                await DisplayAlert("Notification", "No Internet", "OK");
                Navigation.RemovePage(this);
            }


        }

        /// <summary>
        /// For each label bound with this handler, shortens the text to five characters starting at
        /// index 12. Any exception, such as a null or too-short text, leaves the label unchanged.
        /// </summary>
        private void R_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                Label l = (Label)sender;
                string line = l.Text;

                // For a send_date built by Send_Message, the first 12 characters are "yyyy-MMM-dd
                // " (4+1+3+1+2+1), so the 5 taken are the "HH:mm" time.
                l.Text = line.Substring(12, 5);
            }
            catch (Exception ex)
            {


            }

        }
        /// <summary>
        /// Leaving the page stops polling. Every timer started from this appearance checks the same
        /// token.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cancel on the source makes the next timer tick return false, which ends that
            // Device.StartTimer loop.
            CancellationToken.Cancel();
        }
        /// <summary>
        /// Clears the active-conversation marker and the page's partner ID when the user presses
        /// back.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Message_To_ID sql_update_message_to_ID = new Message_To_ID
            {
                ID = 1,
                TO_ID_SQL = ""
            };
            _sqLiteConnection.Update(sql_update_message_to_ID);
            To_ID_Global = "";

            // Returning false lets the platform run its normal back navigation.
            return false;

        }

         /// <summary>
         /// Uploads every cached message from this user that is still flagged as not on the server,
         /// one POST per row. Each confirmed row is rewritten with IS_ON_Server true. A failed row
         /// keeps its flag and is retried on the next call, and an exception stops the loop for the
         /// remaining rows.
         /// </summary>
         private async Task UPDATEALL_SQL()
        {
            try
            {
                // Offline, nothing is attempted and every pending row stays pending.
                var current = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (current == "Connected")
                {
                    var sendMsg = new ObservableCollection<getContact_List_ChatHistory>(dt.Where(p => p.IS_ON_Server == false).ToList());
                    var d2 = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();
                    // Rows that CN_Chat stores have from_id set to the partner, so this filter
                    // only ever picks messages the user wrote.
                    var ids = (from c in d2
                               where c.IS_ON_Server == false && c.from_id == From_ID_Global
                               select c.ID);

                    foreach (var id in ids)
                    {
                        var old = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(id);


                        // The API gets only text, send_date, to_id and user_id. Every other field
                        // is sent as an empty string.
                        SendChat obj1 = new SendChat
                        {
                            chat_id = "",
                            Count = "",
                            del_by = "",
                            del_date = "",
                            del_flag = "",
                            file_path = "",
                            Fname = "",
                            from_id = "",
                            group_id = "",
                            link = "",
                            photo_path = "",
                            seen_by = "",
                            text = old.text,
                            send_date = old.send_date,
                            stud_id = "",
                            to_id = old.to_id,
                            user_id = From_ID_Global

                        };

                        dynamic Data = new System.Dynamic.ExpandoObject();


                        var uri = new Uri(App.Server + "/Portal_API/api/teacherComm/");
                        var data = JsonConvert.SerializeObject(obj1);


                        var httpClient2 = new HttpClient();
                        // Each pending row is posted and awaited in turn, so uploads go out in the
                        // order the IDs come from the query.
                        var response = await httpClient2.PostAsync(uri, new StringContent(data, Encoding.UTF8, "text/json"));

                        var s11 = await response.Content.ReadAsStringAsync();

                        // The body is compared with the JSON-encoded string "success", quotes
                        // included. Any other reply leaves the row pending.
                        if (s11 == "\"success\"")
                        {
                            // sqlite-net Update writes every column of the row with this ID. All
                            // fields are therefore copied from the stored row, so only
                            // IS_ON_Server changes.
                            CHAT_HISTORY_SQL sql_update_CHAT_HISTORY = new CHAT_HISTORY_SQL
                            {
                                ID = id,
                                chat_id = old.chat_id,
                                count = old.count,
                                del_by = old.del_by,
                                del_date = old.del_date,
                                del_flag = old.del_flag,
                                file_path = old.file_path,
                                fname = old.fname,
                                FrameBackClr = old.FrameBackClr,
                                from_id = old.from_id,
                                group_id = old.group_id,
                                Horiz_Opt = old.Horiz_Opt,
                                Imgsrc = old.Imgsrc,
                                IS_ON_Server = true,
                                link = old.link,
                                photo_path = old.photo_path,
                                seen_by = old.seen_by,
                                send_date = old.send_date,
                                stud_id = old.stud_id,
                                text = old.text,
                                TextColor = old.TextColor,
                                to_id = old.to_id,
                                user_id = old.user_id
                            };

                            _sqLiteConnection.Update(sql_update_CHAT_HISTORY);
                        }



                    }


                  
                }
            }
            catch (Exception ex)
            {

            }
          


        }
        /// <summary>
        /// Maps a month number given as text, "1" to "12" with no leading zero, to its three-letter
        /// English abbreviation. Any other input, including "01", returns an empty string.
        /// </summary>
        private string getMonthName(string mntID)
        {
            string result = "";

            if (mntID == "1")
            {
                result = "Jan";
            }
            else if (mntID == "2")
            {
                result = "Feb";
            }
            else if (mntID == "3")
            {
                result = "Mar";
            }
            else if (mntID == "4")
            {
                result = "Apr";
            }
            else if (mntID == "5")
            {
                result = "May";
            }
            else if (mntID == "6")
            {
                result = "Jun";
            }
            else if (mntID == "7")
            {
                result = "Jul";
            }
            else if (mntID == "8")
            {
                result = "Aug";
            }
            else if (mntID == "9")
            {
                result = "Sep";
            }
            else if (mntID == "10")
            {
                result = "Oct";
            }
            else if (mntID == "11")
            {
                result = "Nov";
            }
            else if (mntID == "12")
            {
                result = "Dec";
            }


            return result;
        }

        /// <summary>
        /// Sends the typed text to the partner. It first flushes older pending messages, then shows
        /// the new bubble as pending, caches it, posts it, and on success marks it sent and
        /// rebuilds the conversation from the cache.
        /// </summary>
        private async void Send_Message(object sender, EventArgs e)
        {
           
                try
                {
                    // Send_Img doubles as a busy flag: a second tap while a send is in progress is
                    // ignored.
                    if (SendMsg_Text.Text != null && SendMsg_Text.Text != "" && Send_Img.IsEnabled)
                    {
                        // Turned back on after the server reply, or in the catch if anything
                        // throws first.
                        Send_Img.IsEnabled = false;


                        // Removes the "Send Your First Message" header that Get_fresh_Data sets on
                        // failure.
                        ListView1.Header="";

                        // Older unsent messages are retried before this one is posted.
                        await UPDATEALL_SQL();

                        SendChat obj1 = new SendChat();
                        obj1.chat_id = "";
                        obj1.Count = "";
                        obj1.del_by = "";
                        obj1.del_date = "";
                        obj1.del_flag = "";
                        obj1.file_path = "";
                        obj1.Fname = "";
                        obj1.from_id = "";
                        obj1.group_id = "";
                        obj1.link = "";
                        obj1.photo_path = "";
                        obj1.seen_by = "";
                        obj1.text = SendMsg_Text.Text;

                        var ct = DateTime.Now;
                        string m1 = getMonthName(ct.Month.ToString());
                        // Produces "yyyy-MMM-dd HH:mm:" followed by unpadded seconds and
                        // milliseconds. For example, 7 s and 45 ms give a string ending ":7:45".
                        // Get_fresh_Data and CN_Chat later parse this field with
                        // Convert.ToDateTime.
                        obj1.send_date = ct.Year + "-" + m1 + "-" + ct.Day.ToString("00") + " " + ct.Hour.ToString("00") + ":" + ct.Minute.ToString("00") + ":" + ct.Second + ":" + ct.Millisecond;

                        obj1.stud_id = "";
                        obj1.to_id = To_ID_Global;
                        obj1.user_id = From_ID_Global;

                        // The user's own shown messages, ordered by the send_date text rather than
                        // by a parsed date. The last of them supplies the chat_id that the new
                        // message builds on.
                        var ed = new ObservableCollection<getContact_List_ChatHistory>(dt.ToList().OrderBy(item => item.send_date).Where(p => p.from_id == From_ID_Global).ToList());
                        var ed1 = ed.LastOrDefault();

                        getContact_List_ChatHistory obj2 = new getContact_List_ChatHistory();
                        obj2.text = SendMsg_Text.Text;

                        obj2.send_date = obj1.send_date;

                        obj2.Horiz_Opt = LayoutOptions.End;
                        obj2.FrameBackClr = Color.FromHex("#E91E63");
                        obj2.Imgsrc = ImageSource.FromFile("time.png");
                        obj2.TextColor = Color.FromHex("#FFFFFF");
                        obj2.IS_ON_Server = false;

                        dt.Add(obj2);

                        ListView1.ItemsSource = dt;

                        var LastItem = ListView1.ItemsSource.Cast<object>().LastOrDefault();

                        ListView1.ScrollTo(LastItem, ScrollToPosition.End, false);




                        // Local chat_id for the new message: the last own chat_id plus one, for
                        // example "41" gives 42. If the user has no shown messages, or the ID is
                        // not numeric, the conversion throws and the value stays 1.
                        int LastChatID = 1;
                        try
                        {
                            LastChatID = Convert.ToInt32(ed1.chat_id) + 1;
                        }
                        catch (Exception ex1)
                        {

                        }


                        // Stored as pending first, so the message survives a failed POST and
                        // UPDATEALL_SQL can resend it later.
                        CHAT_HISTORY_SQL SQL_CHAT_HISTORY = new CHAT_HISTORY_SQL
                        {
                            chat_id = LastChatID.ToString(),
                            count = "",
                            del_by = "",
                            del_date = "",
                            del_flag = "",
                            file_path = "",
                            fname = "",
                            from_id = From_ID_Global,
                            group_id = "",
                            link = "",
                            photo_path = "",
                            seen_by = "",
                            send_date = obj1.send_date,
                            stud_id = "",
                            text = SendMsg_Text.Text,
                            to_id = To_ID_Global,
                            user_id = "",
                            IS_ON_Server = false,

                            FrameBackClr = "#E91E6",
                            Imgsrc = "time.png",
                            TextColor = "#FFFFFF"

                        };
                        _sqLiteConnection.Insert(SQL_CHAT_HISTORY);

                        // The box is cleared before the network call. The text is already held in
                        // obj1 and in the cached row.
                        SendMsg_Text.Text = "";


                        dynamic Data = new System.Dynamic.ExpandoObject();


                        var uri = new Uri(App.Server + "/Portal_API/api/teacherComm/");
                        var data = JsonConvert.SerializeObject(obj1);


                        var httpClient2 = new HttpClient();
                        var response = await httpClient2.PostAsync(uri, new StringContent(data, Encoding.UTF8, "text/json"));

                        var s11 = await response.Content.ReadAsStringAsync();
                        // Re-enabled once any reply arrives, whether or not it reports success.
                        Send_Img.IsEnabled = true;

                        // On success, the pending cache rows from this user with the new chat_id
                        // are marked as on the server.
                        if (s11 == "\"success\"")
                        {

                            var r = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();
                            // Matches on chat_id as well as sender and pending state, so only rows
                            // with this computed ID are flipped.
                            var ids = (from c in r where (c.IS_ON_Server == false && c.from_id == From_ID_Global && c.chat_id == LastChatID.ToString()) select c.ID);

                            foreach (var id in ids)
                            {
                                var old = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(id);

                                CHAT_HISTORY_SQL sql_update_CHAT_HISTORY = new CHAT_HISTORY_SQL
                                {
                                    ID = id,
                                    chat_id = old.chat_id,
                                    count = old.count,
                                    del_by = old.del_by,
                                    del_date = old.del_date,
                                    del_flag = old.del_flag,
                                    file_path = old.file_path,
                                    fname = old.fname,
                                    FrameBackClr = old.FrameBackClr,
                                    from_id = old.from_id,
                                    group_id = old.group_id,
                                    Horiz_Opt = old.Horiz_Opt,
                                    Imgsrc = old.Imgsrc,
                                    IS_ON_Server = true,
                                    link = old.link,
                                    photo_path = old.photo_path,
                                    seen_by = old.seen_by,
                                    send_date = old.send_date,
                                    stud_id = old.stud_id,
                                    text = old.text,
                                    TextColor = old.TextColor,
                                    to_id = old.to_id,
                                    user_id = old.user_id
                                };

                                _sqLiteConnection.Update(sql_update_CHAT_HISTORY);
                            }


                            var d8 = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();

                            var ids1 = (from c in d8
                                        where (c.to_id == To_ID_Global && c.from_id == From_ID_Global) ||
                                        (c.to_id == From_ID_Global && c.from_id == To_ID_Global)
                                        select c.ID);


                            // The whole conversation is rebuilt from the cache, in the same
                            // two-direction query as on appearing. This replaces the optimistic
                            // bubble with the stored row.
                            dt.Clear();

                            ListView1.ItemsSource = null;


                            foreach (var id in ids1)
                            {
                                var item = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(id);

                                getContact_List_ChatHistory obj = new getContact_List_ChatHistory();

                                obj.chat_id = item.chat_id;
                                obj.count = item.count;
                                obj.del_by = item.del_by;
                                obj.del_date = item.del_date;
                                obj.del_flag = item.del_flag;
                                obj.file_path = item.file_path;
                                obj.fname = item.fname;
                                obj.from_id = item.from_id;
                                obj.group_id = item.group_id;
                                obj.IS_ON_Server = item.IS_ON_Server;
                                obj.link = item.link;
                                obj.photo_path = item.photo_path;
                                obj.seen_by = item.seen_by;
                                obj.send_date = item.send_date;
                                obj.stud_id = item.stud_id;
                                obj.text = item.text;
                                obj.to_id = item.to_id;
                                obj.user_id = item.user_id;
                                // In this rebuild every own message gets the check icon, whatever
                                // its IS_ON_Server value.
                                if (item.to_id == To_ID_Global)
                                {
                                    obj.Horiz_Opt = LayoutOptions.End;
                                    obj.FrameBackClr = Color.FromHex("#E91E63");
                                    obj.Imgsrc = ImageSource.FromFile("check.png");
                                    obj.TextColor = Color.FromHex("#FFFFFF");
                                }
                                else
                                {
                                    obj.Horiz_Opt = LayoutOptions.Start;
                                    obj.FrameBackClr = Color.FromHex("#90A4AE");
                                    obj.TextColor = Color.FromHex("#000000");
                                }
                                dt.Add(obj);
                            }



                            ListView1.IsVisible = true;

                            ListView1.ItemsSource = dt;

                            LastItem = ListView1.ItemsSource.Cast<object>().LastOrDefault();

                            ListView1.ScrollTo(LastItem, ScrollToPosition.End, false);

                          


                        }



                    }
                }
                catch (Exception ex2)
                {
                    // Any exception in the send path re-enables the button. The cached pending
                    // row, if already inserted, stays for UPDATEALL_SQL.
                    Send_Img.IsEnabled = true;
                }
           
          

        }
        /// <summary>
        /// Polling step, called every 5 seconds by the timer. It asks the server for new messages
        /// in this conversation, appends each one to dt, scrolls to it and inserts it into the
        /// cache.
        /// </summary>
        public async void CN_Chat()
        {
            Message_To_ID sql_update_message_to_ID = _sqLiteConnection.Get<Message_To_ID>(1);
            Student_login s1 = _sqLiteConnection.Get<Student_login>(1);
            // Does nothing unless the stored marker still names this page's partner. For example,
            // if another chat page for a different partner has since rewritten row 1, this page's
            // timer skips the request.
            if (sql_update_message_to_ID.TO_ID_SQL != To_ID_Global) return;

            var current = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (current == "Connected")
            {


                try
                {
                    // The partner ID comes from the marker row, which the check above has just
                    // made equal to To_ID_Global.
                    var uri = new Uri(App.Server + "/Portal_API/api/chatRetievalForNewMsgStaff?from_id=" + s1.user_id + "&to_id=" + sql_update_message_to_ID.TO_ID_SQL);
                    using (var client = new HttpClient())
                    {

                        var result = await client.GetStringAsync(uri);



                        var res_Post = JsonConvert.DeserializeObject<getContact_List_ChatHistory[]>(result);
                        // Rows are handled in send time order, parsed with the invariant culture.
                        // A date that cannot be parsed throws, and the catch skips the rest of
                        // this poll.
                        var r = res_Post.OrderBy(itm => Convert.ToDateTime(itm.send_date, System.Globalization.CultureInfo.InvariantCulture));
                        foreach (var c in r)
                        {
                            getContact_List_ChatHistory obj = new getContact_List_ChatHistory();

                            obj.user_id = c.user_id;
                            obj.to_id = c.to_id;
                            obj.text = c.text;
                            obj.stud_id = c.stud_id;
                            obj.send_date = c.send_date;
                            obj.seen_by = c.seen_by;
                            obj.photo_path = c.photo_path;
                            obj.link = c.link;
                            obj.group_id = c.group_id;
                            // from_id is forced to the partner ID, so the row matches the
                            // partner-to-user half of the conversation query, and UPDATEALL_SQL
                            // never picks it up as the user's own.
                            obj.from_id = sql_update_message_to_ID.TO_ID_SQL;
                            obj.fname = c.fname;
                            obj.file_path = c.file_path;
                            obj.del_flag = c.del_flag;
                            obj.del_date = c.del_date;
                            obj.del_by = c.del_by;
                            obj.count = c.count;
                            obj.chat_id = c.chat_id;


                            // A row addressed to the user is drawn as incoming on the left. Any
                            // other row is drawn on the right with the check icon.
                            if (s1.user_id == c.to_id)
                            {
                                obj.Horiz_Opt = LayoutOptions.Start;
                                obj.FrameBackClr = Color.FromHex("#90A4AE");
                                obj.TextColor = Color.FromHex("#000000");
                            }
                            else
                            {
                                obj.Horiz_Opt = LayoutOptions.End;
                                obj.FrameBackClr = Color.FromHex("#E91E63");
                                obj.Imgsrc = ImageSource.FromFile("check.png");
                                obj.TextColor = Color.FromHex("#FFFFFF");
                            }
                            // The source is reassigned and scrolled once per row, so each new
                            // message appears as it is handled.
                            dt.Add(obj);

                            ListView1.ItemsSource = dt;

                            var LastItem = ListView1.ItemsSource.Cast<object>().LastOrDefault();

                            ListView1.ScrollTo(LastItem, ScrollToPosition.End, false);


                            CHAT_HISTORY_SQL SQL_CHAT_HISTORY = new CHAT_HISTORY_SQL
                            {
                                chat_id = c.chat_id,
                                count = c.count,
                                del_by = c.del_by,
                                del_date = c.del_date,
                                del_flag = c.del_flag,
                                file_path = c.file_path,
                                fname = c.fname,
                                from_id = sql_update_message_to_ID.TO_ID_SQL,
                                group_id = c.group_id,
                                link = c.link,
                                photo_path = c.photo_path,
                                seen_by = c.seen_by,
                                send_date = c.send_date,
                                stud_id = c.stud_id,
                                text = c.text,
                                to_id = c.to_id,
                                user_id = c.user_id
                            };
                            // Inserted without checking the cache for an existing matching row,
                            // unlike the insert in Get_fresh_Data.
                            _sqLiteConnection.Insert(SQL_CHAT_HISTORY);
                        }
                    }
                }

                catch (Exception ex)
                {
                }
            }
        }
    }
}
