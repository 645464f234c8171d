namespace TelriLia.Droid
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.Media;
    using Android.OS;
    using Android.Util;
    using System.Threading.Tasks;
    using System.Net.Http;
    using System.Threading;

    using System.Collections.ObjectModel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Java.IO;

    using Android.Graphics;

    using Xamarin.Forms;


    using SQLite;
    using XamarinForms.SQLite;

    using System.IO;
    using System.Linq;

    [Service]
    class News_notification : Service
    {
        static readonly string TAG = "X:" + typeof(News_notification).Name;
        static readonly int TimerWait = 900000;

        Timer timer;
        DateTime startTime;
        bool isStarted;
        public ObservableCollection<LocalNotice> dt { get; set; }
        SQLiteConnection conn;

        public SQLiteConnection sql_connection_method()
        {
            // the service's one connection, opened again after a Dispose
            if (conn != null && conn.Handle != null)
            {
                return conn;
            }
            var sqliteFilename = "MySQLiteDB.db3";

            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string path = System.IO.Path.Combine(documentsPath, sqliteFilename);
            conn = new SQLiteConnection(path, true);

            return conn;
        }

        public string user_id()
        {
            SQLiteConnection con = sql_connection_method();
            var sqllogt = con.Get<Student_login>(1);
            return sqllogt.user_id;
        }

        public string login_type()
        {
            SQLiteConnection con = sql_connection_method();
            var sqllogt = con.Get<Student_login>(1);
            return sqllogt.LoginType;
        }
        public override void OnCreate()
        {
            base.OnCreate();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Log.Debug(TAG, $"OnStartCommand called at {startTime}, flags={flags}, startid={startId}");
            if (isStarted)
            {
                TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
                Log.Debug(TAG, $"This service was already started, it's been running for {runtime:c}.");
            }
            else
            {
                startTime = DateTime.UtcNow;
                Log.Debug(TAG, $"Starting the service, at {startTime}.");
                timer = new Timer(HandleTimerCallback, startTime, 0, TimerWait);
                isStarted = true;
            }

            return StartCommandResult.Sticky;
        }

        public override Android.OS.IBinder OnBind(Intent intent)
        {
            return null;
        }

        public async void HandleTimerCallback(object state)
        {
            if (user_id() == "hello")
            {
                sql_connection_method().Dispose();
            }
            else
            {
                if (login_type() == "1")
                {
                    string tableName = "Student_News";
                    SQLiteConnection con = sql_connection_method();
                    //check if table exists,if not exist then create new again
                    if (!con.GetTableInfo(tableName).Any())
                    {
                        sql_connection_method().CreateTable<Student_News>();
                    }
                    sql_connection_method().Dispose();

                    await SendNotification();
                }
                else
                {
                    sql_connection_method().Dispose();
                }
            }
            TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
            Log.Debug(TAG, $"This service has been running for {runtime:c} (since ${state}).");
        }

        public async Task SendNotification()
        {
            dt = new ObservableCollection<LocalNotice>();
            try
            {
                using (var client = new HttpClient())
                {
                    string resu = await client.GetStringAsync(App.Server + "/Quasarex_API/api/notice/" + user_id() + "?type=News");
                    var resultData = JsonConvert.DeserializeObject<LocalNotice[]>(resu);

                    foreach (var data in resultData)
                    {
                        LocalNotice dynData = new LocalNotice();
                        dynData.datetime = data.datetime;
                        dynData.noticeby = "Notice BY :- " + data.noticeby;
                        dynData.noticedate = data.noticedate;

                        if (data.noticefileurl != null && data.noticefileurl != "")
                        {
                            dynData.noticefileurl =App.Server + "/Quasarex_portal" + data.noticefileurl.Substring(2);
                        }
                        dynData.noticeid = data.noticeid;
                        dynData.noticelink = data.noticelink;
                        dynData.noticetext = "--> " + data.noticetext;
                        dynData.noticetitle = data.noticetitle;
                        dynData.noticetoid = data.noticetoid;
                        dynData.noticetovalue = data.noticetovalue;
                        dynData.noticetype = data.noticetype;
                        dynData.year = data.year;
                        this.dt.Add(dynData);
                    }
                }

                var notices = sql_connection_method().Table<Student_News>().ToList();
                if (notices.Any())
                {
                    foreach (var data1 in this.dt)
                    {
                        if (!notices.Where(c => c.user_id == user_id() && c.noticeid == data1.noticeid).Select(c => c.ID).Any())
                        {
                            sql_connection_method().Insert(new Student_News
                            {
                                datetime = data1.datetime,
                                noticeby = data1.noticeby,
                                noticedate = data1.noticedate,
                                noticefileurl = data1.noticefileurl,
                                noticeid = data1.noticeid,
                                noticelink = data1.noticelink,
                                noticetext = data1.noticetext,
                                noticetitle = data1.noticetitle,
                                noticetoid = data1.noticetoid, noticetovalue = data1.noticetovalue,
                                noticetype = data1.noticetype,
                                user_id = user_id(),
                                year = data1.year,IsRead=false
                            });
                        }
                    }
                }
                else
                {
                    foreach (var data1 in this.dt)
                    {
                        sql_connection_method().Insert(new Student_News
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
                            user_id = user_id(),
                            year = data1.year,IsRead=false
                        });
                    }
                }

                await SendNotification2();
            }
            catch (Exception e)
            {
                sql_connection_method().Dispose();
            }
        }


        public async Task SendNotification2()
        {
            try
            {
                var notices = sql_connection_method().Table<Student_News>().ToList();
                if (notices.Any())
                {
                    int inc = 0;
                    foreach (var notice in notices)
                    {
                        string fileUrl=null;
                        try
                        {
                            DateTime dat = DateTime.Now;
                            string dt1 = (dat.Month + "/" + dat.Day + "/" + dat.Year).ToString();
                            string dt2 = "";
                            try
                            {
                                DateTime d = Convert.ToDateTime(notice.datetime);
                                d = d.Date;
                                dt2 = d.ToString();
                            }
                            catch (Exception ef)
                            {
                                string[] data1 = notice.datetime.Split(' ');
                                string[] date = null;
                                if (data1[0].Contains("/"))
                                { date = data1[0].Split('/'); }
                                else
                                { date = data1[0].Split('-'); }

                                dt2 = date[1] + "/" + date[0] + "/" + date[2];
                            }
                            DateTime dat1 = Convert.ToDateTime(dt2);
                            var d2 = (dat1.Month + "/" + dat1.Day + "/" + dat1.Year).ToString();
                            if (!notice.IsRead)
                            {
                                if (dt1 == d2)
                                {
                                    if (notice.user_id == user_id())
                                    {
                                        Intent resultIntent = new Intent(this, typeof(MainActivity));
                                        resultIntent.AddFlags(ActivityFlags.ClearTop);
                                        PendingIntent resultPendingIntent = PendingIntent.GetActivity(this, 0, resultIntent, PendingIntentFlags.OneShot);

                                        Notification.Builder notificationBuilder = new Notification.Builder(this)
                                      .SetSmallIcon(2130837767)
                                      .SetContentTitle(notice.noticetitle)
                                      .SetContentText(notice.noticetext)
                                      .SetAutoCancel(true)
                                      .SetDefaults(NotificationDefaults.Sound)
                                      .SetContentIntent(resultPendingIntent);
                                        // enable vibration
                                        notificationBuilder.SetDefaults(Android.App.NotificationDefaults.Sound
                                | Android.App.NotificationDefaults.Vibrate);
                                        notificationBuilder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Ringtone));

                                        fileUrl = notice.noticefileurl;
                                        byte[] bArray = null;
                                        if (!string.IsNullOrEmpty(fileUrl))
                                        {
                             
                                             Notification.BigPictureStyle picStyle = new Notification.BigPictureStyle();
                                        Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options();
                                        options.InSampleSize = 2;

                                                var ss = fileUrl.Substring(2);
                                                var name = ss.Substring(ss.LastIndexOf('/') + 1);
                                                using (var client = new HttpClient())
                                                {
                                                    bArray = await client.GetByteArrayAsync(fileUrl);
                                                }

                                                //save to local file and show as notification
                                                Java.IO.File filepath = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/QUASAREX/Doc");
                                                if (!filepath.Exists())
                                                {
                                                    filepath.Mkdirs();
                                                }
                                                String imagePath;
                                                imagePath = System.IO.Path.Combine(Convert.ToString(filepath), name);
                                                System.IO.File.WriteAllBytes(imagePath, bArray);
                                            
                                            picStyle.BigPicture(Android.Graphics.BitmapFactory.DecodeFile(imagePath,options));
                                        
                                      
                                        picStyle.SetSummaryText(notice.noticetext);
                                        notificationBuilder.SetStyle(picStyle);
                                        fileUrl = null;
                                    }
                                        
                                    sql_connection_method().Update(new Student_News
                                    {
                                        ID = notice.ID,
                                            IsRead=true,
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
                                        user_id = notice.user_id,
                                            imgbyte=bArray
                                    });

                                        NotificationManager notificationManager =NotificationManager.FromContext(this);
                                       
                                         notificationManager.Notify("News", inc, notificationBuilder.Build());
                                }
                            } }
                            
                        }
                        catch (Exception e)
                        {
                            fileUrl = null;
                        }
                        inc++;
                    }
                    sql_connection_method().Dispose();
                }
            }
            catch (Exception e)
            {
                sql_connection_method().Dispose();
            }
        }

    }
}
