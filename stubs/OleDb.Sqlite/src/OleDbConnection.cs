// Stands in for System.Data.OleDb.OleDbConnection with the Jet/ACE provider: the "database" is a
// SQLite file, named by the connection string's Data Source; the SQL runs through Mono.Data.Sqlite.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace OleDb.Sqlite;

public sealed class OleDbConnection : DbConnection
{
    private SqliteConnection? _sqlite;
    private Dictionary<string, HashSet<string>>? _columns;

    static OleDbConnection() => JetFunctions.Register();

    public OleDbConnection()
    {
        ConnectionString = string.Empty;
    }

    public OleDbConnection(string connectionString)
    {
        ConnectionString = connectionString;
    }

    /// <summary>
    /// Taken as it stands: only Data Source is read and no Provider is required, where OleDb throws
    /// when the string names no provider.
    /// </summary>
    public override string ConnectionString { get; set; }

    public override string Database => string.Empty;

    /// <summary>The database file: the connection string's Data Source.</summary>
    public override string DataSource
    {
        get
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            return builder.TryGetValue("Data Source", out var source) ? Convert.ToString(source) ?? string.Empty : string.Empty;
        }
    }

    /// <summary>
    /// SQLite's version, not that of the Jet/ACE provider OleDb reports.
    /// </summary>
    public override string ServerVersion => Sqlite.ServerVersion;

    public override ConnectionState State => _sqlite is null ? ConnectionState.Closed : ConnectionState.Open;

    /// <summary>The open SQLite connection underneath.</summary>
    internal SqliteConnection Sqlite => _sqlite ?? throw new InvalidOperationException("The connection is closed.");

    public override void Open()
    {
        if (_sqlite is not null)
        {
            throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
        }

        var path = DataSource;
        if (path.Length == 0)
        {
            throw new ArgumentException("The connection string names no Data Source.");
        }

        if (!File.Exists(path))
        {
            throw new OleDbReplacementException($"Could not find file '{Path.GetFullPath(path)}'.");
        }

        var sqlite = new SqliteConnection("Data Source=" + path);
        sqlite.Open();
        _sqlite = sqlite;
        _columns = null;
    }

    public override void Close()
    {
        var sqlite = _sqlite;
        _sqlite = null;
        sqlite?.Dispose();
    }

    public override void ChangeDatabase(string databaseName) =>
        throw new NotSupportedException("A Jet database is one file: open another connection.");

    /// <summary>A schema rowset (Tables, Columns, Primary_Keys, Procedures, Foreign_Keys) of the open database.</summary>
    public DataTable GetOleDbSchemaTable(Guid schema, object?[]? restrictions)
    {
        var sqlite = Sqlite;
        if (schema == OleDbSchemaGuid.Tables)
        {
            return JetSchema.Tables(sqlite, restrictions);
        }

        if (schema == OleDbSchemaGuid.Columns)
        {
            return JetSchema.Columns(sqlite, restrictions);
        }

        if (schema == OleDbSchemaGuid.Primary_Keys)
        {
            return JetSchema.PrimaryKeys(sqlite, restrictions);
        }

        if (schema == OleDbSchemaGuid.Procedures)
        {
            return JetSchema.Procedures(sqlite, restrictions);
        }

        if (schema == OleDbSchemaGuid.Foreign_Keys)
        {
            return JetSchema.ForeignKeys(sqlite, restrictions);
        }

        // Any other rowset throws here, where OleDb returns each rowset the provider supports.
        throw new ArgumentException($"The schema rowset {schema} is not supported.", nameof(schema));
    }

    public override DataTable GetSchema(string collectionName) => GetSchema(collectionName, null!);

    /// <summary>The schema collections Tables, Columns, Indexes, Procedures and Foreign_Keys.</summary>
    public override DataTable GetSchema(string collectionName, string?[]? restrictionValues)
    {
        var sqlite = Sqlite;
        // Only these five collections; OleDb also gives MetaDataCollections, DataTypes,
        // Restrictions and more.
        return collectionName.ToUpperInvariant() switch
        {
            "TABLES" => JetSchema.Tables(sqlite, restrictionValues),
            "COLUMNS" => JetSchema.Columns(sqlite, restrictionValues),
            "INDEXES" => JetSchema.Indexes(sqlite, restrictionValues),
            "PROCEDURES" => JetSchema.Procedures(sqlite, restrictionValues),
            "FOREIGN_KEYS" => JetSchema.ForeignKeys(sqlite, restrictionValues),
            _ => throw new ArgumentException($"The schema collection '{collectionName}' is not supported.", nameof(collectionName))
        };
    }

    /// <summary>
    /// Whether a name is a column of a table that the statement names, for Jet's rule that an
    /// unknown name is a parameter.
    /// </summary>
    internal bool IsColumn(string name, string statement)
    {
        _columns ??= JetSchema.ColumnsByTable(Sqlite);
        return _columns.Any(t => t.Value.Contains(name) &&
                                 System.Text.RegularExpressions.Regex.IsMatch(statement, $@"(?<![A-Za-z0-9_]){System.Text.RegularExpressions.Regex.Escape(t.Key)}(?![A-Za-z0-9_])",
                                                                              System.Text.RegularExpressions.RegexOptions.IgnoreCase));
    }

    /// <summary>Forgets the column names after a statement that may have changed the schema.</summary>
    internal void SchemaChanged() => _columns = null;

    /// <summary>
    /// Hands out SQLite's own transaction, not an OleDbTransaction as OleDb does.
    /// </summary>
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
        isolationLevel == IsolationLevel.Unspecified ? Sqlite.BeginTransaction() : Sqlite.BeginTransaction(isolationLevel);

    protected override DbCommand CreateDbCommand() => new OleDbCommand(string.Empty, this);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Close();
        }

        base.Dispose(disposing);
    }
}
