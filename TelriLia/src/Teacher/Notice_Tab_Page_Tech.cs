using Xamarin.Forms;

namespace TelriLia.Teacher
{
    public class Notice_Tab_Page_Tech : TabbedPage
    {
        public Notice_Tab_Page_Tech()
        {
            Title = "NOTICE";
            Children.Add(new News_Tech());
            Children.Add(new Notice_to_me_Tech());
            Children.Add(new Notice_Send_Tech());
        }
    }
}
