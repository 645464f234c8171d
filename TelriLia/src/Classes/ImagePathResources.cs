/*
 * Background image file names chosen per platform through Device.OnPlatform, in iOS, Android,
 * WinPhone order, when the class initialises.
 */
using Xamarin.Forms;

namespace TelriLia.Classes
{
	public static class ImagePathResources
	{
        public static readonly string BackgroundImagePath = Device.OnPlatform<string>(
            "layout.jpg",
            "layout.jpg",
            "layout.jpg");

        public static readonly string BackgroundImagePath1 = Device.OnPlatform<string>(
           "rainDrops.jpg",
           "rainDrops.jpg",
           "rainDrops.jpg");

        /// <summary>
        /// Only this path differs by platform: layout.jpg on iOS and layout.png on Android and
        /// WinPhone, so each platform project needs its matching file.
        /// </summary>
        public static readonly string BackgroundImagePath2_Tech = Device.OnPlatform<string>(
           "layout.jpg",
           "layout.png",
           "layout.png");
    }
}
