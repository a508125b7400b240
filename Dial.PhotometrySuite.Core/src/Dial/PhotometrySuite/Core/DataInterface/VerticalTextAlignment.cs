namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// Vertical alignment of a text in a table cell.
/// </summary>
public enum VerticalTextAlignment
{
    Center = 0,
    Top = 1,
    Bottom = 2
}
