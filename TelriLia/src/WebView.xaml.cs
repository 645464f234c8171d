/*
 * Shows a link in a popup browser page; tapping close pops every open popup with animation, not
 * just this one.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WebView : PopupPage
	{
		public WebView (string link)
		{
			InitializeComponent ();
            // The string converts implicitly to a web view URL source.
            Browser.Source = link;
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private async void CloseAllPopup()
        {
            await Navigation.PopAllPopupAsync(true);
        }
    }
}
