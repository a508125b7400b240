// Stands in for Dial.Data.OleDatabases.OleDatabaseCommandParameter and its collection, of the
// maker's library: one value for a "[Name:]" placeholder, with its OLE DB type. Jet binds them by
// position, in the order the placeholders first appear.
using System.Data.OleDb;

namespace Dial.Data.OleDatabases;

public class OleDatabaseCommandParameter
{
    public OleDatabaseCommandParameter(string name, OleDbType type, object value)
    {
        Name = name;
        Type = type;
        Value = value;
    }

    public string Name { get; }

    public OleDbType Type { get; }

    public object Value { get; }
}

public class OleDatabaseCommandParameterCollection<T> : List<T> where T : OleDatabaseCommandParameter
{
    public OleDatabaseCommandParameterCollection()
    {
    }

    public OleDatabaseCommandParameterCollection(IEnumerable<T> parameters) : base(parameters)
    {
    }
}

public class OleDatabaseCommandParameterCollection : OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
{
}
