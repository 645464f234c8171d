using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(TelriLia.Droid.MediaService))]
namespace TelriLia.Droid
{
    using System;
    using System.IO;

    using Android.App;
    using Android.Content;
    using Android.Provider;
    using Android.Graphics;

    using TelriLia.interfaces;
    using Xamarin.Forms;
    using Java.Lang;

    using Java.IO;

    public class MediaService : Java.Lang.Object,IMediaService
    {
        public Stream stream1 { get; set; }
        public Task<Stream> GetImageStreamAsync()
        {
            Intent intent = new Intent();
            intent.SetType("*/*");
            string[] mimetypes = { "image/*", "video/*" };
            intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
            intent.SetAction(Intent.ActionGetContent);
            var type = intent.Type;
           
            MainActivity act = Forms.Context as MainActivity;
            act.StartActivityForResult(Intent.CreateChooser(intent, "Select media"), MainActivity.PickImageId);

            act.PickImageTaskCompletionSource = new TaskCompletionSource<Stream>();
            return act.PickImageTaskCompletionSource.Task;
        }
        public string img()
        {
            MainActivity act = Forms.Context as MainActivity;
            return act.imageName;
        }
    }
}
