using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelriLia.Classes.DATA.Message;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StringContent = System.Net.Http.StringContent;
using XamarinForms.SQLite;
using Exception = System.Exception;

namespace TelriLia
{
    [XamlFilePath("Message.xaml")]
    public class Message : ContentPage
    {
        private readonly SQLite.SQLiteConnection _sqLiteConnection;
        public string To_ID_Global;
        public string From_ID_Global;
        public System.Threading.CancellationTokenSource CancellationToken { get; set; }
        public ObservableCollection<Chat_Histroy> dt { get; set; }

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private ListView ListView1;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private Grid Message_Send_Stack;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private Entry SendMsg_Text;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private Image Send_Img;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private ActivityIndicator Act;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private Label ActLbl;

        public Message(string TO_ID, string Name)
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            dt = new ObservableCollection<Chat_Histroy>();
            Title = Name;
            To_ID_Global = TO_ID;
        }

        private async void Message_Appearing(object sender, EventArgs e)
        {
            CancellationToken = new System.Threading.CancellationTokenSource();
            var token = CancellationToken.Token;
            _sqLiteConnection.Update(new Message_To_ID()
            {
                ID = 1,
                TO_ID_SQL = To_ID_Global
            });

            var data = _sqLiteConnection.Get<Student_login>(1);
            From_ID_Global = data.user_id;

            try
            {
                await UPDATEALL_SQL();
                Act.IsRunning = false; Act.IsVisible = false;
                ActLbl.IsVisible = false;
                var allItems_New = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();
                var sql_Delete = allItems_New
                    .Where(c => (c.to_id == To_ID_Global && c.from_id == From_ID_Global) || (c.to_id == From_ID_Global && c.from_id == To_ID_Global))
                    .Select(c => c.ID);
                if (sql_Delete.Any())
                {
                    dt.Clear();
                    ListView1.ItemsSource = null;
                    foreach (var p in sql_Delete)
                    {
                        var data_sql = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(p);
                        Chat_Histroy d = new Chat_Histroy()
                        {
                            chat_id = data_sql.chat_id,
                            count = data_sql.count,
                            del_by = data_sql.del_by,
                            del_date = data_sql.del_date,
                            del_flag = data_sql.del_flag,
                            file_path = data_sql.file_path,
                            fname = data_sql.fname,
                            from_id = data_sql.from_id,
                            group_id = data_sql.group_id,
                            IS_ON_Server = data_sql.IS_ON_Server,
                            link = data_sql.link,
                            photo_path = data_sql.photo_path,
                            seen_by = data_sql.seen_by,
                            send_date = data_sql.send_date,
                            stud_id = data_sql.stud_id,
                            text = data_sql.text,
                            to_id = data_sql.to_id,
                            user_id = data_sql.user_id
                        };
                        if (data_sql.to_id == To_ID_Global)
                        {
                            d.Horiz_Opt = LayoutOptions.End;
                            d.FrameBackClr = Xamarin.Forms.Color.FromHex("#64B5F6");
                            if (d.IS_ON_Server)
                            {
                                d.Imgsrc = Xamarin.Forms.ImageSource.FromFile("check.png");
                            }
                            else
                            {
                                d.Imgsrc = Xamarin.Forms.ImageSource.FromFile("time.png");
                            }
                            d.TextColor = Xamarin.Forms.Color.FromHex("#FFFFFF");
                        }
                        else
                        {
                            d.Horiz_Opt = LayoutOptions.Start;
                            d.FrameBackClr = Xamarin.Forms.Color.FromHex("#90A4AE");
                            d.TextColor = Xamarin.Forms.Color.FromHex("#000000");
                        }
                        dt.Add(d);
                    }
                    ListView1.IsVisible = true;
                    ListView1.ItemsSource = dt;
                    var lastItem = ListView1.ItemsSource.Cast<Object>().LastOrDefault();
                    ListView1.ScrollTo(lastItem, ScrollToPosition.End, false);
                    await Message_Send_Stack.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                    Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                    {
                        if (token.IsCancellationRequested) return false;
                        CN_Chat(); return true;
                    });
                }
                else
                {
                    Act.IsRunning = false; Act.IsVisible = false;
                    ActLbl.IsVisible = false;
                    ListView1.IsVisible = true;
                    var sql_Delete_in = allItems_New.Where(c => c.from_id == data.user_id && c.to_id == To_ID_Global).Select(c => c.ID);
                    if (sql_Delete_in.Any())
                    {
                        dt.Clear();
                        ListView1.ItemsSource = null;
                        foreach (var p in sql_Delete_in)
                        {
                            var data_sql = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(p);
                            Chat_Histroy d = new Chat_Histroy()
                            {
                                chat_id = data_sql.chat_id,
                                count = data_sql.count,
                                del_by = data_sql.del_by,
                                del_date = data_sql.del_date,
                                del_flag = data_sql.del_flag,
                                file_path = data_sql.file_path,
                                fname = data_sql.fname,
                                from_id = data_sql.from_id,
                                group_id = data_sql.group_id,
                                IS_ON_Server = data_sql.IS_ON_Server,
                                link = data_sql.link,
                                photo_path = data_sql.photo_path,
                                seen_by = data_sql.seen_by,
                                send_date = data_sql.send_date,
                                stud_id = data_sql.stud_id,
                                text = data_sql.text,
                                to_id = data_sql.to_id,
                                user_id = data_sql.user_id
                            };
                            if (data_sql.to_id == To_ID_Global)
                            {
                                d.Horiz_Opt = LayoutOptions.End;
                                d.FrameBackClr = Xamarin.Forms.Color.FromHex("#64B5F6");
                                d.Imgsrc = Xamarin.Forms.ImageSource.FromFile("check.png");
                                d.TextColor = Xamarin.Forms.Color.FromHex("#FFFFFF");
                            }
                            else
                            {
                                d.Horiz_Opt = LayoutOptions.Start;
                                d.FrameBackClr = Xamarin.Forms.Color.FromHex("#90A4AE");
                                d.TextColor = Xamarin.Forms.Color.FromHex("#000000");
                            }
                            dt.Add(d);
                        }
                        ListView1.IsVisible = true;
                        ListView1.ItemsSource = dt;

                        var lastItem = ListView1.ItemsSource.Cast<Object>().LastOrDefault();
                        ListView1.ScrollTo(lastItem, ScrollToPosition.End, false);
                        await Message_Send_Stack.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                        Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                        {
                            if (token.IsCancellationRequested) return false;
                            CN_Chat(); return true;
                        });
                    }
                    else
                    {
                        Get_fresh_Data();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public async void Get_fresh_Data()
        {
            var data = _sqLiteConnection.Get<Student_login>(1);
            var token = CancellationToken.Token;

            String connection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (connection == "Connected")
            {
                await UPDATEALL_SQL();
                try
                {
                    System.Uri uri = new System.Uri(App.Server + "/Quasarex_API/api/chatRetrieval?from_id=" + data.user_id + "&to_id=" + To_ID_Global + "");
                    using (var client = new System.Net.Http.HttpClient())
                    {
                        var response = await client.GetStringAsync(uri);
                        var dz = JsonConvert.DeserializeObject<Chat_Histroy[]>(response);
                        foreach (var item in dz)
                        {
                            Chat_Histroy c = new Chat_Histroy();
                            c.user_id = item.user_id;
                            c.to_id = item.to_id;
                            c.text = item.text;
                            c.stud_id = item.stud_id;
                            c.send_date = item.send_date;
                            c.seen_by = item.seen_by;
                            c.photo_path = item.photo_path;
                            c.link = item.link;
                            c.group_id = item.group_id;
                            c.from_id = item.from_id;
                            c.fname = item.fname;
                            c.file_path = item.file_path;
                            c.del_flag = item.del_flag;
                            c.del_date = item.del_date;
                            c.del_by = item.del_by;
                            c.count = item.count;
                            c.chat_id = item.chat_id;
                            c.IS_ON_Server = true;
                            if (data.user_id == item.from_id)
                            {
                                c.Horiz_Opt = LayoutOptions.End;
                                c.FrameBackClr = Xamarin.Forms.Color.FromHex("#64B5F6");
                                c.Imgsrc = Xamarin.Forms.ImageSource.FromFile("check.png");
                                c.TextColor = Xamarin.Forms.Color.FromHex("#FFFFFF");
                            }
                            else
                            {
                                c.Horiz_Opt = LayoutOptions.Start;
                                c.FrameBackClr = Xamarin.Forms.Color.FromHex("#90A4AE");
                                c.TextColor = Xamarin.Forms.Color.FromHex("#000000");
                            }
                            dt.Add(c);
                        }
                        var items_in_Order = dt.OrderBy(item => Convert.ToDateTime(item.send_date, System.Globalization.CultureInfo.InvariantCulture));
                        var allItems_New = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();
                        foreach (var d in items_in_Order)
                        {
                            string Exist_chatId = d.chat_id;
                            String Exist_to = d.to_id;
                            String Exist_from = d.from_id;
                            var sql_Delete = allItems_New.Where(c => (c.chat_id == Exist_chatId && c.to_id == Exist_to && c.from_id == Exist_from)).Select(c => c.chat_id);
                            if (!sql_Delete.Any())
                            {
                                _sqLiteConnection.Insert(new CHAT_HISTORY_SQL()
                                {
                                    chat_id = d.chat_id,
                                    count = d.count,
                                    del_by = d.del_by,
                                    del_date = d.del_date,
                                    del_flag = d.del_flag,
                                    file_path = d.file_path,
                                    fname = d.fname,
                                    from_id = d.from_id,
                                    group_id = d.group_id,
                                    link = d.link,
                                    photo_path = d.photo_path,
                                    seen_by = d.seen_by,
                                    send_date = d.send_date,
                                    stud_id = d.stud_id,
                                    text = d.text,
                                    to_id = d.to_id,
                                    user_id = d.user_id,
                                    IS_ON_Server = true
                                });
                            }
                        }
                        Act.IsRunning = false; Act.IsVisible = false;
                        ActLbl.IsVisible = false;
                        ListView1.IsVisible = true;
                        ListView1.ItemsSource = items_in_Order;
                        var lastItem = ListView1.ItemsSource.Cast<Object>().LastOrDefault();
                        ListView1.ScrollTo(lastItem, ScrollToPosition.End, false);
                        await Message_Send_Stack.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                        Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                        {
                            if (token.IsCancellationRequested) return false;
                            CN_Chat(); return true;
                        });
                    }
                }
                catch (Exception exception)
                {
                    ListView1.Header = "               Send Your First Message ";
                    await Message_Send_Stack.ScaleTo(1, App.AnimationSpeed, Easing.SinIn);
                    Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                    {
                        if (token.IsCancellationRequested) return false;
                        CN_Chat(); return true;
                    });
                }
            }
            else
            {
                await DisplayAlert("Notification", "No Internet", "OK");
                Navigation.RemovePage(this);
            }
        }

        private void R_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                var n = (Label)sender;
                string p = n.Text;
                n.Text = p.Substring(12, 5);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CancellationToken.Cancel();
        }

        protected override bool OnBackButtonPressed()
        {
            _sqLiteConnection.Update(new Message_To_ID()
            {
                ID = 1,
                TO_ID_SQL = ""
            });
            To_ID_Global = "";
            return false;
        }

        private async Task UPDATEALL_SQL()
        {
            try
            {
                var connection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
                if (connection == "Connected")
                {
                    var allItems_New = _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList();
                    var sql_Delete =
                        allItems_New.Where(c => (c.IS_ON_Server == false && c.from_id == From_ID_Global))
                            .Select(c => c.ID);

                    foreach (int i in sql_Delete)
                    {
                        var data_sql = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(i);
                        SendChat c = new SendChat();
                        c.chat_id = "";
                        c.Count = "";
                        c.del_by = "";
                        c.del_date = "";
                        c.del_flag = "";
                        c.file_path = "";
                        c.Fname = "";
                        c.from_id = "";
                        c.group_id = "";
                        c.link = "";
                        c.photo_path = "";
                        c.seen_by = "";
                        c.text = data_sql.text;
                        c.send_date = data_sql.send_date;
                        c.stud_id = "";
                        c.to_id = data_sql.to_id;
                        c.user_id = From_ID_Global;
                        var uri = new System.Uri(App.Server + "/Quasarex_API/api/teacherComm/");
                        var obj = JsonConvert.SerializeObject(c);
                        var client = new System.Net.Http.HttpClient();
                        var httpResponse = await client.PostAsync(uri, new StringContent(obj, Encoding.UTF8,
                                "text/json"));
                        string cd = await httpResponse.Content.ReadAsStringAsync();
                        if (cd == "\"success\"")
                        {
                            _sqLiteConnection.Update(new CHAT_HISTORY_SQL()
                            {
                                ID = i,
                                chat_id = data_sql.chat_id,
                                count = data_sql.count,
                                del_by = data_sql.del_by,
                                del_date = data_sql.del_date,
                                del_flag = data_sql.del_flag,
                                file_path = data_sql.file_path,
                                fname = data_sql.fname,
                                FrameBackClr = data_sql.FrameBackClr,
                                from_id = data_sql.from_id,
                                group_id = data_sql.group_id,
                                Horiz_Opt = data_sql.Horiz_Opt,
                                Imgsrc = data_sql.Imgsrc,
                                IS_ON_Server = true,
                                link = data_sql.link,
                                photo_path = data_sql.photo_path,
                                seen_by = data_sql.seen_by,
                                send_date = data_sql.send_date,
                                stud_id = data_sql.stud_id,
                                text = data_sql.text,
                                TextColor = data_sql.TextColor,
                                to_id = data_sql.to_id,
                                user_id = data_sql.user_id
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private string getMonthName(string mntID)
        {
            string monthName = "";
            if ((mntID == "1")) //January
            {
                monthName = "Jan";
            }
            else if ((mntID == "2")) //February
            {
                monthName = "Feb";
            }
            else if ((mntID == "3")) //March
            {
                monthName = "Mar";
            }
            else if ((mntID == "4")) //April
            {
                monthName = "Apr";
            }
            else if ((mntID == "5")) //May
            {
                monthName = "May";
            }
            else if ((mntID == "6")) //June
            {
                monthName = "Jun";
            }
            else if ((mntID == "7")) //July 
            {
                monthName = "Jul";
            }
            else if ((mntID == "8")) //August
            {
                monthName = "Aug";
            }
            else if ((mntID == "9")) //September
            {
                monthName = "Sep";
            }
            else if ((mntID == "10")) //October
            {
                monthName = "Oct";
            }
            else if ((mntID == "11")) //November
            {
                monthName = "Nov";
            }
            else if ((mntID == "12")) //December
            {
                monthName = "Dec";
            }
            return monthName;
        }
        private async void Send_Message(object sender, EventArgs e)
        {
            try
            {
                if (SendMsg_Text.Text != null && SendMsg_Text.Text != "" && Send_Img.IsEnabled)
                {
                    Send_Img.IsEnabled = false;
                    ListView1.Header = "";
                    await UPDATEALL_SQL();
                    SendChat d = new SendChat();
                    d.chat_id = "";
                    d.Count = "";
                    d.del_by = "";
                    d.del_date = "";
                    d.del_flag = "";
                    d.file_path = "";
                    d.Fname = "";
                    d.from_id = "";
                    d.group_id = "";
                    d.link = "";
                    d.photo_path = "";
                    d.seen_by = "";
                    d.text = SendMsg_Text.Text;
                    DateTime c1 = DateTime.Now;
                    var a = getMonthName(c1.Month.ToString());
                    d.send_date = c1.Year + "-" + a + "-" + c1.Day.ToString("00") + " " + c1.Hour.ToString("00") + ":" + c1.Minute.ToString("00") + ":" + c1.Second + ":" + c1.Millisecond;
                    d.stud_id = "";
                    d.to_id = To_ID_Global;
                    d.user_id = From_ID_Global;

                    var last_do = dt.ToList()
                        .Where(p => p.from_id == From_ID_Global)
                        .OrderBy(item => item.send_date);
                    var lastItem = new ObservableCollection<Chat_Histroy>(last_do.ToList()).LastOrDefault();

                    Chat_Histroy u = new Chat_Histroy();
                    u.text = SendMsg_Text.Text;
                    u.send_date = d.send_date;
                    u.Horiz_Opt = LayoutOptions.End;
                    u.FrameBackClr = Xamarin.Forms.Color.FromHex("#64B5F6");
                    u.Imgsrc = Xamarin.Forms.ImageSource.FromFile("time.png");
                    u.TextColor = Xamarin.Forms.Color.FromHex("#FFFFFF");
                    u.IS_ON_Server = false;
                    dt.Add(u);
                    ListView1.ItemsSource = dt;

                    var lastItemN = ListView1.ItemsSource.Cast<Object>().LastOrDefault();
                    ListView1.ScrollTo(lastItemN, ScrollToPosition.End, false);
                    int chat_id1 = 1;
                    try
                    {
                        chat_id1 = Convert.ToInt32(lastItem.chat_id) + 1;
                    }
                    catch (Exception)
                    {
                    }
                    _sqLiteConnection.Insert(new CHAT_HISTORY_SQL()
                    {
                        chat_id = chat_id1.ToString(),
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
                        send_date = d.send_date,
                        stud_id = "",
                        text = SendMsg_Text.Text,
                        to_id = To_ID_Global,
                        user_id = "",
                        IS_ON_Server = false,
                        FrameBackClr = "#64B5F6",
                        Imgsrc = "time.png",
                        TextColor = "#FFFFFF"
                    });

                    SendMsg_Text.Text = "";
                    var uri = new System.Uri(App.Server + "/Quasarex_API/api/teacherComm/");
                    var obj = JsonConvert.SerializeObject(d);
                    var client = new System.Net.Http.HttpClient();
                    var httpResponse = await client.PostAsync(uri, new StringContent(obj, Encoding.UTF8,
                            "text/json"));
                    string cd = await httpResponse.Content.ReadAsStringAsync();
                    Send_Img.IsEnabled = true;
                    if (cd == "\"success\"")
                    {
                        var sql_Delete =
                            _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList()
                                .Where(c => (!c.IS_ON_Server && c.from_id == From_ID_Global && c.chat_id == chat_id1.ToString()))
                                .Select(c => c.ID);
                        foreach (int i in sql_Delete)
                        {
                            var data_sql = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(i);
                            _sqLiteConnection.Update(new CHAT_HISTORY_SQL()
                            {
                                ID = i,
                                chat_id = data_sql.chat_id,
                                count = data_sql.count,
                                del_by = data_sql.del_by,
                                del_date = data_sql.del_date,
                                del_flag = data_sql.del_flag,
                                file_path = data_sql.file_path,
                                fname = data_sql.fname,
                                FrameBackClr = data_sql.FrameBackClr,
                                from_id = data_sql.from_id,
                                group_id = data_sql.group_id,
                                Horiz_Opt = data_sql.Horiz_Opt,
                                Imgsrc = data_sql.Imgsrc,
                                IS_ON_Server = true,
                                link = data_sql.link,
                                photo_path = data_sql.photo_path,
                                seen_by = data_sql.seen_by,
                                send_date = data_sql.send_date,
                                stud_id = data_sql.stud_id,
                                text = data_sql.text,
                                TextColor = data_sql.TextColor,
                                to_id = data_sql.to_id,
                                user_id = data_sql.user_id
                            });
                        }

                        var sql_Delete_in =
                            _sqLiteConnection.Table<CHAT_HISTORY_SQL>().ToList().Where(c => ((c.to_id == To_ID_Global && c.from_id == From_ID_Global) || (c.to_id == From_ID_Global && c.from_id == To_ID_Global))).Select(c => c.ID);
                        dt.Clear();
                        ListView1.ItemsSource = null;

                        foreach (int i in sql_Delete_in)
                        {
                            var data_sql = _sqLiteConnection.Get<CHAT_HISTORY_SQL>(i);
                            Chat_Histroy dg = new Chat_Histroy()
                            {
                                chat_id = data_sql.chat_id,
                                count = data_sql.count,
                                del_by = data_sql.del_by,
                                del_date = data_sql.del_date,
                                del_flag = data_sql.del_flag,
                                file_path = data_sql.file_path,
                                fname = data_sql.fname,
                                from_id = data_sql.from_id,
                                group_id = data_sql.group_id,
                                IS_ON_Server = data_sql.IS_ON_Server,
                                link = data_sql.link,
                                photo_path = data_sql.photo_path,
                                seen_by = data_sql.seen_by,
                                send_date = data_sql.send_date,
                                stud_id = data_sql.stud_id,
                                text = data_sql.text,
                                to_id = data_sql.to_id,
                                user_id = data_sql.user_id
                            };
                            if (data_sql.to_id == To_ID_Global)
                            {
                                dg.Horiz_Opt = LayoutOptions.End;
                                dg.FrameBackClr = Xamarin.Forms.Color.FromHex("#64B5F6");
                                dg.Imgsrc = Xamarin.Forms.ImageSource.FromFile("check.png");
                                dg.TextColor = Xamarin.Forms.Color.FromHex("#FFFFFF");
                            }
                            else
                            {
                                dg.Horiz_Opt = LayoutOptions.Start;
                                dg.FrameBackClr = Xamarin.Forms.Color.FromHex("#90A4AE");
                                dg.TextColor = Xamarin.Forms.Color.FromHex("#000000");
                            }
                            dt.Add(dg);
                        }
                        ListView1.IsVisible = true;
                        ListView1.ItemsSource = dt;

                        var lastItemK = ListView1.ItemsSource.Cast<Object>().LastOrDefault();
                        ListView1.ScrollTo(lastItemK, ScrollToPosition.End, false);
                    }
                }
            }
            catch (Exception exception)
            {
                Send_Img.IsEnabled = true;
            }
        }

        public async void CN_Chat()
        {
            var data = _sqLiteConnection.Get<Message_To_ID>(1);
            var data_New = _sqLiteConnection.Get<Student_login>(1);
            if (data.TO_ID_SQL != To_ID_Global) return;
            String connection = CrossConnectivity.Current.IsConnected ? "Connected" : "No Connection";
            if (connection == "Connected")
            {
                try
                {
                    System.Uri uri = new System.Uri(App.Server + "/Quasarex_API/api/chatRetrievalForNewMsg?from_id=" + data_New.user_id + "&to_id=" + data.TO_ID_SQL + "");
                    using (var client = new System.Net.Http.HttpClient())
                    {
                        var response = await client.GetStringAsync(uri);
                        var items_in_Order =
                            JsonConvert.DeserializeObject<Chat_Histroy[]>(response)
                                .OrderBy(item => Convert.ToDateTime(item.send_date, System.Globalization.CultureInfo.InvariantCulture));
                        foreach (var item in items_in_Order)
                        {
                            Chat_Histroy c = new Chat_Histroy();
                            c.user_id = item.user_id;
                            c.to_id = item.to_id;
                            c.text = item.text;
                            c.stud_id = item.stud_id;
                            c.send_date = item.send_date;
                            c.seen_by = item.seen_by;
                            c.photo_path = item.photo_path;
                            c.link = item.link;
                            c.group_id = item.group_id;
                            c.from_id = data.TO_ID_SQL;
                            c.fname = item.fname;
                            c.file_path = item.file_path;
                            c.del_flag = item.del_flag;
                            c.del_date = item.del_date;
                            c.del_by = item.del_by;
                            c.count = item.count;
                            c.chat_id = item.chat_id;
                            if (data_New.user_id == item.to_id)
                            {
                                c.Horiz_Opt = LayoutOptions.Start;
                                c.FrameBackClr = Xamarin.Forms.Color.FromHex("#90A4AE");
                                c.TextColor = Xamarin.Forms.Color.FromHex("#000000");
                            }
                            else
                            {
                                c.Horiz_Opt = LayoutOptions.End;
                                c.FrameBackClr = Xamarin.Forms.Color.FromHex("#64B5F6");
                                c.Imgsrc = Xamarin.Forms.ImageSource.FromFile("check.png");
                                c.TextColor = Xamarin.Forms.Color.FromHex("#FFFFFF");
                            }
                            dt.Add(c);

                            ListView1.ItemsSource = dt;

                            var lastItemN = ListView1.ItemsSource.Cast<Object>().LastOrDefault();
                            ListView1.ScrollTo(lastItemN, ScrollToPosition.End, false);

                            _sqLiteConnection.Insert(new CHAT_HISTORY_SQL()
                            {
                                chat_id = item.chat_id,
                                count = item.count,
                                del_by = item.del_by,
                                del_date = item.del_date,
                                del_flag = item.del_flag,
                                file_path = item.file_path,
                                fname = item.fname,
                                from_id = data.TO_ID_SQL,
                                group_id = item.group_id,
                                link = item.link,
                                photo_path = item.photo_path,
                                seen_by = item.seen_by,
                                send_date = item.send_date,
                                stud_id = item.stud_id,
                                text = item.text,
                                to_id = item.to_id,
                                user_id = item.user_id
                            });
                        }
                    }
                }
                catch (Exception exception)
                {
                }
            }
        }

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private void InitializeComponent()
        {
            this.LoadFromXaml(typeof(Message));
            ListView1 = this.FindByName<ListView>("ListView1");
            Message_Send_Stack = this.FindByName<Grid>("Message_Send_Stack");
            SendMsg_Text = this.FindByName<Entry>("SendMsg_Text");
            Send_Img = this.FindByName<Image>("Send_Img");
            Act = this.FindByName<ActivityIndicator>("Act");
            ActLbl = this.FindByName<Label>("ActLbl");
        }
    }
}
