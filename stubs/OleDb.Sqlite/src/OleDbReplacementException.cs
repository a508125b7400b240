// Stands in for System.Data.OleDb.OleDbException: the errors the SQLite replacement of the Jet/ACE
// provider raises itself (SQLite's own errors come as Mono.Data.Sqlite.SqliteException).
using System.Data.Common;

namespace OleDb.Sqlite;

public class OleDbReplacementException : DbException
{
    public OleDbReplacementException(string message) : base(message)
    {
    }
}
