// Makes the template database of 021: runs the Jet SQL script (args[0]) through the OLE DB
// replacement into a new database file (args[1]).
using System.Text.RegularExpressions;
using OleDb.Sqlite;

var temporary = args[1] + ".tmp";
File.WriteAllBytes(temporary, []);
using (var connection = new OleDbConnection($"Data Source={temporary}"))
{
    connection.Open();
    foreach (var statement in Regex.Split(File.ReadAllText(args[0]), @";\s*\r?\n").Where(s => s.Trim().Length > 0))
    {
        using var command = new OleDbCommand(statement, connection);
        command.ExecuteNonQuery();
    }
}

File.Delete(args[1]);
File.Move(temporary, args[1]);
