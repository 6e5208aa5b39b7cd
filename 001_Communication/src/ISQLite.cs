/*
 * Declares a contract through which implementers supply a SQLite connection.
 */
using SQLite;

namespace Communication
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
