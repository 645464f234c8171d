namespace TelriLia.Droid
{
    using Android.App;
    using Android.Content;

    using SQLite;

    [BroadcastReceiver]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    public class BroadcastReceiverOnBootComplete : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            context.StartService(new Intent(context, typeof(Noti)));
            context.StartService(new Intent(context, typeof(News_notification)));
        }
    }
}
