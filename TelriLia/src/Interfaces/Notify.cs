/*
 * Declares a local notification posted by title and text, plus a Return method that gives a
 * string.
 */
namespace TelriLia.interfaces
{
    public interface INotify
    {
        void MyLocalNotification(string title, string text);
        string Return();
    }
}
