// Stands in for the Jet/ACE type system of System.Data.OleDb: maps a column's declared Jet type
// name (kept as written in the SQLite schema) to the OLE DB type code the schema rowsets report
// and to the CLR type the provider hands out.
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;

namespace OleDb.Sqlite;

/// <summary>
/// Maps a declared column type name to an OLE DB type code, a length and a CLR type, and converts
/// values in both directions between SQLite storage and those types. BaseName splits the declared
/// text into an upper-case name and an optional size; OleDbTypeOf builds on it, and ClrTypeOf
/// builds on OleDbTypeOf. For example, "varchar(50)" gives the base name VARCHAR and size 50, so
/// WChar with length 50, while "TEXT" with no size gets length 255. A name this code does not know
/// falls to WChar, and so to string. ToJet turns a value read from SQLite into a target CLR type,
/// and with a null target it narrows a long that fits to int. ToSqlite turns a parameter value into
/// the form it is stored in, with booleans as -1 and 0.
/// </summary>
internal static class JetTypes
{
    private static readonly Regex Declared = new(@"^\s*([A-Za-z_][A-Za-z0-9_ ]*?)\s*(?:\(\s*(\d+)\s*(?:,\s*\d+\s*)?\))?\s*$");

    private static readonly string[] Memo = ["MEMO", "NOTE", "LONGCHAR", "LONGTEXT", "NTEXT"];
    private static readonly string[] Text = ["TEXT", "VARCHAR", "CHAR", "NVARCHAR", "NCHAR", "CHARACTER", "STRING", "ALPHANUMERIC", "CHARACTER VARYING", "NATIONAL CHARACTER", "NATIONAL CHAR"];

    /// <summary>The base name of a declared type, upper case, without its size.</summary>
    public static string BaseName(string? declared, out int size)
    {
        size = -1;
        var m = Declared.Match(declared ?? string.Empty);
        if (!m.Success)
        {
            return (declared ?? string.Empty).Trim().ToUpperInvariant();
        }

        if (m.Groups[2].Success)
        {
            size = int.Parse(m.Groups[2].Value);
        }

        return m.Groups[1].Value.ToUpperInvariant();
    }

    public static bool IsText(string baseName) => Text.Contains(baseName) || Memo.Contains(baseName);

    public static bool IsMemo(string baseName) => Memo.Contains(baseName);

    public static bool IsCounter(string baseName) => baseName is "COUNTER" or "AUTOINCREMENT" or "IDENTITY";

    /// <summary>The OLE DB type of a declared column type, and its character or byte length (0: unbounded).</summary>
    public static OleDbType OleDbTypeOf(string? declared, out long? length)
    {
        var name = BaseName(declared, out var size);
        length = null;
        if (IsMemo(name))
        {
            length = 0;
            return OleDbType.WChar;
        }

        if (IsText(name))
        {
            length = size > 0 ? size : 255;
            return OleDbType.WChar;
        }

        switch (name)
        {
            case "COUNTER":
            case "AUTOINCREMENT":
            case "IDENTITY":
            case "LONG":
            case "INT":
            case "INTEGER":
            case "INTEGER4":
            case "INT4":
                return OleDbType.Integer;
            case "SHORT":
            case "SMALLINT":
            case "INTEGER2":
            case "INT2":
                return OleDbType.SmallInt;
            case "BYTE":
            case "TINYINT":
            case "INTEGER1":
                return OleDbType.UnsignedTinyInt;
            case "BIT":
            case "YESNO":
            case "LOGICAL":
            case "LOGICAL1":
            case "BOOLEAN":
            case "BOOL":
                return OleDbType.Boolean;
            case "DOUBLE":
            case "FLOAT":
            case "FLOAT8":
            case "NUMBER":
            case "IEEEDOUBLE":
                return OleDbType.Double;
            case "SINGLE":
            case "REAL":
            case "FLOAT4":
            case "IEEESINGLE":
                return OleDbType.Single;
            case "CURRENCY":
            case "MONEY":
                return OleDbType.Currency;
            case "DECIMAL":
            case "NUMERIC":
            case "DEC":
                return OleDbType.Numeric;
            case "DATETIME":
            case "DATE":
            case "TIME":
            case "TIMESTAMP":
                return OleDbType.Date;
            case "GUID":
            case "UNIQUEIDENTIFIER":
                return OleDbType.Guid;
            case "BINARY":
            case "VARBINARY":
                length = size > 0 ? size : 510;
                return OleDbType.Binary;
            case "LONGBINARY":
            case "OLEOBJECT":
            case "GENERAL":
            case "IMAGE":
            case "BLOB":
                length = 0;
                return OleDbType.Binary;
            default:
                length = 0;
                return OleDbType.WChar;
        }
    }

    /// <summary>The CLR type the provider returns for a declared column type; null for an expression without one.</summary>
    public static Type? ClrTypeOf(string? declared)
    {
        if (string.IsNullOrWhiteSpace(declared))
        {
            return null;
        }

        return OleDbTypeOf(declared, out _) switch
        {
            OleDbType.Integer => typeof(int),
            OleDbType.SmallInt => typeof(short),
            OleDbType.UnsignedTinyInt => typeof(byte),
            OleDbType.Boolean => typeof(bool),
            OleDbType.Double => typeof(double),
            OleDbType.Single => typeof(float),
            OleDbType.Currency or OleDbType.Numeric => typeof(decimal),
            OleDbType.Date => typeof(DateTime),
            OleDbType.Guid => typeof(Guid),
            OleDbType.Binary => typeof(byte[]),
            _ => typeof(string)
        };
    }

    /// <summary>
    /// A value read from SQLite as the provider would hand it out: integers of columns without a
    /// declared type (Count(), @@IDENTITY) as Int32 when they fit, declared columns as their Jet type.
    /// </summary>
    public static object ToJet(object value, Type? target)
    {
        if (value is DBNull || value is null)
        {
            return DBNull.Value;
        }

        if (target is null)
        {
            return value is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : value;
        }

        if (target.IsInstanceOfType(value))
        {
            return value;
        }

        var inv = System.Globalization.CultureInfo.InvariantCulture;
        if (target == typeof(bool))
        {
            return value is string s ? s.Trim() is not ("" or "0" or "false" or "False" or "FALSE") : Convert.ToDouble(value, inv) != 0;
        }

        if (target == typeof(DateTime))
        {
            return value is string d ? DateTime.Parse(d, inv) : DateTime.FromOADate(Convert.ToDouble(value, inv));
        }

        if (target == typeof(Guid))
        {
            return value is byte[] b ? new Guid(b) : new Guid(Convert.ToString(value, inv)!);
        }

        if (target == typeof(byte[]))
        {
            return value is string t ? System.Text.Encoding.Unicode.GetBytes(t) : value;
        }

        if (target == typeof(string))
        {
            return value is double dd ? dd.ToString("R", inv) : Convert.ToString(value, inv)!;
        }

        return Convert.ChangeType(value, target, inv);
    }

    /// <summary>A parameter value as Jet would store it: booleans as -1/0, the rest converted to the parameter's type.</summary>
    public static object ToSqlite(object? value, OleDbType type)
    {
        if (value is null || value is DBNull)
        {
            return DBNull.Value;
        }

        var culture = System.Globalization.CultureInfo.CurrentCulture;
        switch (type)
        {
            case OleDbType.Boolean:
                return Convert.ToBoolean(value, culture) ? -1 : 0;
            case OleDbType.Integer:
            case OleDbType.SmallInt:
            case OleDbType.TinyInt:
            case OleDbType.UnsignedTinyInt:
            case OleDbType.UnsignedSmallInt:
                return value is bool b1 ? (b1 ? -1 : 0) : Convert.ToInt32(value, culture);
            case OleDbType.BigInt:
            case OleDbType.UnsignedInt:
            case OleDbType.UnsignedBigInt:
                return Convert.ToInt64(value, culture);
            case OleDbType.Double:
            case OleDbType.Single:
                return Convert.ToDouble(value, culture);
            case OleDbType.Currency:
            case OleDbType.Decimal:
            case OleDbType.Numeric:
            case OleDbType.VarNumeric:
                return Convert.ToDecimal(value, culture);
            case OleDbType.Date:
            case OleDbType.DBDate:
            case OleDbType.DBTimeStamp:
            case OleDbType.DBTime:
            case OleDbType.Filetime:
                return Convert.ToDateTime(value, culture);
            case OleDbType.Char:
            case OleDbType.VarChar:
            case OleDbType.LongVarChar:
            case OleDbType.WChar:
            case OleDbType.VarWChar:
            case OleDbType.LongVarWChar:
            case OleDbType.BSTR:
                return value is string s ? s : Convert.ToString(value, culture)!;
            case OleDbType.Guid:
                return value is Guid g ? g.ToString("B") : value;
            default:
                return value is bool b2 ? (b2 ? -1 : 0) : value is Enum e ? Convert.ToInt32(e, culture) : value;
        }
    }
}
