// Stand-in for Mono.Android's Android.Net: Uri and ConnectivityManager (the phone's network switch), as TelriLia.Android calls them.
using Plugin.Connectivity;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly System.Uri uri;

        internal Uri(string uriString) { uri = new System.Uri(uriString); }

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public string Scheme => uri.Scheme;
        public string Path => System.Uri.UnescapeDataString(uri.AbsolutePath);
        public override string ToString() => uri.AbsoluteUri;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => CrossConnectivity.Current.IsConnected ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnectedOrConnecting => true;
    }
}
