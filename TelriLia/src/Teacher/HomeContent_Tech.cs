using Xamarin.Forms;

namespace TelriLia.Teacher
{
    public class HomeContent_Tech : ContentView
    {
        public HomeContent_Tech()
        {
            var contacts = new Button { Text = "Contacts" };
            contacts.Clicked += (sender, e) => Navigation.PushAsync(new ContactsPage_Tech());

            var fees = new Button { Text = "Fees" };
            fees.Clicked += (sender, e) => Navigation.PushAsync(new Fees_Tech());

            var dailyActivity = new Button { Text = "Daily Activity" };
            dailyActivity.Clicked += (sender, e) => Navigation.PushAsync(new Daily_Act_Tech());

            var editDailyActivity = new Button { Text = "Edit Daily Activity" };
            editDailyActivity.Clicked += (sender, e) => Navigation.PushAsync(new Daily_Act_Edit_Tech());

            var poll = new Button { Text = "Poll" };
            poll.Clicked += (sender, e) => Navigation.PushAsync(new Poll_Tech());

            var pollStatus = new Button { Text = "Poll Status" };
            pollStatus.Clicked += (sender, e) => Navigation.PushAsync(new Poll_status_Tech());

            var grid = new Grid();
            grid.Children.Add(contacts, 0, 0);
            grid.Children.Add(fees, 1, 0);
            grid.Children.Add(dailyActivity, 0, 1);
            grid.Children.Add(editDailyActivity, 1, 1);
            grid.Children.Add(poll, 0, 2);
            grid.Children.Add(pollStatus, 1, 2);

            Content = grid;
        }
    }
}
