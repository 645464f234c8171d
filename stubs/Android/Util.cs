// Stand-in for Mono.Android's Android.Util.Log (logcat: here the debug output), as TelriLia.Android calls it.
namespace Android.Util
{
    public static class Log
    {
        public static void Debug(string tag, string msg) => System.Diagnostics.Debug.WriteLine(tag + ": " + msg);
    }
}
