using Landeno.PhotometrySuite.Core.DataInterface;

namespace Landeno.PhotometrySuite.Charts.DataInterface;

public interface IViewSettings : ISettings
{
    /// <summary>
    /// View selects top, side or front; the horizontal and vertical axis texts label that
    /// projection.
    /// </summary>
    ViewType View { get; set; }
    SystemOfUnits SystemOfUnits { get; set; }

    string HeaderText { get; set; }
    string HorizontalAxisText { get; set; }
    string VerticalAxisText { get; set; }

    /// <summary>
    /// The Draw flags switch each overlay on or off on its own; the pen settings below belong to
    /// them.
    /// </summary>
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

    LandenoColorWrapper MountingPointColor { get; set; }

    LandenoColorWrapper RoomBrushColor { get; set; }
    double RoomPenWidth { get; set; }
    LandenoColorWrapper RoomPenColor { get; set; }

    double LuminairePenWidth { get; set; }
    LandenoColorWrapper LuminairePenColor { get; set; }

    double DimensionPenWidth { get; set; }
    double BoundaryPenWidth { get; set; }
    LandenoColorWrapper DimensionPenColor { get; set; }

    double WorkplanePenWidth { get; set; }
    LandenoColorWrapper WorkplanePenColor { get; set; }

    double ArrangementBorderPenWidth { get; set; }
    LandenoColorWrapper ArrangementBorderPenColor { get; set; }
    LandenoColorWrapper ArrangementBrushColor { get; set; }

    /// <summary>
    /// ScaleFactorPerRank is an integer step size for scaling.
    /// </summary>
    int ScaleFactorPerRank { get; set; }
    VerticalAlignment VerticalAlignment { get; set; }
    HorizontalAlignment HorizontalAlignment { get; set; }
}
