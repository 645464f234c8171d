/*
 * Plain data holder with a full name, an id string and a Xamarin.Forms image source, and no logic
 * of its own.
 */
using Xamarin.Forms;

namespace TelriLia.Classes.DATA
{
    public class Accounts
    {
        public string Full_Name { get; set; }
        public string gov_Id { get; set; }
        public ImageSource img_src { get; set; }
    }
}
