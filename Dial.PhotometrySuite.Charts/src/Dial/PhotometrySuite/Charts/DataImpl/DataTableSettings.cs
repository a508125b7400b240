using Dial.PhotometrySuite.Charts.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// What the table charts share: cell, header and footer sizes. Zero means "not set": the table
/// charts measure them from their texts.
/// </summary>
public abstract class DataTableSettings : Settings, IDataTableSettings
{
    protected DataTableSettings(int width, int height) : base(width, height)
    {
    }

    protected DataTableSettings(IDataTableSettings other) : base(other)
    {
        CellWidth = other.CellWidth;
        CellHeight = other.CellHeight;
        HeaderHeight = other.HeaderHeight;
        FooterHeight = other.FooterHeight;
        RemainderWidth = other.RemainderWidth;
        RemainderHeight = other.RemainderHeight;
    }

    public int CellWidth { get; set; }
    public int CellHeight { get; set; }
    public int HeaderHeight { get; set; }
    public int FooterHeight { get; set; }
    public int RemainderWidth { get; set; }
    public int RemainderHeight { get; set; }
}
