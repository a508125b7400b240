// Stands in for Dial.Data.OleDatabases.OleDatabaseCommand of the maker's library: one SQL statement
// with its parameters on an open connection; Execute gives the rows of a query as a DataTable and
// the number of affected rows of any other statement.
using System.Data;

namespace Dial.Data.OleDatabases;

public class OleDatabaseCommand : IDisposable
{
    private readonly OleDbCommand _command;

    public OleDatabaseCommand(OleDbConnection connection, string sql)
        : this(connection, sql, null)
    {
    }

    public OleDatabaseCommand(OleDbConnection connection, string sql,
                              OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>? parameters)
    {
        _command = new OleDbCommand(sql, connection);
        foreach (var parameter in parameters ?? [])
        {
            _command.Parameters.Add(new OleDb.Sqlite.OleDbParameter(parameter.Name, parameter.Type) { Value = parameter.Value });
        }
    }

    /// <summary>A DataTable for a statement that returns rows, else the number of rows it changed.</summary>
    public object Execute()
    {
        using var reader = _command.ExecuteReader();
        if (reader.FieldCount == 0)
        {
            return reader.RecordsAffected;
        }

        var table = new DataTable { Locale = System.Globalization.CultureInfo.InvariantCulture };
        for (var i = 0; i < reader.FieldCount; i++)
        {
            table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
        }

        var values = new object[reader.FieldCount];
        table.BeginLoadData();
        while (reader.Read())
        {
            reader.GetValues(values);
            table.LoadDataRow(values, true);
        }

        table.EndLoadData();
        return table;
    }

    public void Dispose() => _command.Dispose();
}
