namespace TelriLia.Droid
{
    using Android.App;
    using Android.Database;
    using Android.Provider;

    public static class UriHelper
    {
        public static string GetPathFromUri(Activity activity, Android.Net.Uri uri)
        {
            if (uri.Scheme == "file")
            {
                return uri.Path;
            }

            string[] projection = { MediaStore.MediaColumns.Data };
            ICursor cursor = activity.ContentResolver.Query(uri, projection, null, null, null);
            try
            {
                return cursor.MoveToFirst() ? cursor.GetString(cursor.GetColumnIndex(projection[0])) : null;
            }
            finally
            {
                cursor.Close();
            }
        }
    }
}
