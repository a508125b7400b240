/*
 * Draws a dimension on a chart canvas: a line parallel to the span between two points, shifted by
 * a rank-based pixel offset, with a filled arrowhead at each end, a white label box holding the
 * formatted value and unit, and optional boundary lines back to the measured points. Create
 * derives the pens once in the constructor and calls Draw at once. Draw then picks the vertical or
 * horizontal routine, and both routines format the label through GetPrecisionFormat with the unit
 * suffix from UnitConverter.
 */
using System;
using System.Globalization;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.Basics;

/// <summary>
///     Dimension lines that describe a distance on a chart, maybe an insertion distance of a lighting device
///     or the distance over the lighting field in which the luminous intensity has a specific value.
///     It is the responsibility of the creator to have sure that the lines are created
///     for the correct chart and has enough space for writing the text (too long texts overlap the boundaries)
/// </summary>
internal class Dimensioning
{
    private readonly int _arrX = 5;
    /// <summary>
    /// Half the arrowhead's base width across the line, so each base spans four pixels; _arrX is
    /// the head's length along the line.
    /// </summary>
    private readonly int _arrY = 2;
    private readonly IStrokeAndFillStyle _arrowPen;
    private readonly IStrokeAndFillStyle _boundaryPen;
    private readonly IViewport _canvas;
    private readonly GfxFactory _gfx;
    private readonly IStrokeStyle _pen;
    private readonly DimensioningSettings _settings;
    private readonly IStrokeAndFillStyle _textBoundaryPen;
    private readonly string _unitDescriptionText;

    private Dimensioning(Chart chart, DimensioningSettings settings)
    {
        _pen = settings.DimensionsPen;
        _gfx = chart.Gfx;
        _canvas = chart.Canvas;
        _settings = settings;
        _unitDescriptionText = UnitConverter.UnitTypeToDescriptionText(settings.CommonUnits);
        _arrowPen = chart.Gfx.StrokeAndFillStyle(_pen.Width, _pen.StrokeColor, _pen.StrokeColor);
        // Boundary lines take their width from BoundaryPen but their colour from the dimension
        // pen.
        _boundaryPen = chart.Gfx.StrokeAndFillStyle(settings.BoundaryPen.Width, _pen.StrokeColor, _pen.StrokeColor);
        // The label box is always filled white so it can mask the dimension line behind the text;
        // its outline has the dimension colour only when DrawBorder is set, otherwise it is
        // transparent.
        _textBoundaryPen = chart.Gfx.StrokeAndFillStyle(_pen.Width,
            settings.DrawBorder ? _settings.DimensionsPen.StrokeColor : DialColors.Transparent,
            DialColors.White);
    }

    /// <summary>
    /// The instance only carries the derived pens through one Draw call and is not kept.
    /// </summary>
    public static void Create(Chart chart, DimensioningSettings settings)
    {
        Dimensioning dimensioning = new(chart, settings);
        dimensioning.Draw();
    }

    public void Draw()
    {
        TextStyle style = _settings.TextStyle;
        // Equal X coordinates give a vertical dimension and equal Y a horizontal one; if P1 and P2
        // coincide the vertical branch wins, and points that differ in both coordinates draw
        // nothing.
        if (_settings.P1.X - _settings.P2.X == 0)
        {
            DrawVerticalOne(ref style);
        }
        else if (_settings.P1.Y - _settings.P2.Y == 0)
        {
            DrawHorizontalOne(ref style);
        }
    }

    public override string ToString()
    {
        return $"P1{_settings.P1} > P2{_settings.P2}, {_settings.LabelContent:f2} {_unitDescriptionText}";
    }

    private void DrawVerticalOne(ref TextStyle style)
    {
        int penWith = (int)_pen.Width;
        int offset = _settings.OffsetToReferenceLineInPx;
        // The vertical line sits OffsetToReferenceLineInPx to the left of the points, which is 10
        // px with the default rank 1 and 10 px per rank.
        int sp1X = _settings.P1.X - offset;
        int sp1Y = _settings.P1.Y;
        int sp2X = _settings.P2.X - offset;
        int sp2Y = _settings.P2.Y;
        // Arrowheads point inward when P1.Y is less than P2.Y: with pen width 1 and P1.Y 100, the
        // lower tip is at 101 and its base at 106.
        int arrlhy = sp1Y + _arrX + penWith;
        int arrrhy = sp2Y - _arrX - penWith;

        Point2D[] lowerArrow =
        [
            new Point2D(sp1X, sp1Y + penWith),
            new Point2D(sp1X + _arrY, arrlhy),
            new Point2D(sp1X - _arrY, arrlhy)
        ];

        Point2D[] upperArrow = new[]
        {
            new Point2D(sp2X, sp2Y - penWith),
            new Point2D(sp2X + _arrY, arrrhy),
            new Point2D(sp2X - _arrY, arrrhy)
        };

        _canvas.Childrens.Add(_gfx.Line(sp1X, sp1Y, sp2X, sp2Y, _settings.DimensionsPen, null));
        _canvas.Childrens.Add(_gfx.Polygon(lowerArrow, _arrowPen, null));
        _canvas.Childrens.Add(_gfx.Polygon(upperArrow, _arrowPen, null));

        // Half the signed span, integer-divided: from Y 100 to Y 151 the label centre sits at 125.
        int middle = (sp2Y - sp1Y) / 2;
        string num = string.Format(CultureInfo.InvariantCulture, "{0} {1}",
            GetPrecisionFormat(_settings.LabelContent), _unitDescriptionText);
        // The 14 px wide, LabelWidth tall box is centred on the midpoint and added after the line
        // and arrows but before the text, so in insertion order it lies between them.
        _canvas.Childrens.Add(_gfx.Rectangle(sp1X - 7, sp1Y + middle - _settings.LabelWidth / 2, 14, _settings.LabelWidth,
            _textBoundaryPen, null));
        _canvas.Childrens.Add(_gfx.Text(num, sp1X, sp1Y + middle, Math.Abs(sp2Y - sp1Y), style, true, null));
        if (!_settings.DrawBoundaries) return;
        // Boundaries run from the dimension line back to the measured X, since sp2X plus offset
        // equals P2.X.
        _canvas.Childrens.Add(_gfx.Line(sp1X, sp1Y, sp2X + offset, sp1Y, _boundaryPen, null));
        _canvas.Childrens.Add(_gfx.Line(sp1X, sp2Y, sp2X + offset, sp2Y, _boundaryPen, null));
    }

    private void DrawHorizontalOne(ref TextStyle style)
    {
        int penWith = (int)_pen.Width;
        int offset = _settings.OffsetToReferenceLineInPx;
        int sp1X = _settings.P1.X;
        int sp1Y = _settings.P1.Y + offset;
        int sp2X = _settings.P2.X;
        int sp2Y = _settings.P2.Y + offset;

        int arrlhx = sp2X - _arrX - penWith;
        int arrrhx = sp1X + _arrX + penWith;

        Point2D[] rightArrow = new[]
        {
            new Point2D(sp2X - penWith, sp2Y),
            new Point2D(arrlhx, sp2Y - _arrY),
            new Point2D(arrlhx, sp2Y + _arrY)
        };

        // The base uses sp2Y, which equals sp1Y in this branch, so the base is level with the tip.
        Point2D[] leftArrow = new[]
        {
            new Point2D(sp1X + penWith, sp1Y),
            new Point2D(arrrhx, sp2Y - _arrY),
            new Point2D(arrrhx, sp2Y + _arrY)
        };

        _canvas.Childrens.Add(_gfx.Line(sp1X, sp1Y, sp2X, sp2Y, _settings.DimensionsPen, null));
        _canvas.Childrens.Add(_gfx.Polygon(leftArrow, _arrowPen, null));
        _canvas.Childrens.Add(_gfx.Polygon(rightArrow, _arrowPen, null));

        int middle = (sp2X - sp1X) / 2;
        string num = string.Format(CultureInfo.InvariantCulture, "{0} {1}",
            GetPrecisionFormat(_settings.LabelContent), _unitDescriptionText);
        _canvas.Childrens.Add(_gfx.Rectangle(sp1X + middle - _settings.LabelWidth / 2, sp1Y - 7, _settings.LabelWidth, 14,
            _textBoundaryPen, null));
        _canvas.Childrens.Add(_gfx.Text(num, sp1X + middle, sp1Y, Math.Abs(sp2X - sp1X), style, false, null));
        if (!_settings.DrawBoundaries) return;
        _canvas.Childrens.Add(_gfx.Line(sp1X, sp1Y, sp1X, sp1Y - offset, _boundaryPen, null));
        _canvas.Childrens.Add(_gfx.Line(sp2X, sp1Y, sp2X, sp1Y - offset, _boundaryPen, null));
    }

    /// <summary>
    /// Above 100 there are no decimals (123.456 gives 123); Imperial above 1 gives one decimal
    /// (5.37 gives 5.4), and Imperial up to 1 gives two (0.456 gives 0.46). Other units use the
    /// default invariant form (2.5 gives 2.5). The above-100 test comes first and applies to every
    /// unit.
    /// </summary>
    private string GetPrecisionFormat(double value)
    {
        if (value > 100)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:f0}", value);
        }

        return _settings.CommonUnits switch
        {
            PhotometrySuite.Core.Public.CommonUnits.Imperial when value > 1 => string.Format(CultureInfo.InvariantCulture, "{0:f1}", value),
            PhotometrySuite.Core.Public.CommonUnits.Imperial => string.Format(CultureInfo.InvariantCulture, "{0:f2}", value),
            _ => string.Format(CultureInfo.InvariantCulture, "{0}", value)
        };
    }

    private static class UnitConverter
    {
        /// <summary>
        /// Maps the unit system to the label's unit suffix; unlisted values get no unit text.
        /// </summary>
        public static string UnitTypeToDescriptionText(PhotometrySuite.Core.Public.CommonUnits commonUnits) => commonUnits switch
        {
            PhotometrySuite.Core.Public.CommonUnits.Metric => "m",
            PhotometrySuite.Core.Public.CommonUnits.Imperial => "ft",
            PhotometrySuite.Core.Public.CommonUnits.Si => "lx",
            PhotometrySuite.Core.Public.CommonUnits.Us => "fc",
            _ => string.Empty
        };
    }
}
