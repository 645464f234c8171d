// Stand-in for Mono.Android's Android.Provider and Android.Database: the media store's file path column
// and the cursor a query answers, as TelriLia.Android calls them.
namespace Android.Provider
{
    public static class MediaStore
    {
        public static class MediaColumns
        {
            public const string Data = "_data";
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}
