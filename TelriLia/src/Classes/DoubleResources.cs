/*
 * Shared platform-dependent sizes, fixed once when the class is first used.
 */
using Xamarin.Forms;

namespace TelriLia.Classes
{
    public static class DoubleResources
    {
        /// <summary>
        /// Device.OnPlatform takes iOS, Android and WinPhone values in that order, giving 25 top
        /// padding on iOS and zero elsewhere.
        /// </summary>
        public static readonly Thickness ButtonGroupPadding = new Thickness(0, Device.OnPlatform<int>(25, 0, 0), 0, 0);

        /// <summary>
        /// Gives 40 on iOS, 60 on Android and 80 on WinPhone.
        /// </summary>
        public static readonly double SignUpButtonHeight = Device.OnPlatform<int>(40, 60, 80);


    }
}
