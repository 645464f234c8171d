[assembly: Xamarin.Forms.Dependency(typeof(TelriLia.Droid.NetworkConnection))]
namespace TelriLia.Droid
{
    using TelriLia.interfaces;
    using Android.Net;
    using Android.App;
    using Android.Content;

    public class NetworkConnection : INetworkConnection
    {
        public bool IsConnected { get; set; }
        public void CheckNetworkConnection()
        {
            ConnectivityManager cm = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService); ;
            NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
            if (activeNetwork != null && activeNetwork.IsConnectedOrConnecting)
            {
                IsConnected = true;
            }
            else
            { IsConnected = false; }
        }
    }
}
