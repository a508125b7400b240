/*
 * Settings of the intensity table. Holds the texts of the header, subheader, footer and origin
 * cell, the representation, the C and gamma counts and steps, and five text styles. Four of the
 * styles come from the Cell factory and differ only in weight, background, prefix and suffix. The
 * copy constructor takes each value from the interface and passes the styles through
 * Settings.Copy.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// Intensity table on 900 x 700 px: absolute intensities every 30° in C and every 10° in gamma;
/// the cells are fitted into the canvas.
/// </summary>
public class LightDistributionDataTableSettings : DataTableSettings, ILightDistributionDataTableSettings
{
    public LightDistributionDataTableSettings() : base(900, 700)
    {
    }

    public LightDistributionDataTableSettings(ILightDistributionDataTableSettings other) : base(other)
    {
        TextForHeader = other.TextForHeader;
        TextForSubHeader = other.TextForSubHeader;
        TextForFooter = other.TextForFooter;
        OriginCellContent = other.OriginCellContent;
        OtherFlux = other.OtherFlux;
        LightDistributionRepresentation = other.LightDistributionRepresentation;
        CCount = other.CCount;
        GCount = other.GCount;
        CIncrement = other.CIncrement;
        GIncrement = other.GIncrement;
        ColumnHeader = Copy(other.ColumnHeader);
        RowHeader = Copy(other.RowHeader);
        EvenRows = Copy(other.EvenRows);
        UnevenRows = Copy(other.UnevenRows);
        HeaderSubHeaderAndFooter = Copy(other.HeaderSubHeaderAndFooter);
    }

    public string TextForHeader { get; set; } = "Luminous intensity [cd]";
    public string TextForSubHeader { get; set; } = "C planes (columns) over gamma angles (rows)";
    public string TextForFooter { get; set; } = string.Empty;
    /// <summary>
    /// The escaped backslash gives the single character, so the text is "γ \ C".
    /// </summary>
    public string OriginCellContent { get; set; } = "γ \\ C";
    public double OtherFlux { get; set; }
    public LightDistributionRepresentation LightDistributionRepresentation { get; set; } = LightDistributionRepresentation.AbsoluteValues;
    public int CCount { get; set; }
    public int GCount { get; set; }
    public double CIncrement { get; set; } = 30;
    public double GIncrement { get; set; } = 10;

    /// <summary>
    /// Both header styles share the bold weight and the 230 grey background. The row prefix ends in
    /// a space; the column prefix does not.
    /// </summary>
    public TextStyle ColumnHeader { get; set; } = Cell(FontWeight.Bold, new DialColorWrapper(230, 230, 230), "C", "°");
    public TextStyle RowHeader { get; set; } = Cell(FontWeight.Bold, new DialColorWrapper(230, 230, 230), "γ ", "°");
    /// <summary>
    /// Even rows are white and uneven rows a lighter grey of 245. The two styles differ only in
    /// this background, which makes the alternating stripes.
    /// </summary>
    public TextStyle EvenRows { get; set; } = Cell(FontWeight.Normal, DialColors.White, string.Empty, string.Empty);
    public TextStyle UnevenRows { get; set; } = Cell(FontWeight.Normal, new DialColorWrapper(245, 245, 245), string.Empty, string.Empty);

    public TextStyle HeaderSubHeaderAndFooter { get; set; } = new()
    {
        FontSize = 12, FontWeight = FontWeight.Bold, TextAlignment = TextAlignment.Left, BoxOrigin = BoxOrigin.LeftTop,
        Padding = new Padding(4, 2, 4, 2)
    };

    /// <summary>
    /// Each call builds a new TextStyle, so no two styles share an instance. Every cell is 10 pt,
    /// centred, framed on all sides in gray at thickness 1, and shown with zero digits.
    /// </summary>
    private static TextStyle Cell(FontWeight weight, DialColorWrapper background, string prefix, string suffix) => new()
    {
        FontSize = 10,
        FontWeight = weight,
        Background = background,
        TextAlignment = TextAlignment.Center,
        BoxOrigin = BoxOrigin.LeftTop,
        DrawCellFrame = DrawCellFrame.All,
        FrameThickness = 1,
        FrameColor = DialColors.Gray,
        Prefix = prefix,
        Suffix = suffix,
        Digits = new DigitsFormat(0)
    };
}
