// Stands in for the Jet/ACE SQL engine behind System.Data.OleDb: rewrites the Jet dialect that the
// project's SQL uses into SQLite's, leaving everything else as written.
using System.Text;

namespace OleDb.Sqlite;

/// <summary>
/// Jet SQL to SQLite SQL. Rules:
/// - a bracketed name ending in a colon, "[Name:]", and a "?" are parameters; Jet binds the
///   distinct parameter names in order of first appearance to the supplied values by position
///   ("?" counts once per occurrence); they become @p0, @p1 ...;
/// - a bracketed name without colon that names no column of the tables in the statement but a
///   supplied parameter is a parameter too (Jet takes any unknown name for one), unless it
///   follows AS;
/// - "..." is a string literal, as ' ... ';
/// - SELECT [DISTINCT] TOP n: LIMIT n at the end of that SELECT; DISTINCTROW: DISTINCT;
/// - &amp; concatenates: ||; True/False: -1/0; @@IDENTITY: last_insert_rowid();
/// - DELETE * FROM / DELETE t.* FROM: DELETE FROM;
/// - MSysObjects: the user tables (Type 1, Flags 0) from sqlite_master;
/// - UPDATE T SET T.A = ...: the target columns lose their table; UPDATE T INNER JOIN U ON c SET
///   ...: UPDATE T SET ... FROM U WHERE c.
/// LCase, Switch and First are SQLite functions registered by <see cref="JetFunctions"/>, Left( too under
/// another name (LEFT is a keyword of SQLite's); IIf is SQLite's own iif.
/// </summary>
public static class JetSql
{
    private const string MSysObjects =
        "(SELECT name AS Name, 1 AS Type, 0 AS Flags FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite\\_%' ESCAPE '\\')";

    /// <summary>
    /// Translates one Jet statement. <paramref name="parameterNames"/> are the names of the supplied
    /// parameters (for the unknown-name rule), <paramref name="isColumn"/> tells whether a name is a
    /// column of a table in the statement. Returns the SQLite text; <paramref name="parameterCount"/> is the
    /// number of @p parameters it uses.
    /// </summary>
    public static string Translate(string sql, IReadOnlyList<string> parameterNames, Func<string, bool> isColumn,
                                   out int parameterCount)
    {
        var output = new StringBuilder(sql.Length + 16);
        var placeholders = new List<string>();
        var limits = new Dictionary<int, string>();
        var normalizedParameters = new HashSet<string>(parameterNames.Select(Normalize), StringComparer.OrdinalIgnoreCase);
        var depth = 0;
        var afterSelect = false;
        var i = 0;

        while (i < sql.Length)
        {
            var c = sql[i];
            if (c == '\'')
            {
                var end = EndOfQuoted(sql, i, '\'');
                output.Append(sql, i, end - i);
                i = end;
                afterSelect = false;
            }
            else if (c == '"')
            {
                var end = EndOfQuoted(sql, i, '"');
                var content = sql.Substring(i + 1, Math.Max(0, end - i - 2)).Replace("\"\"", "\"");
                output.Append('\'').Append(content.Replace("'", "''")).Append('\'');
                i = end;
                afterSelect = false;
            }
            else if (c == '`')
            {
                var end = sql.IndexOf('`', i + 1);
                end = end < 0 ? sql.Length : end + 1;
                output.Append(sql, i, end - i);
                i = end;
                afterSelect = false;
            }
            else if (c == '[')
            {
                var end = sql.IndexOf(']', i + 1);
                end = end < 0 ? sql.Length : end + 1;
                var name = sql.Substring(i + 1, Math.Max(0, end - i - 2));
                var qualified = PreviousSignificant(sql, i) == '.' || NextSignificant(sql, end) == '.';
                if (name.EndsWith(":", StringComparison.Ordinal) ||
                    (!qualified && !FollowsAs(sql, i) && normalizedParameters.Contains(Normalize(name)) && !isColumn(name)))
                {
                    output.Append(Placeholder(placeholders, Normalize(name)));
                    if (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_'))
                    {
                        // "[Name:]WHERE" is two tokens in Jet; "@p0WHERE" would be one.
                        output.Append(' ');
                    }
                }
                else
                {
                    output.Append(sql, i, end - i);
                }

                i = end;
                afterSelect = false;
            }
            else if (c == '?')
            {
                output.Append(Placeholder(placeholders, null));
                i++;
            }
            else if (c == '&')
            {
                output.Append("||");
                i++;
            }
            else if (c == '(')
            {
                depth++;
                output.Append(c);
                i++;
                afterSelect = false;
            }
            else if (c == ')')
            {
                AppendLimit(output, limits, depth);
                depth--;
                output.Append(c);
                i++;
            }
            else if (c == ';')
            {
                AppendLimit(output, limits, depth);
                output.Append(c);
                i++;
            }
            else if (char.IsLetter(c) || c == '_' || c == '@')
            {
                var start = i;
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '$'))
                {
                    i++;
                }

                var word = sql.Substring(start, i - start);
                var upper = word.ToUpperInvariant();
                var qualified = PreviousSignificant(sql, start) == '.' || NextSignificant(sql, i) == '.';
                if (qualified)
                {
                    output.Append(word);
                    afterSelect = false;
                    continue;
                }

                switch (upper)
                {
                    case "SELECT":
                        output.Append(word);
                        afterSelect = true;
                        break;
                    case "DISTINCT":
                    case "ALL":
                        output.Append(word);
                        break;
                    case "DISTINCTROW":
                        output.Append("DISTINCT");
                        break;
                    case "TOP" when afterSelect:
                        i = SkipTop(sql, i, out var count);
                        limits[depth] = count;
                        afterSelect = false;
                        break;
                    case "TRUE":
                        output.Append("-1");
                        afterSelect = false;
                        break;
                    case "FALSE":
                        output.Append('0');
                        afterSelect = false;
                        break;
                    case "@@IDENTITY":
                        output.Append("last_insert_rowid()");
                        afterSelect = false;
                        break;
                    case "MSYSOBJECTS":
                        output.Append(MSysObjects).Append(" AS MSysObjects");
                        afterSelect = false;
                        break;
                    case "LEFT" when NextSignificant(sql, i) == '(':
                        // LEFT is a keyword of SQLite's (LEFT JOIN): the function goes by another name.
                        output.Append(JetFunctions.LeftName);
                        afterSelect = false;
                        break;
                    case "DELETE":
                        output.Append(word);
                        var fromIndex = SkipDeleteTarget(sql, i);
                        if (fromIndex != i)
                        {
                            output.Append(' ');
                            i = fromIndex;
                        }

                        afterSelect = false;
                        break;
                    default:
                        output.Append(word);
                        afterSelect = false;
                        break;
                }
            }
            else if (char.IsDigit(c))
            {
                var start = i;
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.'))
                {
                    i++;
                }

                output.Append(sql, start, i - start);
                afterSelect = false;
            }
            else
            {
                output.Append(c);
                i++;
            }
        }

        AppendLimit(output, limits, depth);
        parameterCount = placeholders.Count;
        return UnqualifySetTargets(UpdateWithJoin(output.ToString()));
    }

    private static readonly System.Text.RegularExpressions.Regex UpdateSet = new(
        @"^(\s*UPDATE\s+(\[[^\]]+\]|[A-Za-z_][A-Za-z0-9_]*)\s+SET\s)(.*?)(\sWHERE\s.*)?$",
        System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

    /// <summary>
    /// "UPDATE T SET T.A = ..." is Jet; SQLite takes the target column unqualified (a qualified
    /// name on the right-hand side is fine).
    /// </summary>
    private static string UnqualifySetTargets(string sql)
    {
        var m = UpdateSet.Match(sql);
        if (!m.Success)
        {
            return sql;
        }

        return m.Groups[1].Value + UnqualifyTargets(m.Groups[3].Value, m.Groups[2].Value) + m.Groups[4].Value;
    }

    private static string UnqualifyTargets(string assignments, string table)
    {
        var name = System.Text.RegularExpressions.Regex.Escape(table.Trim('[', ']'));
        return System.Text.RegularExpressions.Regex.Replace(
            assignments, @"(^|,)(\s*)(\[" + name + @"\]|" + name + @")\.(?=\s*(\[[^\]]+\]|[A-Za-z_][A-Za-z0-9_]*)\s*=)", "$1$2",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }

    private static readonly System.Text.RegularExpressions.Regex UpdateJoin = new(
        @"^(\s*UPDATE\s+)(\[[^\]]+\]|[A-Za-z_][A-Za-z0-9_]*)(?:\s+AS\s+([A-Za-z_][A-Za-z0-9_]*))?\s+INNER\s+JOIN\s+(.+?)\s+ON\s+(.+?)\s+SET\s+(.+?)(?:\s+WHERE\s+(.+?))?\s*(;?)\s*$",
        System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

    /// <summary>
    /// "UPDATE A [AS a] INNER JOIN B ON c SET a.X = B.Y WHERE w" is Jet; SQLite (3.33 on) writes
    /// it "UPDATE A [AS a] SET X = B.Y FROM B WHERE (c) AND (w)".
    /// </summary>
    private static string UpdateWithJoin(string sql)
    {
        var m = UpdateJoin.Match(sql);
        if (!m.Success)
        {
            return sql;
        }

        var target = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[2].Value;
        var alias = m.Groups[3].Success ? " AS " + m.Groups[3].Value : string.Empty;
        var where = m.Groups[7].Success ? $"({m.Groups[5].Value}) AND ({m.Groups[7].Value})" : m.Groups[5].Value;
        return $"{m.Groups[1].Value}{m.Groups[2].Value}{alias} SET {UnqualifyTargets(m.Groups[6].Value, target)} FROM {m.Groups[4].Value} WHERE {where}{m.Groups[8].Value}";
    }

    /// <summary>A parameter or placeholder name without brackets, colon and @.</summary>
    public static string Normalize(string name)
    {
        var n = name.Trim();
        if (n.StartsWith("[", StringComparison.Ordinal) && n.EndsWith("]", StringComparison.Ordinal))
        {
            n = n.Substring(1, n.Length - 2);
        }

        return n.TrimStart('@').TrimEnd(':').Trim();
    }

    private static string Placeholder(List<string> placeholders, string? name)
    {
        var index = name is null ? -1 : placeholders.FindIndex(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
        {
            // "?" markers get a name no bracketed placeholder can have, so each stays its own.
            placeholders.Add(name ?? "?" + placeholders.Count);
            index = placeholders.Count - 1;
        }

        return "@p" + index;
    }

    private static void AppendLimit(StringBuilder output, Dictionary<int, string> limits, int depth)
    {
        if (limits.TryGetValue(depth, out var count))
        {
            while (output.Length > 0 && char.IsWhiteSpace(output[output.Length - 1]))
            {
                output.Length--;
            }

            output.Append(" LIMIT ").Append(count);
            limits.Remove(depth);
        }
    }

    private static int SkipTop(string sql, int i, out string count)
    {
        while (i < sql.Length && char.IsWhiteSpace(sql[i]))
        {
            i++;
        }

        var start = i;
        while (i < sql.Length && char.IsDigit(sql[i]))
        {
            i++;
        }

        count = sql.Substring(start, i - start);
        if (count.Length == 0)
        {
            throw new OleDbReplacementException("Syntax error: TOP needs a number.");
        }

        var rest = i;
        while (rest < sql.Length && char.IsWhiteSpace(sql[rest]))
        {
            rest++;
        }

        if (string.Compare(sql, rest, "PERCENT", 0, 7, StringComparison.OrdinalIgnoreCase) == 0)
        {
            throw new OleDbReplacementException("TOP n PERCENT is not supported by the SQLite replacement.");
        }

        return i;
    }

    /// <summary>Drops the "*" or "table.*" that Jet allows between DELETE and FROM.</summary>
    private static int SkipDeleteTarget(string sql, int i)
    {
        var j = i;
        while (j < sql.Length && char.IsWhiteSpace(sql[j]))
        {
            j++;
        }

        var from = sql.IndexOf("FROM", j, StringComparison.OrdinalIgnoreCase);
        if (from > j)
        {
            var target = sql.Substring(j, from - j).Trim();
            if (target == "*" || target.EndsWith(".*", StringComparison.Ordinal))
            {
                return from;
            }
        }

        return i;
    }

    private static int EndOfQuoted(string sql, int start, char quote)
    {
        var i = start + 1;
        while (i < sql.Length)
        {
            if (sql[i] == quote)
            {
                if (i + 1 < sql.Length && sql[i + 1] == quote)
                {
                    i += 2;
                    continue;
                }

                return i + 1;
            }

            i++;
        }

        return sql.Length;
    }

    /// <summary>Whether the word before <paramref name="index"/> is AS: "AS [Name]" names a column.</summary>
    private static bool FollowsAs(string sql, int index)
    {
        var end = index;
        while (end > 0 && char.IsWhiteSpace(sql[end - 1]))
        {
            end--;
        }

        return end >= 2 && string.Compare(sql, end - 2, "AS", 0, 2, StringComparison.OrdinalIgnoreCase) == 0 &&
               (end == 2 || !(char.IsLetterOrDigit(sql[end - 3]) || sql[end - 3] == '_'));
    }

    private static char PreviousSignificant(string sql, int index)
    {
        for (var i = index - 1; i >= 0; i--)
        {
            if (!char.IsWhiteSpace(sql[i]))
            {
                return sql[i];
            }
        }

        return '\0';
    }

    private static char NextSignificant(string sql, int index)
    {
        for (var i = index; i < sql.Length; i++)
        {
            if (!char.IsWhiteSpace(sql[i]))
            {
                return sql[i];
            }
        }

        return '\0';
    }
}
