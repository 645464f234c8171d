using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPopupPage : PopupPage
    {
        public LoadingPopupPage()
        {
            InitializeComponent();
        }
    }
}
