using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// Top view of a room on 800 x 600 px in metres, with room and spacing dimensions, the
/// arrangement border, mounting points, luminaire numbers and the workplane, centred on the canvas.
/// </summary>
public class ViewSettings : Settings, IViewSettings
{
    /// <summary>
    /// The 800 x 600 canvas is set here. Every other default comes from the property initialisers
    /// below.
    /// </summary>
    public ViewSettings() : base(800, 600)
    {
    }

    /// <summary>
    /// The base copies the Settings part. Each IViewSettings property must also be assigned here,
    /// or a copy silently gets that property's default instead of the source value.
    /// </summary>
    public ViewSettings(IViewSettings other) : base(other)
    {
        View = other.View;
        SystemOfUnits = other.SystemOfUnits;
        HeaderText = other.HeaderText;
        HorizontalAxisText = other.HorizontalAxisText;
        VerticalAxisText = other.VerticalAxisText;
        DrawRoomDimensions = other.DrawRoomDimensions;
        DrawSpacingDimensions = other.DrawSpacingDimensions;
        DrawBorderForArrangement = other.DrawBorderForArrangement;
        DrawAxisDescription = other.DrawAxisDescription;
        DefaultDimensionLabelWidth = other.DefaultDimensionLabelWidth;
        DrawBorderForLabels = other.DrawBorderForLabels;
        DrawBoundariesForDimensions = other.DrawBoundariesForDimensions;
        DrawMountingPoints = other.DrawMountingPoints;
        DrawLuminaireIndices = other.DrawLuminaireIndices;
        DrawWorkplane = other.DrawWorkplane;
        MountingPointColor = other.MountingPointColor;
        RoomBrushColor = other.RoomBrushColor;
        RoomPenWidth = other.RoomPenWidth;
        RoomPenColor = other.RoomPenColor;
        LuminairePenWidth = other.LuminairePenWidth;
        LuminairePenColor = other.LuminairePenColor;
        DimensionPenWidth = other.DimensionPenWidth;
        BoundaryPenWidth = other.BoundaryPenWidth;
        DimensionPenColor = other.DimensionPenColor;
        WorkplanePenWidth = other.WorkplanePenWidth;
        WorkplanePenColor = other.WorkplanePenColor;
        ArrangementBorderPenWidth = other.ArrangementBorderPenWidth;
        ArrangementBorderPenColor = other.ArrangementBorderPenColor;
        ArrangementBrushColor = other.ArrangementBrushColor;
        ScaleFactorPerRank = other.ScaleFactorPerRank;
        VerticalAlignment = other.VerticalAlignment;
        HorizontalAlignment = other.HorizontalAlignment;
    }

    public ViewType View { get; set; } = ViewType.Top;
    public SystemOfUnits SystemOfUnits { get; set; } = SystemOfUnits.SI;
    public string HeaderText { get; set; } = string.Empty;
    public string HorizontalAxisText { get; set; } = "x";
    public string VerticalAxisText { get; set; } = "y";
    public bool DrawRoomDimensions { get; set; } = true;
    public bool DrawSpacingDimensions { get; set; } = true;
    public bool DrawBorderForArrangement { get; set; } = true;
    public bool DrawAxisDescription { get; set; } = true;
    public int DefaultDimensionLabelWidth { get; set; } = 40;
    /// <summary>
    /// This is the only drawing flag that is off by default.
    /// </summary>
    public bool DrawBorderForLabels { get; set; }
    public bool DrawBoundariesForDimensions { get; set; } = true;
    public bool DrawMountingPoints { get; set; } = true;
    public bool DrawLuminaireIndices { get; set; } = true;
    public bool DrawWorkplane { get; set; } = true;
    public DialColorWrapper MountingPointColor { get; set; } = DialColors.Red;
    /// <summary>
    /// A light grey room fill, with 245 for each of R, G and B.
    /// </summary>
    public DialColorWrapper RoomBrushColor { get; set; } = new(245, 245, 245);
    public double RoomPenWidth { get; set; } = 2;
    public DialColorWrapper RoomPenColor { get; set; } = DialColors.Black;
    public double LuminairePenWidth { get; set; } = 1;
    public DialColorWrapper LuminairePenColor { get; set; } = DialColors.Blue;
    public double DimensionPenWidth { get; set; } = 1;
    public double BoundaryPenWidth { get; set; } = 0.5;
    public DialColorWrapper DimensionPenColor { get; set; } = DialColors.Black;
    public double WorkplanePenWidth { get; set; } = 1;
    public DialColorWrapper WorkplanePenColor { get; set; } = DialColors.Gray;
    public double ArrangementBorderPenWidth { get; set; } = 1;
    public DialColorWrapper ArrangementBorderPenColor { get; set; } = DialColors.Orange;
    /// <summary>
    /// The arrangement gets an orange outline but no visible fill.
    /// </summary>
    public DialColorWrapper ArrangementBrushColor { get; set; } = DialColors.Transparent;
    public int ScaleFactorPerRank { get; set; } = 12;
    public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Center;
    public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Center;
}
