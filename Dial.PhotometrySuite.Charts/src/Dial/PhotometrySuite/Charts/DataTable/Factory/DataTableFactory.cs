using System.Globalization;
using System.Text;

namespace Dial.PhotometrySuite.Charts.DataTable.Factory;

/// <summary>
/// Turns row-keyed chart values into a table of the chosen format. The rows keep the order of the
/// outer dictionary; the columns are the inner keys in the order they first appear.
/// </summary>
public class DataTableFactory
{
    public DataTableFactory(DataTableFormat format)
    {
        Format = format;
    }

    public DataTableFormat Format { get; }

    /// <summary>
    /// rows maps a row key (e.g. "G30") to its values by column key (e.g. "C0"). A value missing in
    /// a row stays empty (DBNull in a DataTable, nothing between the commas in CSV).
    /// </summary>
    public object CreateDataTable(Dictionary<string, Dictionary<string, double>> rows)
    {
        var columns = rows.Values.SelectMany(r => r.Keys).Distinct().ToList();
        return Format == DataTableFormat.Csv ? CreateCsv(rows, columns) : CreateTable(rows, columns);
    }

    private static System.Data.DataTable CreateTable(Dictionary<string, Dictionary<string, double>> rows, List<string> columns)
    {
        var table = new System.Data.DataTable { Locale = CultureInfo.InvariantCulture };
        table.Columns.Add(string.Empty, typeof(string));
        foreach (var column in columns)
            table.Columns.Add(column, typeof(double));

        foreach (var row in rows)
        {
            var tableRow = table.NewRow();
            tableRow[0] = row.Key;
            foreach (var value in row.Value)
                tableRow[value.Key] = value.Value;
            table.Rows.Add(tableRow);
        }

        return table;
    }

    private static string CreateCsv(Dictionary<string, Dictionary<string, double>> rows, List<string> columns)
    {
        var text = new StringBuilder();
        text.AppendLine(string.Join(",", new[] { string.Empty }.Concat(columns)));
        foreach (var row in rows)
        {
            var cells = columns.Select(c => row.Value.TryGetValue(c, out var v) ? v.ToString("R", CultureInfo.InvariantCulture) : string.Empty);
            text.AppendLine(string.Join(",", new[] { row.Key }.Concat(cells)));
        }

        return text.ToString();
    }
}
