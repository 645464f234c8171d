/*
 * Teacher navigation shell. Picking HOME starts a fresh navigation stack; any other menu entry
 * pushes its page onto the current stack. Either way the selection is cleared and the menu is
 * hidden.
 */
using System;
using TelriLia.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelriLia.Teacher
{
    public partial class MainPage_Tech : MasterDetailPage
    {
        public MainPage_Tech()
        {
            InitializeComponent();

            MasterPage_Tech.ListView.ItemSelected += OnItemSelected;
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            MasterPageItem item = e.SelectedItem as MasterPageItem;

            if (item != null)
            {
                if (item.Title == "HOME")
                {
                    // Replacing Detail discards the back history. Each TargetType needs a
                    // parameterless constructor for Activator.CreateInstance.
                    Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                    // Clearing the selection lets the same entry be picked again, and the null
                    // check above ignores the resulting null-selection event.
                    MasterPage_Tech.ListView.SelectedItem = null;
                    IsPresented = false;
                }
                else
                {
                    Page page = (Page)Activator.CreateInstance(item.TargetType);
                    Detail.Navigation.PushAsync(page);
                    MasterPage_Tech.ListView.SelectedItem = null;
                    IsPresented = false;
                }
            }
        }
    }
}
