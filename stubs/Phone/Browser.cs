// The stand-in phone's browser, behind the app's WebViews: loads the source that is set (GET), follows the
// redirects the pages answer, and raises the WebView's Navigating for each address and Navigated for the
// page it ends on, as Android's WebView does. Addresses are handed on as absolute URIs (escapes kept).
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace Phone
{
    static class Browser
    {
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public static void Load(WebView view)
        {
            if (!(view.Source is UrlWebViewSource source) || !Uri.TryCreate(source.Url, UriKind.Absolute, out var url) || !url.Scheme.StartsWith("http")) return;
            MainLoop.Current.Post(async () =>
            {
                for (int hops = 0; hops < 10; hops++)
                {
                    view.SendNavigating(url.AbsoluteUri);
                    HttpResponseMessage answer;
                    try { answer = await Http.GetAsync(url); } catch (Exception) { break; }
                    if ((int)answer.StatusCode / 100 != 3 || answer.Headers.Location == null) break;
                    url = new Uri(url, answer.Headers.Location);
                }
                view.SendNavigated(url.AbsoluteUri);
            });
        }
    }
}
