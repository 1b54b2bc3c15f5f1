using System.IO;
using _belleno.Interface;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(_belleno.Droid.DatabaseConnection))]

namespace _belleno.Droid
{
    /// <summary>
    /// The app's one SQLite file, in its private folder; every repository shares the connection.
    /// </summary>
    public class DatabaseConnection : IDatabaseConnection
    {
        static SQLiteConnection _connection;

        public SQLiteConnection Connection()
        {
            var path = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "belleno.db3");
            if (_connection?.DatabasePath != path)
                _connection = new SQLiteConnection(path);
            return _connection;
        }
    }
}
