/*
 * Carries a user name with old, new and confirmation password strings; nothing here compares or
 * checks them.
 */
namespace TelriLia.Classes.DATA
{
    public class ChangePassword
    {
        public string user_name { get; set; }
        public string oldpassword { get; set; }
        public string newpassword { get; set; }
        public string cnfrmpassword { get; set; }
    }
}
