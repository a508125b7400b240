// Stands in for System.Data.OleDb.OleDbCommand with the Jet/ACE provider: translates the Jet SQL
// (JetSql, JetDdl), binds the parameters by position as Jet does and runs it on SQLite.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace OleDb.Sqlite;

public sealed class OleDbCommand : DbCommand
{
    private string _commandText;

    public OleDbCommand() : this(string.Empty, null)
    {
    }

    public OleDbCommand(string cmdText) : this(cmdText, null)
    {
    }

    public OleDbCommand(string cmdText, OleDbConnection? connection)
    {
        _commandText = cmdText ?? string.Empty;
        Connection = connection;
        Parameters = new OleDbParameterCollection();
        CommandType = CommandType.Text;
        CommandTimeout = 30;
    }

    public override string CommandText
    {
        get => _commandText;
        set => _commandText = value ?? string.Empty;
    }

    public override int CommandTimeout { get; set; }

    public override CommandType CommandType { get; set; }

    public override bool DesignTimeVisible { get; set; }

    public override UpdateRowSource UpdatedRowSource { get; set; }

    public new OleDbConnection? Connection { get; set; }

    public new OleDbParameterCollection Parameters { get; }

    protected override DbConnection? DbConnection
    {
        get => Connection;
        set => Connection = (OleDbConnection?)value;
    }

    protected override DbParameterCollection DbParameterCollection => Parameters;

    /// <summary>
    /// Only stored here, never checked or handed to SQLite; OleDb throws when the connection has a
    /// pending transaction that this property does not name.
    /// </summary>
    protected override DbTransaction? DbTransaction { get; set; }

    /// <summary>
    /// Does nothing in this stub, where OleDb asks the provider to stop the running command.
    /// </summary>
    public override void Cancel()
    {
    }

    /// <summary>
    /// Does nothing in this stub, where OleDb prepares the command with the provider.
    /// </summary>
    public override void Prepare()
    {
    }

    public override int ExecuteNonQuery()
    {
        var command = CreateSqliteCommand();
        if (command is null)
        {
            return 0;
        }

        using (command)
        {
            return command.ExecuteNonQuery();
        }
    }

    public override object? ExecuteScalar()
    {
        using var reader = ExecuteDbDataReader(CommandBehavior.Default);
        return reader.Read() ? reader.GetValue(0) : null;
    }

    protected override DbParameter CreateDbParameter() => new OleDbParameter();

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
        var closeWith = (behavior & CommandBehavior.CloseConnection) != 0 ? Connection : null;
        var command = CreateSqliteCommand();
        if (command is null)
        {
            return new OleDbDataReader(null, null, closeWith);
        }

        try
        {
            return new OleDbDataReader(command.ExecuteReader(), command, closeWith);
        }
        catch
        {
            command.Dispose();
            throw;
        }
    }

    /// <summary>
    /// The SQLite command for this Jet statement, or null when the statement (a table rebuild) was
    /// carried out already.
    /// </summary>
    private SqliteCommand? CreateSqliteCommand()
    {
        var connection = Connection ?? throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
        if (connection.State != ConnectionState.Open)
        {
            throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is closed.");
        }

        // A stored procedure throws here, where OleDb runs it.
        var text = CommandType switch
        {
            CommandType.Text => CommandText,
            CommandType.TableDirect => $"SELECT * FROM [{CommandText}]",
            _ => throw new NotSupportedException("Stored procedures are not supported by the SQLite replacement.")
        };

        var sqlite = connection.Sqlite;
        if (System.Text.RegularExpressions.Regex.IsMatch(text, @"^\s*(CREATE|ALTER|DROP)\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
        {
            connection.SchemaChanged();
        }

        string sql;
        if (JetDdl.TryTranslate(sqlite, text, out var ddl))
        {
            if (ddl is null)
            {
                return null;
            }

            sql = ddl;
        }
        else
        {
            var names = Parameters.Cast<OleDbParameter>().Select(p => p.ParameterName).ToList();
            sql = JetSql.Translate(text, names, n => connection.IsColumn(n, text), out var count);
            if (count > Parameters.Count)
            {
                throw new OleDbReplacementException("No value given for one or more required parameters.");
            }

            var command = new SqliteCommand(sql, sqlite);
            for (var i = 0; i < count; i++)
            {
                var parameter = (OleDbParameter)Parameters[i];
                command.Parameters.Add(new SqliteParameter("@p" + i, JetTypes.ToSqlite(parameter.Value, parameter.OleDbType)));
            }

            return command;
        }

        return new SqliteCommand(sql, sqlite);
    }
}
