namespace TelriLia.Droid
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Content;
    using Android.Provider;
    using System;
    using System.IO;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Android.Net;

    using Java.IO;
    using System.Threading.Tasks;
    using SQLite;
    using XamarinForms.SQLite;
    using XamarinForms.SQLite.Droid.SQLite;
    using XamarinForms.SQLite.SQLite;

    [Activity(Label = "Quasarex Vidyamandir", Icon = "@drawable/Icon1", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static readonly int PickImageId = 1000;

        bool isServiceRunning;

        public TaskCompletionSource<Stream> PickImageTaskCompletionSource { get; set; }

        public string imageName { get; set; }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);

            if (requestCode == PickImageId)
            {
                if ((resultCode == Result.Ok) && (intent != null))
                {
                    Android.Net.Uri uri = intent.Data;
                    Stream stream = ContentResolver.OpenInputStream(uri);
                    string filePath = UriHelper.GetPathFromUri(this, intent.Data) ?? "";
                    int nameStart = filePath.LastIndexOf('/') + 1;
                    imageName = filePath.Substring(nameStart);

                    PickImageTaskCompletionSource.SetResult(stream);
                }
                else
                {
                    PickImageTaskCompletionSource.SetResult(null);
                }
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = 2130903106;
            ToolbarResource = 2130903107;

            base.OnCreate(bundle);

            Forms.Init(this, bundle);

            StartService(new Intent(this, typeof(Noti)));
            StartService(new Intent(this, typeof(News_notification)));
            isServiceRunning = true;

            LoadApplication(new App());
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
    }

    public class LocalNotice
    {
        public string noticeid { get; set; }
        public string noticetype { get; set; }
        public string noticetitle { get; set; }
        public string noticetext { get; set; }
        public string noticedate { get; set; }
        public string datetime { get; set; }
        public string noticefileurl { get; set; }
        public string noticelink { get; set; }
        public string noticetoid { get; set; }
        public string noticetovalue { get; set; }
        public string noticeby { get; set; }
        public string year { get; set; }
    }
}
