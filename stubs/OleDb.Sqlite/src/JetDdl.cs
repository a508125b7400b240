// Stands in for the Jet/ACE data-definition language: CREATE TABLE/INDEX, DROP INDEX and the ALTER
// TABLE forms the project uses, carried out on SQLite. Index names are per table in Jet and per
// database in SQLite, so an index is stored as "table.index"; ALTER COLUMN and primary-key
// constraints, which SQLite cannot alter in place, rebuild the table.
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace OleDb.Sqlite;

internal static class JetDdl
{
    private const string Name = @"(\[[^\]]+\]|`[^`]+`|""[^""]+""|[A-Za-z_][A-Za-z0-9_]*)";
    private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

    private static readonly Regex CreateTable = new(@"^\s*CREATE\s+TABLE\s+" + Name + @"\s*\((.*)\)\s*;?\s*$", Options);
    /// <summary>
    /// A trailing WITH clause is matched and then dropped, so WITH PRIMARY, DISALLOW NULL or IGNORE
    /// NULL has no effect in this stub, unlike Jet, where WITH PRIMARY makes the index the table's
    /// primary key and DISALLOW NULL rejects Null key values.
    /// </summary>
    private static readonly Regex CreateIndex = new(@"^\s*CREATE\s+(UNIQUE\s+)?INDEX\s+" + Name + @"\s+ON\s+" + Name + @"\s*\(([^)]*)\)(?:\s*WITH\s+[A-Z ]+)?\s*;?\s*$", Options);
    private static readonly Regex DropIndex = new(@"^\s*DROP\s+INDEX\s+" + Name + @"\s+ON\s+" + Name + @"\s*;?\s*$", Options);
    private static readonly Regex AlterTable = new(@"^\s*ALTER\s+TABLE\s+" + Name + @"\s+(.*?)\s*;?\s*$", Options);
    private static readonly Regex AddConstraint = new(@"^ADD\s+CONSTRAINT\s+" + Name + @"\s+(PRIMARY\s+KEY|UNIQUE)\s*\(([^)]*)\)$", Options);
    private static readonly Regex DropConstraint = new(@"^DROP\s+CONSTRAINT\s+" + Name + "$", Options);
    private static readonly Regex AddColumn = new(@"^ADD\s+(?:COLUMN\s+)?(.+)$", Options);
    private static readonly Regex AlterColumn = new(@"^ALTER\s+(?:COLUMN\s+)?(.+)$", Options);
    private static readonly Regex DropColumn = new(@"^DROP\s+(?:COLUMN\s+)?" + Name + "$", Options);
    private static readonly Regex ColumnDefinition = new(@"^\s*" + Name + @"\s*([A-Za-z][A-Za-z0-9_]*(?:\s+VARYING)?)?\s*(\(\s*\d+\s*(?:,\s*\d+\s*)?\))?(.*)$", Options);
    private static readonly Regex PrimaryKeyName = new(@"CONSTRAINT\s+" + Name + @"\s+PRIMARY\s+KEY", Options);

    /// <summary>
    /// Carries out a Jet DDL statement that needs more than a plain translation; returns false for
    /// any other statement. <paramref name="sqlite"/> gets the SQLite text of a statement that only
    /// needs translating (null when the statement was carried out here).
    /// </summary>
    public static bool TryTranslate(SqliteConnection connection, string sql, out string? sqlite)
    {
        sqlite = null;
        Match m;
        if ((m = CreateTable.Match(sql)).Success)
        {
            var items = SplitTopLevel(m.Groups[2].Value);
            var hasPrimaryKey = Regex.IsMatch(m.Groups[2].Value, @"PRIMARY\s+KEY", RegexOptions.IgnoreCase);
            // A COUNTER column becomes auto-numbered only when the statement declares no PRIMARY
            // KEY anywhere, because a SQLite AUTOINCREMENT column must itself be the key.
            var columns = items.Select(item => IsTableConstraint(item) ? Dml(item) : TranslateColumn(item, !hasPrimaryKey));
            sqlite = $"CREATE TABLE {m.Groups[1].Value} ({string.Join(", ", columns)})";
            return true;
        }

        if ((m = CreateIndex.Match(sql)).Success)
        {
            var table = Unquote(m.Groups[3].Value);
            sqlite = $"CREATE {m.Groups[1].Value}INDEX {Quote(table + "." + Unquote(m.Groups[2].Value))} ON {Quote(table)} ({m.Groups[4].Value})";
            return true;
        }

        if ((m = DropIndex.Match(sql)).Success)
        {
            sqlite = $"DROP INDEX {Quote(StoredIndexName(connection, Unquote(m.Groups[2].Value), Unquote(m.Groups[1].Value)))}";
            return true;
        }

        if (!(m = AlterTable.Match(sql)).Success)
        {
            return false;
        }

        var tableName = Unquote(m.Groups[1].Value);
        var action = m.Groups[2].Value.Trim();
        Match a;
        if ((a = AddConstraint.Match(action)).Success)
        {
            var constraint = Unquote(a.Groups[1].Value);
            if (a.Groups[2].Value.StartsWith("UNIQUE", StringComparison.OrdinalIgnoreCase))
            {
                sqlite = $"CREATE UNIQUE INDEX {Quote(tableName + "." + constraint)} ON {Quote(tableName)} ({a.Groups[3].Value})";
                return true;
            }

            var keys = a.Groups[3].Value.Split(',').Select(k => Unquote(k.Trim())).ToList();
            Rebuild(connection, tableName, null, constraint, keys);
            return true;
        }

        if ((a = DropConstraint.Match(action)).Success)
        {
            var constraint = Unquote(a.Groups[1].Value);
            if (string.Equals(PrimaryKey(connection, tableName).Name, constraint, StringComparison.OrdinalIgnoreCase))
            {
                Rebuild(connection, tableName, null, null, []);
            }
            else
            {
                sqlite = $"DROP INDEX {Quote(StoredIndexName(connection, tableName, constraint))}";
            }

            return true;
        }

        if ((a = DropColumn.Match(action)).Success)
        {
            sqlite = $"ALTER TABLE {Quote(tableName)} DROP COLUMN {a.Groups[1].Value}";
            return true;
        }

        if ((a = AlterColumn.Match(action)).Success)
        {
            Rebuild(connection, tableName, TranslateColumn(a.Groups[1].Value, false), null, null);
            return true;
        }

        if ((a = AddColumn.Match(action)).Success)
        {
            // Jet adds several columns at once: "ADD A LONG, B LONG".
            var added = SplitTopLevel(a.Groups[1].Value).Select(c => $"ALTER TABLE {Quote(tableName)} ADD COLUMN {TranslateColumn(c, false)}").ToList();
            if (added.Count == 1)
            {
                sqlite = added[0];
                return true;
            }

            foreach (var statement in added)
            {
                using var cmd = new SqliteCommand(statement, connection);
                cmd.ExecuteNonQuery();
            }

            return true;
        }

        return false;
    }

    /// <summary>The primary key of a table: its constraint name ("PrimaryKey" when unnamed) and columns in key order.</summary>
    public static (string Name, List<string> Columns) PrimaryKey(SqliteConnection connection, string table)
    {
        var columns = TableInfo(connection, table).Where(c => c.Pk > 0).OrderBy(c => c.Pk).Select(c => c.Name).ToList();
        var create = Scalar(connection, "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @t COLLATE NOCASE", table) as string;
        var m = PrimaryKeyName.Match(create ?? string.Empty);
        return (m.Success ? Unquote(m.Groups[1].Value) : "PrimaryKey", columns);
    }

    /// <summary>The columns of a table as PRAGMA table_info gives them.</summary>
    public static List<(string Name, string Type, bool NotNull, string? Default, int Pk)> TableInfo(SqliteConnection connection, string table)
    {
        var result = new List<(string, string, bool, string?, int)>();
        using var cmd = new SqliteCommand($"PRAGMA table_info({Quote(table)})", connection);
        using var reader = cmd.ExecuteReader();
        while (reader.Read())
        {
            result.Add((Convert.ToString(reader["name"])!, Convert.ToString(reader["type"]) ?? string.Empty,
                        Convert.ToInt64(reader["notnull"]) != 0,
                        reader["dflt_value"] is DBNull ? null : Convert.ToString(reader["dflt_value"]),
                        Convert.ToInt32(reader["pk"])));
        }

        return result;
    }

    /// <summary>Jet's name of a stored index: "table.index" loses its table part.</summary>
    public static string JetIndexName(string table, string stored) =>
        stored.StartsWith(table + ".", StringComparison.OrdinalIgnoreCase) ? stored.Substring(table.Length + 1) : stored;

    public static string Quote(string name) => "[" + name + "]";

    public static string Unquote(string name)
    {
        var n = name.Trim();
        return n.Length >= 2 && (n[0] == '[' || n[0] == '`' || n[0] == '"') ? n.Substring(1, n.Length - 2) : n;
    }

    /// <summary>
    /// One Jet column definition in SQLite form: text types compare without case (as Jet does), a
    /// COUNTER becomes SQLite's auto-numbered INTEGER key when the table has no other key.
    /// </summary>
    private static string TranslateColumn(string definition, bool counterIsKey)
    {
        var m = ColumnDefinition.Match(definition);
        if (!m.Success || !m.Groups[2].Success)
        {
            return Dml(definition);
        }

        var type = m.Groups[2].Value.ToUpperInvariant();
        var size = m.Groups[3].Value;
        var rest = Dml(m.Groups[4].Value);
        var b = new StringBuilder(m.Groups[1].Value).Append(' ');
        if (JetTypes.IsCounter(type))
        {
            // A COUNTER that is not the key, and every COUNTER added later through ALTER TABLE,
            // becomes a plain INTEGER that gets no numbers of its own in this stub, unlike Jet,
            // where every COUNTER column numbers new rows itself.
            b.Append(counterIsKey ? "INTEGER PRIMARY KEY AUTOINCREMENT" : "INTEGER");
        }
        else if (JetTypes.IsMemo(type))
        {
            b.Append("LONGTEXT COLLATE NOCASE");
        }
        else if (JetTypes.IsText(type))
        {
            b.Append(m.Groups[2].Value).Append(size).Append(" COLLATE NOCASE");
        }
        else
        {
            b.Append(m.Groups[2].Value).Append(size);
        }

        return b.Append(rest.Length > 0 && !char.IsWhiteSpace(rest[0]) ? " " : string.Empty).Append(rest).ToString().TrimEnd();
    }

    private static string Dml(string text) => JetSql.Translate(text, [], _ => false, out _);

    private static bool IsTableConstraint(string item) =>
        Regex.IsMatch(item, @"^\s*(CONSTRAINT|PRIMARY\s+KEY|UNIQUE|FOREIGN\s+KEY|CHECK)\b", RegexOptions.IgnoreCase);

    private static List<string> SplitTopLevel(string list)
    {
        var items = new List<string>();
        var depth = 0;
        var start = 0;
        char quote = '\0';
        for (var i = 0; i < list.Length; i++)
        {
            var c = list[i];
            if (quote != '\0')
            {
                if (c == quote)
                {
                    quote = '\0';
                }
            }
            else if (c is '\'' or '"' or '`')
            {
                quote = c;
            }
            else if (c == '[')
            {
                quote = ']';
            }
            else if (c == '(')
            {
                depth++;
            }
            else if (c == ')')
            {
                depth--;
            }
            else if (c == ',' && depth == 0)
            {
                items.Add(list.Substring(start, i - start).Trim());
                start = i + 1;
            }
        }

        items.Add(list.Substring(start).Trim());
        return items;
    }

    private static string StoredIndexName(SqliteConnection connection, string table, string index)
    {
        var mangled = table + "." + index;
        var found = Scalar(connection, "SELECT name FROM sqlite_master WHERE type = 'index' AND name = @t COLLATE NOCASE", mangled);
        return found as string ?? index;
    }

    /// <summary>
    /// Builds the table anew with one column redefined (<paramref name="newColumn"/>) or with a new
    /// primary key (<paramref name="keyName"/>, <paramref name="keys"/>; empty keys: none), keeping
    /// its rows, foreign keys and indexes.
    /// </summary>
    private static void Rebuild(SqliteConnection connection, string table, string? newColumn, string? keyName, List<string>? keys)
    {
        var info = TableInfo(connection, table);
        if (info.Count == 0)
        {
            throw new OleDbReplacementException($"Table '{table}' does not exist.");
        }

        var key = PrimaryKey(connection, table);
        var replacedName = newColumn is null ? null : Unquote(ColumnDefinition.Match(newColumn).Groups[1].Value);
        if (replacedName is not null && !info.Any(c => string.Equals(c.Name, replacedName, StringComparison.OrdinalIgnoreCase)))
        {
            throw new OleDbReplacementException($"Column '{replacedName}' does not exist in table '{table}'.");
        }

        var definitions = new List<string>();
        foreach (var c in info)
        {
            if (string.Equals(c.Name, replacedName, StringComparison.OrdinalIgnoreCase))
            {
                definitions.Add(newColumn!);
                continue;
            }

            var d = new StringBuilder(Quote(c.Name)).Append(' ').Append(c.Type);
            if (JetTypes.IsText(JetTypes.BaseName(c.Type, out _)))
            {
                d.Append(" COLLATE NOCASE");
            }

            if (c.NotNull)
            {
                d.Append(" NOT NULL");
            }

            if (c.Default is not null)
            {
                d.Append(" DEFAULT ").Append(c.Default);
            }

            definitions.Add(d.ToString());
        }

        var keyColumns = keys ?? key.Columns;
        if (keyColumns.Count > 0)
        {
            definitions.Add($"CONSTRAINT {Quote(keyName ?? key.Name)} PRIMARY KEY ({string.Join(", ", keyColumns.Select(Quote))})");
        }

        using (var fk = new SqliteCommand($"PRAGMA foreign_key_list({Quote(table)})", connection))
        using (var reader = fk.ExecuteReader())
        {
            while (reader.Read())
            {
                var to = reader["to"] is DBNull ? string.Empty : $" ({Quote(Convert.ToString(reader["to"])!)})";
                definitions.Add($"FOREIGN KEY ({Quote(Convert.ToString(reader["from"])!)}) REFERENCES {Quote(Convert.ToString(reader["table"])!)}{to}");
            }
        }

        var indexes = new List<string>();
        using (var ix = new SqliteCommand("SELECT sql FROM sqlite_master WHERE type = 'index' AND tbl_name = @t COLLATE NOCASE AND sql IS NOT NULL", connection))
        {
            ix.Parameters.Add(new SqliteParameter("@t", table));
            using var reader = ix.ExecuteReader();
            while (reader.Read())
            {
                indexes.Add(reader.GetString(0));
            }
        }

        var temporary = Quote(table + "$rebuild");
        var common = string.Join(", ", info.Select(c => Quote(c.Name)));
        var statements = new List<string>
        {
            "SAVEPOINT jet_rebuild",
            $"CREATE TABLE {temporary} ({string.Join(", ", definitions)})",
            $"INSERT INTO {temporary} ({common}) SELECT {common} FROM {Quote(table)}",
            $"DROP TABLE {Quote(table)}",
            $"ALTER TABLE {temporary} RENAME TO {Quote(table)}"
        };
        statements.AddRange(indexes);
        try
        {
            foreach (var statement in statements)
            {
                using var cmd = new SqliteCommand(statement, connection);
                cmd.ExecuteNonQuery();
            }

            using var release = new SqliteCommand("RELEASE jet_rebuild", connection);
            release.ExecuteNonQuery();
        }
        catch
        {
            using (var rollback = new SqliteCommand("ROLLBACK TO jet_rebuild", connection))
            {
                rollback.ExecuteNonQuery();
            }

            using (var release = new SqliteCommand("RELEASE jet_rebuild", connection))
            {
                release.ExecuteNonQuery();
            }

            throw;
        }
    }

    private static object? Scalar(SqliteConnection connection, string sql, string value)
    {
        using var cmd = new SqliteCommand(sql, connection);
        cmd.Parameters.Add(new SqliteParameter("@t", value));
        var result = cmd.ExecuteScalar();
        return result is DBNull ? null : result;
    }
}
