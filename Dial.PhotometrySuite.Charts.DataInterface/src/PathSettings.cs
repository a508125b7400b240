/*
 * Describes how one light distribution plane is drawn: its angle, pen width, path and fill
 * colours, dash pattern and line type.
 */
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public struct PathSettings
{
    /// <summary>
    /// The optional arguments default to a DashStyle of 0 solid and 0 gap and to a solid line.
    /// </summary>
    public PathSettings(double angle, double width, DialColorWrapper pathColor, DialColorWrapper fillColor,
                         DashStyle dashStyle = default, LineType lineType = LineType.Solid)
    {
        Angle     = angle;
        Width     = width;
        PathColor = pathColor;
        FillColor = fillColor;
        DashStyle = dashStyle;
        LineType  = lineType;
    }

    public double               Angle     { get; set; }
    public double               Width     { get; set; }
    public DialColorWrapper     PathColor { get; set; }
    public DialColorWrapper     FillColor { get; set; }
    public DashStyle            DashStyle { get; set; }
    public LineType             LineType  { get; set; }

    public override string ToString()
    {
        // Prints only angle, path colour and line type; width, fill and dash pattern are left out.
        return $"{Angle} -> {PathColor} {LineType}";
    }
}
