/*
 * Creates SearchTable.db in the given folder from the SQL script in the data directory, running
 * each statement through the OLE DB replacement and then any extra statements passed in, and
 * returns the file's path.
 */
using OleDb.Sqlite;

namespace Tests.SearchTables {
   /// <summary>Makes the search-table database of example/data/SearchTable.sql (Jet SQL) through the OLE DB replacement.</summary>
   internal static class SearchTableDatabase {
      public static string Create(string folder, params string[] more) {
         var path = Path.Combine(folder, "SearchTable.db");
         // An empty file is written first, so that the database file exists before the connection
         // opens.
         File.WriteAllBytes(path, []);
         var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "SearchTable.sql"));
         using var connection = new OleDbConnection($"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={path};Persist Security Info=False;");
         connection.Open();
         // Statements split only on a semicolon followed by LF, so a script saved with CR LF
         // endings would stay in one piece; the extra statements are run after the script, each as
         // given.
         foreach (var statement in script.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries).Concat(more)) {
            // Blank pieces, such as whatever follows the last semicolon, are skipped rather than
            // run.
            if (statement.Trim().Length > 0) {
               new OleDbCommand(statement, connection).ExecuteNonQuery();
            }
         }
         return path;
      }
   }
}
