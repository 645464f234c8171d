using Xamarin.Forms;

namespace TelriLia
{
    public class Fees_Tab : TabbedPage
    {
        public Fees_Tab()
        {
            Title = "FEES";
            Children.Add(new Fees_stud());
            Children.Add(new Pay_Fees());
        }
    }
}
