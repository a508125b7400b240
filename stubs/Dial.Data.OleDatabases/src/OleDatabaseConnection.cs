// Stands in for Dial.Data.OleDatabases.OleDatabaseConnection of the maker's library: a Jet/ACE
// database file opened through OLE DB (here the SQLite replacement, so the password of an
// encrypted Jet file has nothing to unlock).
using System.Data;

namespace Dial.Data.OleDatabases;

public class OleDatabaseConnection
{
    public OleDatabaseConnection(string path, string password)
    {
        Reference = new OleDbConnection(
            $"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={path};Jet OLEDB:Database Password={password};Persist Security Info=False;");
    }

    /// <summary>The OLE DB connection the commands run on.</summary>
    public OleDbConnection Reference { get; }

    public ConnectionState State => Reference.State;

    /// <summary>Opens the database; an open connection stays as it is.</summary>
    public void Open()
    {
        if (Reference.State != ConnectionState.Open)
        {
            Reference.Open();
        }
    }

    public void Close() => Reference.Close();
}
