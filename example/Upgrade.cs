/*
 * Maintains Jet databases from the command line. DbScript runs a SQL script, DbCompare compares a
 * database's structure with a template's, and DbUpgrade runs DatabaseStructureUpdater against a
 * template. While DbUpgrade runs, Snapshot records each table's columns, non-primary indexes and
 * rows as text. Changes then compares each new snapshot with the one before it, so every fixer
 * line shows only what that fixer did.
 */
using System.Data;
using System.Data.OleDb;
using DBStructureComparer;
using Dial.Data.OleDatabases;
using Structure;
using File = System.IO.File;

namespace Example {
   internal static partial class Program {
      /// <summary>
      /// Runs a Jet SQL script on a database (made empty when missing): statements end with ";" at
      /// a line's end, lines starting with "--" are comments.
      /// </summary>
      private static void DbScript(string[] args) {
         if (!File.Exists(args[0])) {
            // A zero-byte file is written so the path exists before the connection is opened.
            File.WriteAllBytes(args[0], new byte[0]);
         }
         // Comment lines are removed before splitting. Lines are joined with "\n" because
         // ReadAllLines has already stripped any "\r", so ";\n" marks a statement's end whatever
         // line endings the script uses.
         var script = string.Join("\n", File.ReadAllLines(args[1]).Where(l => !l.TrimStart().StartsWith("--")));
         var statements = script.Split(new[] { ";\n" }, StringSplitOptions.None).Where(s => s.Trim().Length > 0).ToList();
         using var scope = new DbaConnectionScope(new DBA(args[0], false));
         foreach (var statement in statements) {
            // The last statement keeps its ";" because no "\n" follows it, hence the TrimEnd.
            scope.Dba.ExecuteDBNonQuery(statement.Trim().TrimEnd(';'));
         }
         Console.WriteLine($"Statements:       {statements.Count} run on {args[0]}");
      }

      /// <summary>
      /// The database upgrade with a template database: each fixer that was needed and what it
      /// changed, then the errors. A version given is written first as the one last opened with.
      /// </summary>
      private static void DbUpgrade(string[] args) {
         // The given version is written through its own scope, which closes before the updater
         // opens the file.
         if (args.Length > 2) {
            using var scope = new DbaConnectionScope(new DBA(args[0], false));
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> { new("Value", OleDbType.VarWChar, args[2]) };
            scope.Dba.ExecuteDBNonQuery("UPDATE [_DatabaseStatus] SET [Value]=[Value:] WHERE [Property]='MinRequiredDMTVersion'", parameters);
         }
         var updater = new DatabaseStructureUpdater();
         // This snapshot is taken before the handler is attached; each handler call compares
         // against it and then replaces it, so changes are not counted twice.
         var before = File.Exists(args[0]) ? Snapshot(args[0]) : null;
         updater.FixApplied += fixer => {
            var after = Snapshot(args[0]);
            Console.WriteLine($"{fixer,-44} {Changes(before, after)}");
            before = after;
         };
         if (!updater.UpdateDatabase(args[0], args[1])) {
            Console.WriteLine($"No database:      {args[0]}");
            return;
         }
         foreach (var error in updater.Errors) {
            Console.WriteLine($"Error:            {error.UserMessage}");
         }
         using var status = new DbaConnectionScope(new DBA(args[0], false));
         Console.WriteLine($"Was:              {Helper.LastOpenendWithDmsVersion}, database version {Helper.PreviousDatabaseVersion}");
         Console.WriteLine($"Now:              {status.Dba.GetDatabaseStatus("MinRequiredDMTVersion", false)}, database version {status.Dba.GetDatabaseStatus("DatabaseVersion", false)}, {updater.Errors.Count} error(s)");
      }

      /// <summary>Compares a database's tables, columns and keys with a template's, adding what is missing if asked; saves the log.</summary>
      private static void DbCompare(string[] args) {
         var addMissing = args.Contains("--add-missing");
         // The log path is the first argument after the two database paths that is not the flag;
         // when there is none, no log is saved.
         var log = args.Skip(2).FirstOrDefault(a => a != "--add-missing");
         using var compare = new DBStructureCompare();
         var result = compare.Compare(args[0], string.Empty, args[1], string.Empty, addMissing);
         Console.WriteLine($"Result:           {result}");
         // SaveLog takes the path by reference, and the path printed is the one it leaves.
         if (log != null && compare.Log != null && compare.SaveLog(ref log, true)) {
            Console.WriteLine($"Log:              {log}");
         }
      }

      /// <summary>Per table: its columns, indexes and rows (as text).</summary>
      private static Dictionary<string, (List<string> Columns, List<string> Indexes, List<string> Rows)> Snapshot(string path) {
         var result = new Dictionary<string, (List<string>, List<string>, List<string>)>();
         using var scope = new DbaConnectionScope(new DBA(path, false));
         var connection = scope.Dba.OleDbConnection;
         // The fourth restriction keeps only user tables of type "TABLE". For indexes, the fifth
         // restriction names the table, and Distinct is needed because the schema gives one row
         // per indexed column.
         foreach (DataRow table in connection.GetSchema("Tables", new[] { null, null, null, "TABLE" }).Rows) {
            var name = (string)table["TABLE_NAME"];
            var indexes = connection.GetSchema("Indexes", new[] { null, null, null, null, name }).Rows.Cast<DataRow>()
               .Where(r => !(bool)r["PRIMARY_KEY"]).Select(r => (string)r["INDEX_NAME"]).Distinct().ToList();
            using var rows = scope.Dba.ExecuteDBQuery($"SELECT * FROM [{name}]");
            // Each row becomes one "|"-joined string, so any change to a value makes the row count
            // as removed and added.
            result[name] = (rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList(), indexes,
                            rows.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToList());
         }
         return result;
      }

      /// <summary>What differs between two snapshots, table by table.</summary>
      private static string Changes(Dictionary<string, (List<string> Columns, List<string> Indexes, List<string> Rows)> before,
                                    Dictionary<string, (List<string> Columns, List<string> Indexes, List<string> Rows)> after) {
         var changes = new List<string>();
         // Names from both snapshots are sorted so the output order is stable and dropped or new
         // tables are still listed.
         foreach (var name in before.Keys.Union(after.Keys).OrderBy(n => n)) {
            if (!after.TryGetValue(name, out var now)) {
               changes.Add($"-table {name}");
               continue;
            }
            if (!before.TryGetValue(name, out var was)) {
               changes.Add($"+table {name}");
               continue;
            }
            var parts = new List<string>();
            parts.AddRange(now.Columns.Except(was.Columns).Select(c => "+column " + c));
            parts.AddRange(was.Columns.Except(now.Columns).Select(c => "-column " + c));
            parts.AddRange(now.Indexes.Except(was.Indexes).Select(i => "+index " + i));
            parts.AddRange(was.Indexes.Except(now.Indexes).Select(i => "-index " + i));
            // Under other columns every row reads otherwise: rows are compared under the same columns only.
            var added = now.Rows.Except(was.Rows).Count();
            var removed = was.Rows.Except(now.Rows).Count();
            if (now.Columns.SequenceEqual(was.Columns) && (added > 0 || removed > 0)) {
               // Because Except works on sets, duplicate rows count once. One edited row gives
               // +1/-1 and prints "1 row(s) changed", while +2/-1 prints "+2/-1 row(s)".
               parts.Add(added == removed ? $"{added} row(s) changed" : $"+{added}/-{removed} row(s)");
            }
            if (parts.Count > 0) {
               changes.Add($"{name}: {string.Join(", ", parts)}");
            }
         }
         // When no table differs, the text "no change" is printed.
         return changes.Count > 0 ? string.Join("; ", changes) : "no change";
      }
   }
}
