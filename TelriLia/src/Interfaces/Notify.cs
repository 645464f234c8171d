namespace TelriLia.interfaces
{
    public interface INotify
    {
        void MyLocalNotification55(string title, string text);
        string Return();
    }
}
