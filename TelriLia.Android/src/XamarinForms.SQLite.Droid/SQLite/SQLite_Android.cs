[assembly: Xamarin.Forms.Dependency(typeof(XamarinForms.SQLite.Droid.SQLite.SQLite_Android))]
namespace XamarinForms.SQLite.Droid.SQLite
{
    using global::SQLite;
    using System;
    using System.IO;
    using XamarinForms.SQLite.SQLite;

    /// <summary>
    /// SQLite_Android is the android implementation of our ISQLIte.
    /// </summary>
    public class SQLite_Android : ISQLite
    {
        #region Methods

        /// <summary>
        /// The get connection method.
        /// </summary>
        /// <returns>
        /// The <see cref="SQLiteConnection"/>.
        /// </returns>
        public SQLiteConnection GetConnection()
        {
            var sqliteFilename = "MySQLiteDB.db3";
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string path = System.IO.Path.Combine(documentsPath, sqliteFilename);
            

            // Return the database connection 
            return new SQLiteConnection(path, true);
        }

        #endregion
    }
}
