/*
 * Supplies an SQLiteConnection; FormMaster obtains its implementation through DependencyService.
 */
using SQLite;


namespace XamarinForms.SQLite.SQLite
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
