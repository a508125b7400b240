// Stands in for the Jet/ACE expression service: the Jet functions the project's SQL calls that
// SQLite lacks (Left, LCase, Switch, First), registered as SQLite functions (IIf, Count, Sum, Max, Abs, Replace and Trim are
// SQLite's own).
using Mono.Data.Sqlite;

namespace OleDb.Sqlite;

internal static class JetFunctions
{
    /// <summary>The SQLite name of Jet's Left(): LEFT is a keyword of SQLite's.</summary>
    public const string LeftName = "JetLeft";

    private static readonly object Gate = new();
    private static bool _registered;

    /// <summary>Registers the functions once; connections opened afterwards have them.</summary>
    public static void Register()
    {
        lock (Gate)
        {
            if (_registered)
            {
                return;
            }

            SqliteFunction.RegisterFunction(typeof(Left));
            SqliteFunction.RegisterFunction(typeof(LCase));
            SqliteFunction.RegisterFunction(typeof(Switch));
            SqliteFunction.RegisterFunction(typeof(First));
            _registered = true;
        }
    }

    /// <summary>Left(text, n): the first n characters; Null stays Null.</summary>
    [SqliteFunction(Name = LeftName, Arguments = 2, FuncType = FunctionType.Scalar)]
    private sealed class Left : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is null or DBNull)
            {
                return DBNull.Value;
            }

            var text = Convert.ToString(args[0], System.Globalization.CultureInfo.InvariantCulture)!;
            var n = Convert.ToInt32(args[1], System.Globalization.CultureInfo.InvariantCulture);
            return n >= text.Length ? text : text.Substring(0, n);
        }
    }

    /// <summary>LCase(text): lower case; Null stays Null.</summary>
    [SqliteFunction(Name = "LCase", Arguments = 1, FuncType = FunctionType.Scalar)]
    private sealed class LCase : SqliteFunction
    {
        public override object Invoke(object[] args) =>
            args[0] is null or DBNull ? DBNull.Value : Convert.ToString(args[0], System.Globalization.CultureInfo.InvariantCulture)!.ToLowerInvariant();
    }

    /// <summary>Switch(condition1, value1, ...): the value of the first true condition, else Null.</summary>
    [SqliteFunction(Name = "Switch", Arguments = -1, FuncType = FunctionType.Scalar)]
    private sealed class Switch : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] is not (null or DBNull) && Convert.ToDouble(args[i], System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    return args[i + 1] ?? DBNull.Value;
                }
            }

            return DBNull.Value;
        }
    }

    /// <summary>First(x): the aggregate's value of the first row of the group.</summary>
    [SqliteFunction(Name = "First", Arguments = 1, FuncType = FunctionType.Aggregate)]
    private sealed class First : SqliteFunction
    {
        public override void Step(object[] args, int stepNumber, ref object contextData)
        {
            if (stepNumber == 1)
            {
                contextData = args[0] ?? DBNull.Value;
            }
        }

        public override object Final(object contextData) => contextData ?? DBNull.Value;
    }
}
