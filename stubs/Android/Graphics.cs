// Stand-in for Mono.Android's Android.Graphics: Bitmap and BitmapFactory, as TelriLia.Android calls them.
// Nothing is drawn here: a decoded bitmap only says that the file is a picture.
using System.IO;
using System.Linq;
using System.Text;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object { }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public int InSampleSize { get; set; }
        }

        /// <summary>A Bitmap when the file is a PNG, JPEG, GIF, BMP or WebP picture, else null (as Android answers).</summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (!File.Exists(pathName)) return null;
            byte[] head = new byte[12];
            using (var file = File.OpenRead(pathName)) file.ReadAtLeast(head, head.Length, false);
            string text = Encoding.ASCII.GetString(head);
            bool picture = head.Take(4).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47 }) || (head[0] == 0xFF && head[1] == 0xD8)
                || text.StartsWith("GIF8") || text.StartsWith("BM") || (text.StartsWith("RIFF") && text.Substring(8) == "WEBP");
            return picture ? new Bitmap() : null;
        }
    }
}
