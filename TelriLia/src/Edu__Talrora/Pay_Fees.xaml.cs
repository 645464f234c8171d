using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System.Net.Http;
using Plugin.Connectivity;
using System.Net.Http.Headers;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using Rg.Plugins.Popup.Services;

namespace TelriLia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Pay_Fees : ContentPage
	{

	}
}
