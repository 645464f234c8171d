using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(TelriLia.Droid.SaveAndLoad))]
namespace TelriLia.Droid
{
    using System;
    using System.IO;

    using Android.Content;
    using Android.Support.V4.Content;

    using TelriLia.interfaces;
    using Xamarin.Forms;

    public class SaveAndLoad : ISaveAndLoad
    {
        public string View(string filename)
        {
            Java.IO.File filepath = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/QUASAREX/Doc");
            Java.IO.File file = new Java.IO.File(filepath, filename);
            if (!file.Exists())
            {
                return "Not exist";
            }

            Intent intent = new Intent(Intent.ActionView, FileProvider.GetUriForFile(Forms.Context, Forms.Context.PackageName + ".fileprovider", file));
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            Forms.Context.StartActivity(intent);
            return file.AbsolutePath;
        }

        public async Task SaveAndView(String filename, MemoryStream stream)
        {
            //save to local file and open it
            Java.IO.File filepath = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/QUASAREX/Doc");
            if (!filepath.Exists())
            {
                filepath.Mkdirs();
            }
            Java.IO.File file = new Java.IO.File(filepath, filename);
            System.IO.File.WriteAllBytes(file.AbsolutePath, stream.ToArray());

            Intent intent = new Intent(Intent.ActionView, FileProvider.GetUriForFile(Forms.Context, Forms.Context.PackageName + ".fileprovider", file));
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            Forms.Context.StartActivity(intent);
        }
    }
}
