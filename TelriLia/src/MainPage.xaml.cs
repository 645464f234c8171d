/*
 * Routes taps in the master menu's list to the detail area: the HOME entry replaces the detail
 * with a new navigation stack, and other entries push a new page onto the current one.
 */
using System;
using TelriLia.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelriLia
{
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();

            // MasterPage2 exists only after InitializeComponent has run, so the handler must be
            // attached here.
            MasterPage2.ListView.ItemSelected += OnItemSelected; 
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with a null item, which this
            // check ignores.
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                if(item.Title == "HOME")
                {
                    Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                    MasterPage2.ListView.SelectedItem = null;
                    IsPresented = false;
                    return;
                }
                var page = (Page)Activator.CreateInstance(item.TargetType);
                Detail.Navigation.PushAsync(page);
                // Clearing the selection lets the same entry be tapped again.
                MasterPage2.ListView.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
