/*
 * Declares one call that hands callers a SQLite-net connection.
 */
using SQLite;

namespace _belleno.Interface
{
    public interface IDatabaseConnection
    {
        SQLiteConnection Connection();
    }
}
