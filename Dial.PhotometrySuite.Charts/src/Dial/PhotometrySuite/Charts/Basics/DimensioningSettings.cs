using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Charts.Basics;

/// <summary>
///     Container for dimensioning settings with several constructors for various cases.
/// </summary>
internal class DimensioningSettings
{
    /// <summary>
    ///     Dimensioning for normal charts without luminance fill.
    /// </summary>
    public DimensioningSettings(TextStyle style, CommonUnits commonUnits)
    {
        // Defaults give an offset of 1 * 10 = 10 px, a 60 px label box, and no border or boundary
        // marks. P1, P2, LabelContent and both pens are left unset and must be assigned before
        // drawing.
        Rank = 1;
        LabelWidth = 60;
        TextStyle = style;
        DrawBorder = false;
        DrawBoundaries = false;
        PixelScalePerRank = 10;
        CommonUnits = commonUnits;
    }

    /// <summary>
    ///     Distance distance in a value of preferred units. Is only used for labeling.
    /// </summary>
    public int Rank { get; set; }

    /// <summary>
    ///     Number of pixel per unit interval (values of Rank).
    /// </summary>
    public int PixelScalePerRank { get; set; }

    /// <summary>
    ///     Starting point of the distance or the reference pixel realising the reference height or and abcissa value respectively.
    /// </summary>
    public Point2D P1 { get; set; }

    /// <summary>
    ///     Ending point of the distance.
    /// </summary>
    public Point2D P2 { get; set; }

    /// <summary>
    ///     Width of the label content box in pixels.
    /// </summary>
    public int LabelWidth { get; set; }

    /// <summary>
    ///     Content of the text to be displayed.
    /// </summary>
    public double LabelContent { get; set; }

    /// <summary>
    ///     Whether to draw a border around the value text.
    /// </summary>
    public bool DrawBorder { get; set; }

    /// <summary>
    ///     Whether to draw lines to mark the measurement points.
    /// </summary>
    public bool DrawBoundaries { get; set; }

    /// <summary>
    /// Style handed to the text drawing call for the value label.
    /// </summary>
    public TextStyle TextStyle { get; set; }

    /// <summary>
    ///     Common units of the <see cref="LabelContent" />.
    /// </summary>
    public CommonUnits CommonUnits { get; set; }

    /// <summary>
    ///     Offset distance between <see cref="P1" /> or <see cref="P2" /> and any reference distance.
    ///     Is dependent on the <see cref="Rank" />.
    /// </summary>
    public int OffsetToReferenceLineInPx => Rank * PixelScalePerRank;

    /// <summary>
    ///     The pen that is used to draw the boundary lines.
    /// </summary>
    public IStrokeStyle BoundaryPen { get; set; }

    /// <summary>
    ///     The pen that is used to draw the dimensioning lines.
    /// </summary>
    public IStrokeStyle DimensionsPen { get; set; }
}
