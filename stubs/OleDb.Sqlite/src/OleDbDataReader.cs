// Stands in for System.Data.OleDb.OleDbDataReader with the Jet/ACE provider: reads SQLite rows and
// hands out each value as the Jet type of its column (LONG as Int32, BIT as Boolean, MEMO as
// String ...); a column name that occurs twice is qualified with its table, as Jet does.
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace OleDb.Sqlite;

/// <summary>
/// GetSchemaTable is not overridden, so it throws DbDataReader's NotSupportedException, where OleDb
/// returns the column schema.
/// </summary>
public sealed class OleDbDataReader : DbDataReader
{
    private readonly SqliteDataReader? _reader;
    private readonly SqliteCommand? _command;
    private readonly OleDbConnection? _closeWith;
    private string[]? _names;
    private Type?[]? _types;
    private bool _closed;

    internal OleDbDataReader(SqliteDataReader? reader, SqliteCommand? command, OleDbConnection? closeWith)
    {
        _reader = reader;
        _command = command;
        _closeWith = closeWith;
    }

    public override int Depth => 0;

    public override int FieldCount => _reader?.FieldCount ?? 0;

    public override bool HasRows => _reader?.HasRows ?? false;

    public override bool IsClosed => _closed;

    public override int RecordsAffected => _reader?.RecordsAffected ?? -1;

    public override object this[int ordinal] => GetValue(ordinal);

    public override object this[string name] => GetValue(GetOrdinal(name));

    public override bool Read() => _reader is not null && _reader.Read();

    public override bool NextResult() => false;

    public override void Close()
    {
        if (_closed)
        {
            return;
        }

        _closed = true;
        _reader?.Dispose();
        _command?.Dispose();
        _closeWith?.Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Close();
        }

        base.Dispose(disposing);
    }

    public override string GetName(int ordinal) => Names()[ordinal];

    public override int GetOrdinal(string name)
    {
        var names = Names();
        for (var i = 0; i < names.Length; i++)
        {
            // Only a case-insensitive match is tried, so the first such column wins even when a
            // later one matches exactly; OleDb tries an exact-case match first.
            if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }

        throw new IndexOutOfRangeException(name);
    }

    /// <summary>
    /// Gives SQLite's declared type name, where OleDb gives OLE DB names such as DBTYPE_I4.
    /// </summary>
    public override string GetDataTypeName(int ordinal) => Reader.GetDataTypeName(ordinal) ?? string.Empty;

    /// <summary>The column's Jet type; for an expression the type of its value in the current row (Int32 before any row).</summary>
    public override Type GetFieldType(int ordinal)
    {
        var declared = Types()[ordinal];
        if (declared is not null)
        {
            return declared;
        }

        var value = SafeCurrent(ordinal);
        return value is null or DBNull ? typeof(int) : value.GetType();
    }

    public override object GetValue(int ordinal) => JetTypes.ToJet(Reader.GetValue(ordinal), Types()[ordinal]);

    public override int GetValues(object[] values)
    {
        var n = Math.Min(values.Length, FieldCount);
        for (var i = 0; i < n; i++)
        {
            values[i] = GetValue(i);
        }

        return n;
    }

    public override bool IsDBNull(int ordinal) => Reader.IsDBNull(ordinal);

    public override bool GetBoolean(int ordinal) => (bool)JetTypes.ToJet(Reader.GetValue(ordinal), typeof(bool));

    /// <summary>
    /// These getters convert with Convert, so GetInt32 on a Double column rounds; OleDb throws
    /// InvalidCastException when the column is not of the asked type.
    /// </summary>
    public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));

    public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));

    public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));

    public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));

    public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));

    public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));

    public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));

    public override DateTime GetDateTime(int ordinal) => (DateTime)JetTypes.ToJet(Reader.GetValue(ordinal), typeof(DateTime));

    public override Guid GetGuid(int ordinal) => (Guid)JetTypes.ToJet(Reader.GetValue(ordinal), typeof(Guid));

    public override char GetChar(int ordinal) => GetString(ordinal)[0];

    /// <summary>Like OleDb: a Null throws, any other value must be text.</summary>
    public override string GetString(int ordinal) => (string)GetValue(ordinal);

    public override long GetBytes(int ordinal, long dataOffset, byte[]? buffer, int bufferOffset, int length) =>
        Copy((byte[])JetTypes.ToJet(Reader.GetValue(ordinal), typeof(byte[])), dataOffset, buffer, bufferOffset, length);

    public override long GetChars(int ordinal, long dataOffset, char[]? buffer, int bufferOffset, int length) =>
        Copy(GetString(ordinal).ToCharArray(), dataOffset, buffer, bufferOffset, length);

    public override IEnumerator GetEnumerator() => new DbEnumerator(this, false);

    private SqliteDataReader Reader => _reader ?? throw new InvalidOperationException("No data exists for the row/column.");

    private static long Copy<T>(T[] source, long offset, T[]? buffer, int bufferOffset, int length)
    {
        if (buffer is null)
        {
            return source.Length;
        }

        var n = (int)Math.Max(0, Math.Min(length, source.Length - offset));
        Array.Copy(source, offset, buffer, bufferOffset, n);
        return n;
    }

    private object? SafeCurrent(int ordinal)
    {
        try
        {
            return GetValue(ordinal);
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    private Type?[] Types() => _types ??= Enumerable.Range(0, FieldCount)
                                                    .Select(i => JetTypes.ClrTypeOf(Reader.GetDataTypeName(i)))
                                                    .ToArray();

    /// <summary>
    /// The column names. SQLite's "Name:1" for a column of a parenthesized join is "Name". A name
    /// that occurs more than once is qualified with its table ("Table.Column"): every occurrence
    /// when the occurrences come from different tables, as Jet does, else from the second
    /// occurrence on; numbered when that is taken as well.
    /// </summary>
    private string[] Names()
    {
        if (_names is not null)
        {
            return _names;
        }

        var names = Enumerable.Range(0, FieldCount).Select(i => Regex.Replace(Reader.GetName(i), @"^(.+):\d+$", "$1")).ToArray();
        var duplicates = names.GroupBy(n => n, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
        if (duplicates.Count > 0)
        {
            var schema = Reader.GetSchemaTable();
            var tables = Enumerable.Range(0, names.Length).Select(i => schema.Rows[i]["BaseTableName"] as string ?? string.Empty).ToArray();
            var qualifyAll = new HashSet<string>(Enumerable.Range(0, names.Length)
                                                           .GroupBy(i => names[i], StringComparer.OrdinalIgnoreCase)
                                                           .Where(g => g.Select(i => tables[i]).Distinct(StringComparer.OrdinalIgnoreCase).Count() > 1)
                                                           .Select(g => g.Key),
                                                 StringComparer.OrdinalIgnoreCase);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < names.Length; i++)
            {
                if (!qualifyAll.Contains(names[i]) && seen.Add(names[i]))
                {
                    continue;
                }

                var table = tables[i];
                var candidate = table.Length == 0 ? names[i] : table + "." + names[i];
                for (var n = 1; !seen.Add(candidate); n++)
                {
                    candidate = names[i] + n;
                }

                names[i] = candidate;
            }
        }

        return _names = names;
    }
}
