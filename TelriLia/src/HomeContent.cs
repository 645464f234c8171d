using Xamarin.Forms;

namespace TelriLia
{
    public class HomeContent : ContentView
    {
        public HomeContent()
        {
            var notice = new Button { Text = "Notice" };
            notice.Clicked += (sender, e) => Navigation.PushAsync(new Notice());

            var news = new Button { Text = "News" };
            news.Clicked += (sender, e) => Navigation.PushAsync(new News());

            var contacts = new Button { Text = "Contacts" };
            contacts.Clicked += (sender, e) => Navigation.PushAsync(new ContactsPage());

            var dailyActivity = new Button { Text = "Daily Activity" };
            dailyActivity.Clicked += (sender, e) => Navigation.PushAsync(new DailyActivity());

            var gallery = new Button { Text = "Gallery" };
            gallery.Clicked += (sender, e) => Navigation.PushAsync(new Gallery());

            var poll = new Button { Text = "Poll" };
            poll.Clicked += (sender, e) => Navigation.PushAsync(new Poll());

            var grid = new Grid();
            grid.Children.Add(notice, 0, 0);
            grid.Children.Add(news, 1, 0);
            grid.Children.Add(contacts, 0, 1);
            grid.Children.Add(dailyActivity, 1, 1);
            grid.Children.Add(gallery, 0, 2);
            grid.Children.Add(poll, 1, 2);

            Content = grid;
        }
    }
}
