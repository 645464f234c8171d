/*
 * Pairs a mobile number string with a password string; no checks are made here.
 */
namespace TelriLia.Classes.DATA
{
    public class forget_Pwd
    {
        public string mobile { get; set; }
        public string password { get; set; }
    }
}
