// Stand-in for Mono.Android's Android.Media: the default ringtone's Uri, as TelriLia.Android calls it.
namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => new Android.Net.Uri("content://settings/system/ringtone");
    }
}
