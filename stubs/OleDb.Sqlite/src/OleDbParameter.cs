// Stands in for System.Data.OleDb.OleDbParameter and OleDbParameterCollection: a value with its
// OLE DB type; Jet binds parameters by position, so the name is informative.
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace OleDb.Sqlite;

public sealed class OleDbParameter : DbParameter
{
    public OleDbParameter()
    {
        ParameterName = string.Empty;
        SourceColumn = string.Empty;
        OleDbType = OleDbType.VarWChar;
        Direction = ParameterDirection.Input;
    }

    public OleDbParameter(string name, OleDbType type) : this()
    {
        ParameterName = name;
        OleDbType = type;
    }

    public OleDbParameter(string name, object? value) : this()
    {
        ParameterName = name;
        Value = value;
        // Coarser than OleDb: short, byte and Enum give Integer and float gives Double, where
        // OleDb infers SmallInt, UnsignedTinyInt, the enum's underlying type and Single.
        OleDbType = value switch
        {
            bool => OleDbType.Boolean,
            int or short or byte or Enum => OleDbType.Integer,
            long => OleDbType.BigInt,
            double or float => OleDbType.Double,
            decimal => OleDbType.Decimal,
            DateTime => OleDbType.Date,
            byte[] => OleDbType.Binary,
            Guid => OleDbType.Guid,
            _ => OleDbType.VarWChar
        };
    }

    public OleDbType OleDbType { get; set; }

    /// <summary>
    /// Independent of OleDbType here, and the command reads only OleDbType; in OleDb setting either
    /// one sets the other.
    /// </summary>
    public override DbType DbType { get; set; }

    public override ParameterDirection Direction { get; set; }

    public override bool IsNullable { get; set; }

    public override string ParameterName { get; set; }

    public override int Size { get; set; }

    public override string SourceColumn { get; set; }

    public override bool SourceColumnNullMapping { get; set; }

    public override object? Value { get; set; }

    public override void ResetDbType() => DbType = DbType.String;
}

public sealed class OleDbParameterCollection : DbParameterCollection
{
    private readonly List<OleDbParameter> _items = [];

    public override int Count => _items.Count;

    public override object SyncRoot => ((ICollection)_items).SyncRoot;

    public OleDbParameter Add(OleDbParameter parameter)
    {
        // Accepts a parameter that is already in another collection, which OleDb refuses with an
        // ArgumentException.
        _items.Add(parameter);
        return parameter;
    }

    public OleDbParameter AddWithValue(string name, object? value) => Add(new OleDbParameter(name, value));

    public override int Add(object value)
    {
        _items.Add((OleDbParameter)value);
        return _items.Count - 1;
    }

    public override void AddRange(Array values)
    {
        foreach (var value in values)
        {
            Add(value);
        }
    }

    public override void Clear() => _items.Clear();

    public override bool Contains(object value) => _items.Contains(value as OleDbParameter);

    public override bool Contains(string value) => IndexOf(value) >= 0;

    public override void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);

    public override IEnumerator GetEnumerator() => _items.GetEnumerator();

    public override int IndexOf(object value) => _items.IndexOf((OleDbParameter)value);

    public override int IndexOf(string parameterName) =>
        _items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));

    public override void Insert(int index, object value) => _items.Insert(index, (OleDbParameter)value);

    public override void Remove(object value) => _items.Remove((OleDbParameter)value);

    public override void RemoveAt(int index) => _items.RemoveAt(index);

    public override void RemoveAt(string parameterName) => _items.RemoveAt(IndexOf(parameterName));

    protected override DbParameter GetParameter(int index) => _items[index];

    protected override DbParameter GetParameter(string parameterName) => _items[IndexOf(parameterName)];

    protected override void SetParameter(int index, DbParameter value) => _items[index] = (OleDbParameter)value;

    protected override void SetParameter(string parameterName, DbParameter value) => _items[IndexOf(parameterName)] = (OleDbParameter)value;
}
