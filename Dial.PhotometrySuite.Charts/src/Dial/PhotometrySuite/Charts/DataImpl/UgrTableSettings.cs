using Dial.PhotometrySuite.Analytics.DataInterface;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// UGR table after CIE 117 on 800 x 700 px: the standard reflectances (Reflections null), the
/// spacing-to-height ratio 0.25 and one text style per part of the table.
/// </summary>
public class UgrTableSettings : Settings, IUgrTableSettings
{
    public UgrTableSettings() : base(800, 700)
    {
    }

    /// <summary>
    /// Value and text members are assigned directly, Reflections is cloned and every text style
    /// goes through Copy.
    /// </summary>
    public UgrTableSettings(IUgrTableSettings other) : base(other)
    {
        OtherFlux = other.OtherFlux;
        // Clone of a double[,] copies every value, so the two grids are independent. A null grid
        // stays null and selects the standard reflectances.
        Reflections = (double[,])other.Reflections?.Clone();
        TextForWalls = other.TextForWalls;
        TextForCeiling = other.TextForCeiling;
        TextForFloor = other.TextForFloor;
        TextForCorrectionSummand = other.TextForCorrectionSummand;
        TextForCrosswiseColumn = other.TextForCrosswiseColumn;
        TextForEndwiseColumn = other.TextForEndwiseColumn;
        TextForHeader = other.TextForHeader;
        TextForSubHeader = other.TextForSubHeader;
        TextForRoomSizeColumn = other.TextForRoomSizeColumn;
        TextForStandardTable = other.TextForStandardTable;
        TextForVariationOfPosition = other.TextForVariationOfPosition;
        TextForFooter = other.TextForFooter;
        SpaceToHeightRatio = other.SpaceToHeightRatio;
        UgrStandard = other.UgrStandard;
        TableHeader = Copy(other.TableHeader);
        ReflectionRowHeader = Copy(other.ReflectionRowHeader);
        ReflectionValues = Copy(other.ReflectionValues);
        Default = Copy(other.Default);
        UgrValuesColumnHeader = Copy(other.UgrValuesColumnHeader);
        UgrValuesRowHeader = Copy(other.UgrValuesRowHeader);
        TableFooter = Copy(other.TableFooter);
        VariationOfObserverPosition = Copy(other.VariationOfObserverPosition);
        StandardTableAndCorrectionSummand = Copy(other.StandardTableAndCorrectionSummand);
    }

    public double OtherFlux { get; set; }
    /// <summary>
    /// When not null, the grid replaces the standard reflectances.
    /// </summary>
    public double[,] Reflections { get; set; }
    public string TextForWalls { get; set; } = "Walls";
    public string TextForCeiling { get; set; } = "Ceiling";
    public string TextForFloor { get; set; } = "Working plane";
    public string TextForCorrectionSummand { get; set; } = "Correction summand";
    public string TextForCrosswiseColumn { get; set; } = "Viewed crosswise";
    public string TextForEndwiseColumn { get; set; } = "Viewed endwise";
    public string TextForHeader { get; set; } = "UGR table (CIE 117)";
    public string TextForSubHeader { get; set; } = "Reflectances [%]";
    public string TextForRoomSizeColumn { get; set; } = "Room size";
    public string TextForStandardTable { get; set; } = "Standard table";
    public string TextForVariationOfPosition { get; set; } = "Variation of the observer position";
    /// <summary>
    /// Holds the composite-format placeholder {0}. Under string.Format, a literal brace must be
    /// doubled, or FormatException is thrown.
    /// </summary>
    public string TextForFooter { get; set; } = "Tabulated for a luminous flux of {0}";
    public UgrShr SpaceToHeightRatio { get; set; } = UgrShr.HeightAndSpace;
    public UgrStandard UgrStandard { get; set; } = UgrStandard.Cie117;

    /// <summary>
    /// Only the table header and footer go without cell frames. Every other part of the table is
    /// framed.
    /// </summary>
    public TextStyle TableHeader { get; set; } = Style(14, FontWeight.Bold, TextAlignment.Left, BoxOrigin.LeftTop, DrawCellFrame.None);
    public TextStyle ReflectionRowHeader { get; set; } = Style(10, FontWeight.Normal, TextAlignment.Left, BoxOrigin.LeftTop, DrawCellFrame.All);
    public TextStyle ReflectionValues { get; set; } = Style(10, FontWeight.Normal, TextAlignment.Center, BoxOrigin.LeftTop, DrawCellFrame.All);
    public TextStyle Default { get; set; } = Style(10, FontWeight.Normal, TextAlignment.Center, BoxOrigin.LeftTop, DrawCellFrame.All);
    public TextStyle UgrValuesColumnHeader { get; set; } = Style(10, FontWeight.Bold, TextAlignment.Center, BoxOrigin.LeftTop, DrawCellFrame.All);
    public TextStyle UgrValuesRowHeader { get; set; } = Style(10, FontWeight.Bold, TextAlignment.Center, BoxOrigin.LeftTop, DrawCellFrame.All);
    public TextStyle TableFooter { get; set; } = Style(10, FontWeight.Normal, TextAlignment.Left, BoxOrigin.LeftTop, DrawCellFrame.None);
    public TextStyle VariationOfObserverPosition { get; set; } = Style(10, FontWeight.Normal, TextAlignment.Center, BoxOrigin.LeftTop, DrawCellFrame.All);
    public TextStyle StandardTableAndCorrectionSummand { get; set; } = Style(10, FontWeight.Normal, TextAlignment.Left, BoxOrigin.LeftTop, DrawCellFrame.All);

    /// <summary>
    /// Each call builds a new TextStyle with padding 2, 1, 2, 1, so no two parts of the table share
    /// a style instance.
    /// </summary>
    private static TextStyle Style(double size, FontWeight weight, TextAlignment alignment, BoxOrigin origin, DrawCellFrame frame) => new()
    {
        FontSize = size,
        FontWeight = weight,
        TextAlignment = alignment,
        BoxOrigin = origin,
        DrawCellFrame = frame,
        Padding = new Padding(2, 1, 2, 1)
    };
}
