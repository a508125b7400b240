/*
 * Settings for the view chart of a luminaire arrangement. They choose the view and unit system,
 * hold header and axis texts, and carry flags for room, spacing, labels, boundaries, mounting
 * points, indices and workplane. They also give pen and brush colours and widths for each part, a
 * scale factor per rank and the alignments.
 */
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IViewSettings : ISettings
{
    /// <summary>
    /// Chooses top, side or front view; the upper case names are aliases.
    /// </summary>
    ViewType View { get; set; }
    SystemOfUnits SystemOfUnits { get; set; }

    string HeaderText { get; set; }
    string HorizontalAxisText { get; set; }
    string VerticalAxisText { get; set; }

    bool DrawRoomDimensions { get; set; }
    bool DrawSpacingDimensions { get; set; }
    bool DrawBorderForArrangement { get; set; }
    bool DrawAxisDescription { get; set; }
    int DefaultDimensionLabelWidth { get; set; }
    bool DrawBorderForLabels { get; set; }
    bool DrawBoundariesForDimensions { get; set; }
    bool DrawMountingPoints { get; set; }
    bool DrawLuminaireIndices { get; set; }
    bool DrawWorkplane { get; set; }

    DialColorWrapper MountingPointColor { get; set; }

    DialColorWrapper RoomBrushColor { get; set; }
    double RoomPenWidth { get; set; }
    DialColorWrapper RoomPenColor { get; set; }

    double LuminairePenWidth { get; set; }
    DialColorWrapper LuminairePenColor { get; set; }

    double DimensionPenWidth { get; set; }
    double BoundaryPenWidth { get; set; }
    DialColorWrapper DimensionPenColor { get; set; }

    double WorkplanePenWidth { get; set; }
    DialColorWrapper WorkplanePenColor { get; set; }

    double ArrangementBorderPenWidth { get; set; }
    DialColorWrapper ArrangementBorderPenColor { get; set; }
    DialColorWrapper ArrangementBrushColor { get; set; }

    int ScaleFactorPerRank { get; set; }
    /// <summary>
    /// Vertical alignment is Top or Center, and horizontal is Left, Center or Right, each with an
    /// upper case alias.
    /// </summary>
    VerticalAlignment VerticalAlignment { get; set; }
    HorizontalAlignment HorizontalAlignment { get; set; }
}
