// Stands in for the OLE DB schema rowsets of the Jet/ACE provider (GetOleDbSchemaTable and
// GetSchema): Tables, Columns, Primary_Keys, Procedures, Foreign_Keys and Indexes, with the OLE DB
// column names, read from SQLite's catalogue.
using System.Data;
using System.Data.OleDb;
using Mono.Data.Sqlite;

namespace OleDb.Sqlite;

internal static class JetSchema
{
    public static DataTable Tables(SqliteConnection connection, object?[]? restrictions)
    {
        var table = NewTable("Tables", ("TABLE_CATALOG", typeof(string)), ("TABLE_SCHEMA", typeof(string)), ("TABLE_NAME", typeof(string)),
                             ("TABLE_TYPE", typeof(string)), ("TABLE_GUID", typeof(Guid)), ("DESCRIPTION", typeof(string)),
                             ("TABLE_PROPID", typeof(long)), ("DATE_CREATED", typeof(DateTime)), ("DATE_MODIFIED", typeof(DateTime)));
        foreach (var (name, type) in Objects(connection))
        {
            if (type is "table" or "view")
            {
                // Only SQLite tables and views are listed, and names starting with sqlite_ are
                // left out, unlike Jet, which also lists its own system tables with TABLE_TYPE
                // "SYSTEM TABLE" and fills DATE_CREATED and DATE_MODIFIED; here those two columns
                // stay Null.
                table.Rows.Add(null, null, name, type == "table" ? "TABLE" : "VIEW");
            }
        }

        return Restrict(table, restrictions, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE");
    }

    public static DataTable Columns(SqliteConnection connection, object?[]? restrictions)
    {
        var table = NewTable("Columns", ("TABLE_CATALOG", typeof(string)), ("TABLE_SCHEMA", typeof(string)), ("TABLE_NAME", typeof(string)),
                             ("COLUMN_NAME", typeof(string)), ("COLUMN_GUID", typeof(Guid)), ("COLUMN_PROPID", typeof(long)),
                             ("ORDINAL_POSITION", typeof(long)), ("COLUMN_HASDEFAULT", typeof(bool)), ("COLUMN_DEFAULT", typeof(string)),
                             ("COLUMN_FLAGS", typeof(long)), ("IS_NULLABLE", typeof(bool)), ("DATA_TYPE", typeof(int)),
                             ("TYPE_GUID", typeof(Guid)), ("CHARACTER_MAXIMUM_LENGTH", typeof(long)), ("CHARACTER_OCTET_LENGTH", typeof(long)),
                             ("NUMERIC_PRECISION", typeof(int)), ("NUMERIC_SCALE", typeof(short)), ("DATETIME_PRECISION", typeof(long)),
                             ("DESCRIPTION", typeof(string)));
        foreach (var name in TableNames(connection, restrictions, 2))
        {
            var ordinal = 0L;
            foreach (var c in JetDdl.TableInfo(connection, name))
            {
                var type = JetTypes.OleDbTypeOf(c.Type, out var length);
                var row = table.NewRow();
                row["TABLE_NAME"] = name;
                row["COLUMN_NAME"] = c.Name;
                row["ORDINAL_POSITION"] = ++ordinal;
                row["COLUMN_HASDEFAULT"] = c.Default is not null;
                row["COLUMN_DEFAULT"] = (object?)DefaultText(c.Default) ?? DBNull.Value;
                row["IS_NULLABLE"] = !c.NotNull && c.Pk == 0;
                // COLUMN_FLAGS, NUMERIC_PRECISION, NUMERIC_SCALE and DATETIME_PRECISION are never
                // filled and stay Null in this stub, unlike Jet, which reports flags for each
                // column and a precision for numeric columns.
                row["DATA_TYPE"] = (int)type;
                row["CHARACTER_MAXIMUM_LENGTH"] = (object?)length ?? DBNull.Value;
                row["CHARACTER_OCTET_LENGTH"] = length is null ? DBNull.Value : type == OleDbType.WChar ? length * 2 : length;
                table.Rows.Add(row);
            }
        }

        return Restrict(table, restrictions, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME");
    }

    public static DataTable PrimaryKeys(SqliteConnection connection, object?[]? restrictions)
    {
        var table = NewTable("Primary_Keys", ("TABLE_CATALOG", typeof(string)), ("TABLE_SCHEMA", typeof(string)), ("TABLE_NAME", typeof(string)),
                             ("COLUMN_NAME", typeof(string)), ("COLUMN_GUID", typeof(Guid)), ("COLUMN_PROPID", typeof(long)),
                             ("ORDINAL", typeof(long)), ("PK_NAME", typeof(string)));
        foreach (var name in TableNames(connection, restrictions, 2))
        {
            var key = JetDdl.PrimaryKey(connection, name);
            for (var i = 0; i < key.Columns.Count; i++)
            {
                table.Rows.Add(null, null, name, key.Columns[i], null, null, (long)i + 1, key.Name);
            }
        }

        return Restrict(table, restrictions, "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME");
    }

    public static DataTable Procedures(SqliteConnection connection, object?[]? restrictions)
    {
        var table = NewTable("Procedures", ("PROCEDURE_CATALOG", typeof(string)), ("PROCEDURE_SCHEMA", typeof(string)),
                             ("PROCEDURE_NAME", typeof(string)), ("PROCEDURE_TYPE", typeof(short)), ("PROCEDURE_DEFINITION", typeof(string)),
                             ("DESCRIPTION", typeof(string)), ("DATE_CREATED", typeof(DateTime)), ("DATE_MODIFIED", typeof(DateTime)));
        using (var cmd = new SqliteCommand("SELECT name, sql FROM sqlite_master WHERE type = 'view' ORDER BY name", connection))
        using (var reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                table.Rows.Add(null, null, reader.GetString(0), (short)2, reader["sql"] as string);
            }
        }

        return Restrict(table, restrictions, "PROCEDURE_CATALOG", "PROCEDURE_SCHEMA", "PROCEDURE_NAME", "PROCEDURE_TYPE");
    }

    public static DataTable ForeignKeys(SqliteConnection connection, object?[]? restrictions)
    {
        var table = NewTable("Foreign_Keys", ("PK_TABLE_CATALOG", typeof(string)), ("PK_TABLE_SCHEMA", typeof(string)), ("PK_TABLE_NAME", typeof(string)),
                             ("PK_COLUMN_NAME", typeof(string)), ("PK_COLUMN_GUID", typeof(Guid)), ("PK_COLUMN_PROPID", typeof(long)),
                             ("FK_TABLE_CATALOG", typeof(string)), ("FK_TABLE_SCHEMA", typeof(string)), ("FK_TABLE_NAME", typeof(string)),
                             ("FK_COLUMN_NAME", typeof(string)), ("FK_COLUMN_GUID", typeof(Guid)), ("FK_COLUMN_PROPID", typeof(long)),
                             ("ORDINAL", typeof(long)), ("UPDATE_RULE", typeof(string)), ("DELETE_RULE", typeof(string)),
                             ("PK_NAME", typeof(string)), ("FK_NAME", typeof(string)), ("DEFERRABILITY", typeof(short)));
        foreach (var name in TableNames(connection, null, 2))
        {
            using var cmd = new SqliteCommand($"PRAGMA foreign_key_list({JetDdl.Quote(name)})", connection);
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                var pkTable = Convert.ToString(reader["table"])!;
                var ordinal = Convert.ToInt64(reader["seq"]) + 1;
                var pkColumn = reader["to"] is DBNull
                    ? JetDdl.PrimaryKey(connection, pkTable).Columns.ElementAtOrDefault((int)ordinal - 1)
                    : Convert.ToString(reader["to"]);
                table.Rows.Add(null, null, pkTable, pkColumn, null, null, null, null, name, Convert.ToString(reader["from"]), null, null,
                               ordinal, Rule(reader["on_update"]), Rule(reader["on_delete"]), JetDdl.PrimaryKey(connection, pkTable).Name,
                               $"{pkTable}{name}{reader["id"]}");
            }
        }

        return Restrict(table, restrictions, "PK_TABLE_CATALOG", "PK_TABLE_SCHEMA", "PK_TABLE_NAME", "FK_TABLE_CATALOG", "FK_TABLE_SCHEMA", "FK_TABLE_NAME");
    }

    /// <summary>One row per index column, the primary key included, as Jet lists it.</summary>
    public static DataTable Indexes(SqliteConnection connection, object?[]? restrictions)
    {
        var table = NewTable("Indexes", ("TABLE_CATALOG", typeof(string)), ("TABLE_SCHEMA", typeof(string)), ("TABLE_NAME", typeof(string)),
                             ("INDEX_CATALOG", typeof(string)), ("INDEX_SCHEMA", typeof(string)), ("INDEX_NAME", typeof(string)),
                             ("PRIMARY_KEY", typeof(bool)), ("UNIQUE", typeof(bool)), ("CLUSTERED", typeof(bool)), ("TYPE", typeof(int)),
                             ("FILL_FACTOR", typeof(int)), ("INITIAL_SIZE", typeof(int)), ("NULLS", typeof(int)),
                             ("SORT_BOOKMARKS", typeof(bool)), ("AUTO_UPDATE", typeof(bool)), ("NULL_COLLATION", typeof(int)),
                             ("ORDINAL_POSITION", typeof(long)), ("COLUMN_NAME", typeof(string)), ("COLUMN_GUID", typeof(Guid)),
                             ("COLUMN_PROPID", typeof(long)), ("COLLATION", typeof(short)), ("CARDINALITY", typeof(decimal)),
                             ("PAGES", typeof(int)), ("FILTER_CONDITION", typeof(string)), ("INTEGRATED", typeof(bool)));
        foreach (var name in TableNames(connection, restrictions, 4))
        {
            var key = JetDdl.PrimaryKey(connection, name);
            var keyListed = false;
            var indexes = new List<(string Name, bool Unique, string Origin)>();
            using (var cmd = new SqliteCommand($"PRAGMA index_list({JetDdl.Quote(name)})", connection))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    indexes.Add((Convert.ToString(reader["name"])!, Convert.ToInt64(reader["unique"]) != 0, Convert.ToString(reader["origin"])!));
                }
            }

            foreach (var (stored, unique, origin) in indexes)
            {
                var isKey = origin == "pk";
                keyListed |= isKey;
                using var cmd = new SqliteCommand($"PRAGMA index_info({JetDdl.Quote(stored)})", connection);
                using var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    AddIndexRow(table, name, isKey ? key.Name : JetDdl.JetIndexName(name, stored), isKey, unique,
                                Convert.ToInt64(reader["seqno"]) + 1, Convert.ToString(reader["name"])!);
                }
            }

            // A single INTEGER key is SQLite's row id and has no index of its own.
            for (var i = 0; !keyListed && i < key.Columns.Count; i++)
            {
                AddIndexRow(table, name, key.Name, true, true, i + 1, key.Columns[i]);
            }
        }

        return Restrict(table, restrictions, "TABLE_CATALOG", "TABLE_SCHEMA", "INDEX_NAME", "TYPE", "TABLE_NAME");
    }

    /// <summary>The column names of every table and view, for the rule that an unknown name is a parameter.</summary>
    public static Dictionary<string, HashSet<string>> ColumnsByTable(SqliteConnection connection)
    {
        var result = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        foreach (var (name, type) in Objects(connection))
        {
            result[name] = new HashSet<string>(JetDdl.TableInfo(connection, name).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
        }

        return result;
    }

    private static void AddIndexRow(DataTable table, string tableName, string index, bool primary, bool unique, long ordinal, string column)
    {
        var row = table.NewRow();
        row["TABLE_NAME"] = tableName;
        row["INDEX_NAME"] = index;
        row["PRIMARY_KEY"] = primary;
        row["UNIQUE"] = unique;
        row["CLUSTERED"] = false;
        row["TYPE"] = 1;
        row["ORDINAL_POSITION"] = ordinal;
        row["COLUMN_NAME"] = column;
        table.Rows.Add(row);
    }

    private static string? DefaultText(string? sqliteDefault)
    {
        if (sqliteDefault is null)
        {
            return null;
        }

        var d = sqliteDefault.Trim();
        return d.Length >= 2 && d[0] == '\'' && d[d.Length - 1] == '\'' ? d.Substring(1, d.Length - 2).Replace("''", "'") : d;
    }

    private static string Rule(object rule) => Convert.ToString(rule)?.ToUpperInvariant() switch
    {
        "CASCADE" => "CASCADE",
        "SET NULL" => "SET NULL",
        "SET DEFAULT" => "SET DEFAULT",
        _ => "NO ACTION"
    };

    private static List<(string Name, string Type)> Objects(SqliteConnection connection)
    {
        var result = new List<(string, string)>();
        using var cmd = new SqliteCommand("SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite\\_%' ESCAPE '\\' ORDER BY name", connection);
        using var reader = cmd.ExecuteReader();
        while (reader.Read())
        {
            result.Add((reader.GetString(0), reader.GetString(1)));
        }

        return result;
    }

    private static IEnumerable<string> TableNames(SqliteConnection connection, object?[]? restrictions, int tableRestriction)
    {
        var wanted = restrictions is not null && restrictions.Length > tableRestriction ? restrictions[tableRestriction] as string : null;
        return Objects(connection).Select(o => o.Name)
                                  .Where(n => wanted is null || string.Equals(n, wanted, StringComparison.OrdinalIgnoreCase));
    }

    private static DataTable NewTable(string name, params (string Name, Type Type)[] columns)
    {
        var table = new DataTable(name) { Locale = System.Globalization.CultureInfo.InvariantCulture };
        foreach (var (column, type) in columns)
        {
            table.Columns.Add(column, type);
        }

        return table;
    }

    /// <summary>Keeps the rows whose columns equal every restriction that is given (null: any).</summary>
    private static DataTable Restrict(DataTable table, object?[]? restrictions, params string[] columns)
    {
        if (restrictions is null)
        {
            return table;
        }

        for (var i = table.Rows.Count - 1; i >= 0; i--)
        {
            var row = table.Rows[i];
            for (var r = 0; r < restrictions.Length && r < columns.Length; r++)
            {
                if (restrictions[r] is null or DBNull)
                {
                    continue;
                }

                var value = row[columns[r]];
                var match = value is string s
                    ? string.Equals(s, Convert.ToString(restrictions[r]), StringComparison.OrdinalIgnoreCase)
                    : Equals(Convert.ToString(value), Convert.ToString(restrictions[r]));
                if (!match)
                {
                    row.Delete();
                    break;
                }
            }
        }

        table.AcceptChanges();
        return table;
    }
}
