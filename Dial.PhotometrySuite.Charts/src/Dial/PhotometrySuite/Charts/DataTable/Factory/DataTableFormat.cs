namespace Dial.PhotometrySuite.Charts.DataTable.Factory;

/// <summary>
/// The form in which DataTableFactory hands back a table of chart values.
/// </summary>
public enum DataTableFormat
{
    /// <summary>
    /// A System.Data.DataTable: one row per row key, a first text column with the row key and one
    /// double column per column key.
    /// </summary>
    DataTable,

    /// <summary>
    /// A string of comma-separated lines: a header line with the column keys, then one line per row
    /// key, values in the invariant culture.
    /// </summary>
    Csv
}
