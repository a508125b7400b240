/*
 * Renders a UGR table chart onto a canvas. The chart has a title block, the reflectance
 * combinations for ceiling, walls and floor, a grid of UGR values per room size in crosswise and
 * endwise view, correction summands for spacing variations, and a formatted footer. IsAvailable
 * reports every failing precondition through the message handler and returns a flag, while
 * ValidateAndThrow throws on the first one. Create sizes the layout and builds the UGR calculator
 * and its results. It then runs the three drawing steps in a fixed order, each taking the cursor
 * from the previous step and passing on the shared vertical-line positions, and finally transforms
 * the canvas into a bitmap wrapper.
 */
using System;

using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;

using UgrAnalytics = Dial.PhotometrySuite.Analytics.Module;

namespace Dial.PhotometrySuite.Charts;

/// <summary>
/// Canvas, AoI, FrameDistance and HalfLineSpacing are used here without being declared, so they
/// come from PhotometryChart. Every non-readonly field below is set during Create and is meaningful
/// only after Create has started.
/// </summary>
internal class UgrTableChart : PhotometryChart, Public.IUgrTableChart
{
    private readonly TextStyle _bigFontStyle;
    private readonly TextStyle _hugeFontStyle;

    private readonly TextStyle _normalCenterFontStyle;
    private readonly TextStyle _normalFontStyle;
    private readonly TextStyle _normalRightFontStyle;
    private readonly IUgrTableSettings _settings;
    private readonly TextStyle _smallFontStyle;

    /// <summary>
    /// Supplies the number of room-size rows and the number of reflectance columns per view
    /// direction for the UGR value grid.
    /// </summary>
    private readonly UgrTableSize _ugrTableSize;
    /// <summary>
    /// Layout widths in pixels, all derived from _partWidth in Create.
    /// </summary>
    private int _dataColumnWidth;
    private int _firstColumnWidth;
    private int _normalTextHeight;
    private int _partWidth;
    /// <summary>
    /// Calculator and its results, both built in Create before any drawing step reads Reflections,
    /// Dimensions, DistanceFactor or UgrValues.
    /// </summary>
    private IUgrMethod _ugrCalculation;
    private IUgrTableResults _ugrTableResults;
    /// <summary>
    /// Top and bottom of the current block of vertical grid lines. Each drawing step sets them and
    /// the next step starts from them, so the steps must run in the order Create calls them.
    /// </summary>
    private int _verticalBottomLinePosition;
    private int _verticalTopLinePosition;

    public UgrTableChart(IPhotometryData data, IUgrTableSettings settings) : base(data, settings)
    {
        _settings = settings;
        // The huge style is the template: every other style is copied from it or from a copy of
        // it, so all of them share the font name, font colour, transparent background and base
        // alignment.
        _hugeFontStyle = new TextStyle
        {
            FontName = _settings.FontName,
            FontSize = _settings.FontSizeHugeInPt,
            Background = StdTransparent,
            FontColor = _settings.FontColor,
            FontWeight = FontWeight.Bold,
            TextAlignment = TextAlignment.Left,
            BoxOrigin = BoxOrigin.Left
        };

        // Despite its name, the big style uses the normal font size and differs from the normal
        // style only by being bold.
        _bigFontStyle = new TextStyle(_hugeFontStyle);
        _bigFontStyle.FontSize = _settings.FontSizeNormalInPt;
        _bigFontStyle.FontWeight = FontWeight.Bold;

        _normalFontStyle = new TextStyle(_hugeFontStyle);
        _normalFontStyle.FontSize = _settings.FontSizeNormalInPt;
        _normalFontStyle.FontWeight = FontWeight.Normal;

        _smallFontStyle = new TextStyle(_hugeFontStyle);
        _smallFontStyle.FontSize = _settings.FontSizeSmallInPt;
        _smallFontStyle.FontWeight = FontWeight.Normal;

        // Centre alignment with a bottom box origin means callers pass the horizontal centre of a
        // cell, which is why they add half the cell width to its left edge.
        _normalCenterFontStyle = new TextStyle(_normalFontStyle);
        _normalCenterFontStyle.BoxOrigin = BoxOrigin.Bottom;
        _normalCenterFontStyle.TextAlignment = TextAlignment.Center;

        // With a right box origin the x coordinate given to Gfx.Text is the right edge of the
        // text.
        _normalRightFontStyle = new TextStyle(_normalFontStyle);
        _normalRightFontStyle.BoxOrigin = BoxOrigin.Right;
        _normalRightFontStyle.TextAlignment = TextAlignment.Right;
    }

    /// <summary>
    /// Evaluates every condition before returning, so each problem produces its own message rather
    /// than only the first one found. Only the indirect-only case is sent as a warning; the others
    /// are plain messages.
    /// </summary>
    public override bool IsAvailable()
    {
        var luminaireFlux = Data.Calculations.IntegratedFluxes.Sum;
        // Lamp flux is read from the first entry of Leos, so at least one entry must exist.
        var lampFlux = Data.ReadModel.Leos[0].Photometry.TotalFlux;

        var isLampFluxZero = lampFlux.Equals(0.0);
        // double.Equals treats NaN as equal to NaN, unlike ==, so this catches a NaN flux sum.
        var isLuminaireFluxZero = luminaireFlux.Equals(0.0) || luminaireFlux.Equals(double.NaN);
        // True for any symmetry other than None or S_Z, and such data makes the chart unavailable.
        var isSymmetrySet = Data.Symmetry != LdtSymmetry.None && Data.Symmetry != LdtSymmetry.S_Z;
        var isIndirectOnly = Data.Calculations.IntegratedFluxes.LdcType == LdcType.IndirectOnly;

        if (isLampFluxZero)
            Data.MsgHandler.SendMessage(this,
                new MessageEventArgs(MessageType.Message, ExceptionAndMessageStrings.LampFluxIsZeroString));

        if (isLuminaireFluxZero)
            Data.MsgHandler.SendMessage(this,
                new MessageEventArgs(MessageType.Message, ExceptionAndMessageStrings.LuminaireFluxIsZeroString));

        if (isSymmetrySet)
            Data.MsgHandler.SendMessage(this,
                new MessageEventArgs(MessageType.Message, ExceptionAndMessageStrings.SymmetryIsMissingString));

        if (isIndirectOnly)
            Data.MsgHandler.SendMessage(this,
                new MessageEventArgs(MessageType.Warning,
                    ExceptionAndMessageStrings.LightDistributionIsIndirectOnlyString));


        // A null Reflections array is accepted, and Create then uses the calculator overload
        // without reflections. A non-null array must hold exactly 15 entries.
        if (_settings.Reflections != null)
            return !isLuminaireFluxZero && !isLampFluxZero && !isSymmetrySet && !isIndirectOnly && _settings.Reflections.Length == 15;
        else
            return !isLuminaireFluxZero && !isLampFluxZero && !isSymmetrySet && !isIndirectOnly;
    }

    /// <summary>
    /// Runs the same flux, symmetry and indirect-only checks as IsAvailable but throws on the first
    /// failure. The typed cause is wrapped as the inner exception of
    /// UgrTableChartRenderingException. Lamp flux and the Reflections length are checked only in
    /// IsAvailable.
    /// </summary>
    public override void ValidateAndThrow()
    {
        var luminaireFlux = Data.Calculations.IntegratedFluxes.Sum;
        if (luminaireFlux.Equals(0.0) || luminaireFlux.Equals(double.NaN))
        {
            var typedEx =
                new LuminaireFluxIsZeroException("idOmega",
                    ExceptionAndMessageStrings.LuminaireFluxIsZeroString);
            throw new UgrTableChartRenderingException(string.Empty,
                ExceptionAndMessageStrings.UgrTableChartRenderIssueString, typedEx);
        }

        if (Data.Symmetry is not LdtSymmetry.None and not LdtSymmetry.S_Z)
        {
            var typedEx = new SymmetryIsMissingException("Symmetry", ExceptionAndMessageStrings.SymmetryIsMissingString);
            throw new UgrTableChartRenderingException(string.Empty,
                ExceptionAndMessageStrings.UgrTableChartRenderIssueString, typedEx);
        }

        if (Data.Calculations.IntegratedFluxes.LdcType == LdcType.IndirectOnly)
        {
            var typedEx = new IsIndirectOnlyException("Symmetry", ExceptionAndMessageStrings.LightDistributionIsIndirectOnlyString);
            throw new UgrTableChartRenderingException(string.Empty,
                ExceptionAndMessageStrings.UgrTableChartRenderIssueString, typedEx);
        }
    }

    /// <summary>
    /// The base Create runs before the canvas is initialised, and the AoI must exist before the
    /// widths below can be derived from it.
    /// </summary>
    public override IBitmapWrapper Create(GfxFormat gfxFormat)
    {
        base.Create(gfxFormat);

        InitializeCanvas();
        GetCoordinateSystem(GetLegendHeight());

        // The width is split into 13 equal parts: three for the room-size column and five for each
        // view-direction column. Example: width 650 gives part 50, first column 150 and data
        // columns 250 each, so 150 + 250 + 250 = 650.
        _partWidth = (int)(AoI.Extension.Width / 13.0);
        _firstColumnWidth = 3 * _partWidth;
        _dataColumnWidth = 5 * _partWidth;

        // All row spacing in the table is based on the pixel height of the small font size.
        _normalTextHeight = (int)Canvas.PtToPx(_settings.FontSizeSmallInPt);

        // Reflections are passed to the calculator only when the settings provide them, matching
        // the null case accepted in IsAvailable.
        _ugrCalculation =
            _settings.Reflections != null
                ? UgrAnalytics.CreateUgrCalculator(Data, _settings.SpaceToHeightRatio, 0.0, _settings.Reflections)
                : UgrAnalytics.CreateUgrCalculator(Data, _settings.SpaceToHeightRatio, 0.0);
        _ugrTableResults = _ugrCalculation.GetUgrTableResults();

        // The cursor starts at the canvas origin and is handed through the three drawing steps.
        // Each step adds its own offsets, so changing the height of one block moves everything
        // after it.
        var p = new Point2D(0, 0);
        p = DrawTitleAndReflections(p);
        p = DrawUgrValues(p);
        DrawVariations(p);
        DrawFrame();

        return new BitmapWrapper(Canvas.Transform());
    }

    /// <summary>
    /// Intentionally empty: this chart draws no legend.
    /// </summary>
    protected override void DrawLegend()
    {
        // Do nothing
    }

    /// <summary>
    /// Intentionally empty: the table draws its own grid lines in place of a coordinate system.
    /// </summary>
    protected override void DrawCoordinateSystem()
    {
        // Do nothing
    }

    /// <summary>
    /// Zero legend height lets the AoI in GetCoordinateSystem use the full canvas height.
    /// </summary>
    protected override int GetLegendHeight()
    {
        return 0;
    }

    protected override void GetCoordinateSystem(int legendHeight)
    {
        // The drawing area covers the canvas minus the legend height, with the frame width and
        // draw-frame flag taken from the settings.
        AoI = new AoI(new Size2D(CanvasWidth, CanvasHeight - legendHeight), _settings.FrameWidth, _settings.DrawFrame);
    }

    /// <summary>
    /// Draws the header, the optional subheader and the three reflectance rows, then the vertical
    /// separators of the reflectance grid. Returns the cursor below that grid.
    /// </summary>
    private Point2D DrawTitleAndReflections(Point2D p)
    {
        var strokeStyle = Gfx.StrokeStyle(_settings.CoordSysWidth, _settings.CoordSysColor);

        // Write header
        p.X += FrameDistance;
        // The header sits three frame distances down and the line under it three more, giving a
        // fixed six-frame-distance title band.
        p.Y += 3 * FrameDistance;
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForHeader, p.X, p.Y, AoI.Extension.Width, _hugeFontStyle));

        // Draw line below header
        p.Y += 3 * FrameDistance;

        Canvas.Childrens.Add(Gfx.Line(0,
            p.Y,
            AoI.Extension.Width,
            p.Y,
            strokeStyle
        ));

        // Write optional subheader
        if (!string.IsNullOrWhiteSpace(_settings.TextForSubHeader))
        {
            p.Y += (int)(1.5 * FrameDistance);
            Canvas.Childrens.Add(Gfx.Text(_settings.TextForSubHeader, p.X, p.Y, AoI.Extension.Width,
                _bigFontStyle));

            // Draw line below subheader
            p.Y += (int)(1.5 * FrameDistance);

            Canvas.Childrens.Add(Gfx.Line(0,
                p.Y,
                AoI.Extension.Width,
                p.Y,
                strokeStyle
            ));
        }

        // Marks the top of the reflectance grid for the vertical lines drawn after the three rows.
        _verticalTopLinePosition = p.Y;

        // Printing first part
        p.Y += (int)(_normalTextHeight / 2.0);
        // Row indexes 0, 1 and 2 select ceiling, walls and floor in the second dimension of the
        // calculator's Reflections array.
        p = DrawReflectionHeader(p, 0, _settings.TextForCeiling);
        p = DrawReflectionHeader(p, 1, _settings.TextForWalls);
        p = DrawReflectionHeader(p, 2, _settings.TextForFloor);
        p.Y -= (int)(_normalTextHeight / 2.0);
        _verticalBottomLinePosition = p.Y;

        // Draw vertical black lines
        p.X = _firstColumnWidth;

        Canvas.Childrens.Add(Gfx.Line(
            p.X, _verticalTopLinePosition,
            p.X, _verticalBottomLinePosition,
            strokeStyle
        ));

        // Draws ten separators at _firstColumnWidth + i * _partWidth for i from 0 to 9. With a
        // part width of 50 and a first column of 150, they fall at x = 150, 200, … 600, bounding
        // the 5 + 5 reflectance cells.
        for (var i = 0; i < 10; i++)
        {
            Canvas.Childrens.Add(Gfx.Line(
                p.X, _verticalTopLinePosition,
                p.X, _verticalBottomLinePosition,
                strokeStyle
            ));

            p.X += _partWidth;
        }

        // The next block's vertical lines start where this grid ends.
        _verticalTopLinePosition = _verticalBottomLinePosition;

        return p;
    }

    /// <summary>
    /// Prints one reflectance row for the given surface index and a separator line. Returns the
    /// cursor one text height lower with X reset to the frame distance.
    /// </summary>
    private Point2D DrawReflectionHeader(Point2D p, int rowNumber, string rowHeader)
    {
        var strokeStyle = Gfx.StrokeStyle(_settings.CoordSysWidth, _settings.CoordSysColor);

        // Printing first part
        p.Y += HalfLineSpacing;
        // The label width leaves a frame distance of space before the first data column.
        Canvas.Childrens.Add(Gfx.Text("ρ " + rowHeader, p.X, p.Y, _firstColumnWidth - FrameDistance,
            _normalFontStyle));

        // Printing reflections of both parts
        p.X = _firstColumnWidth;
        // Each of the five reflectance values is printed twice, once in the crosswise block and
        // once a data-column width further right in the endwise block. A value of 0.7 is shown as
        // "70".
        for (var column = 0; column < 5; column++)
        {
            Canvas.Childrens.Add(Gfx.Text(
                $"{_ugrCalculation.Reflections[column, rowNumber] * 100.0:F0}",
                p.X + _partWidth / 2.0, p.Y,
                _partWidth, _normalCenterFontStyle));

            Canvas.Childrens.Add(Gfx.Text(
                $"{_ugrCalculation.Reflections[column, rowNumber] * 100.0:F0}",
                p.X + _dataColumnWidth + _partWidth / 2.0, p.Y,
                _partWidth, _normalCenterFontStyle));

            p.X += _partWidth;
        }

        p.Y += HalfLineSpacing;

        // Horizontal line
        Canvas.Childrens.Add(Gfx.Line(0,
            p.Y + _normalTextHeight / 2,
            AoI.Extension.Width,
            p.Y + _normalTextHeight / 2,
            strokeStyle
        ));

        p.Y += _normalTextHeight;
        p.X = FrameDistance;

        return p;
    }

    /// <summary>
    /// Draws the column headers, one row of UGR values per room size, and the vertical and bottom
    /// grid lines. Returns the cursor below the grid.
    /// </summary>
    private Point2D DrawUgrValues(Point2D p)
    {
        var strokeStyle = Gfx.StrokeStyle(_settings.CoordSysWidth, _settings.CoordSysColor);

        // The direction headers may span two lines split at '\n'. The first line goes in the first
        // header row and a second line, if present, in the next row; any further lines are
        // ignored.
        var horizontalText = _settings.TextForCrosswiseColumn.Split('\n');
        var verticalText = _settings.TextForEndwiseColumn.Split('\n');

        p.X = 0;
        p.Y += _normalTextHeight;
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForRoomSizeColumn, _firstColumnWidth / 2.0, p.Y,
            _firstColumnWidth, _normalCenterFontStyle));

        p.X += _firstColumnWidth;
        Canvas.Childrens.Add(Gfx.Text(horizontalText[0], p.X + _dataColumnWidth / 2.0, p.Y, _dataColumnWidth,
            _normalCenterFontStyle));

        p.X += _dataColumnWidth;
        Canvas.Childrens.Add(Gfx.Text(verticalText[0], p.X + _dataColumnWidth / 2.0, p.Y, _dataColumnWidth,
            _normalCenterFontStyle));

        p.Y += _normalTextHeight + HalfLineSpacing;
        p.X = 0;
        // Half of the room-size column minus a frame distance. Example: first column 150 and frame
        // distance 10 give 70, so "X" is right-aligned at 70 and "Y" at 140.
        var halfDataColumnWith = (int)((_firstColumnWidth - FrameDistance) / 2.0);

        Canvas.Childrens.Add(Gfx.Text("X", p.X + halfDataColumnWith, p.Y, halfDataColumnWith,
            _normalRightFontStyle));

        p.X += halfDataColumnWith;
        Canvas.Childrens.Add(Gfx.Text("Y", _firstColumnWidth - FrameDistance, p.Y, halfDataColumnWith,
            _normalRightFontStyle));

        p.X = _firstColumnWidth;

        if (horizontalText.Length > 1)
            Canvas.Childrens.Add(Gfx.Text(horizontalText[1], p.X + _dataColumnWidth / 2.0, p.Y, _dataColumnWidth,
                _normalCenterFontStyle));

        p.X += _dataColumnWidth;

        if (verticalText.Length > 1)
            Canvas.Childrens.Add(Gfx.Text(verticalText[1], p.X + _dataColumnWidth / 2.0, p.Y, _dataColumnWidth,
                _normalCenterFontStyle));

        p.Y += _normalTextHeight + HalfLineSpacing;

        // Horizontal line
        Canvas.Childrens.Add(Gfx.Line(0,
            p.Y,
            AoI.Extension.Width,
            p.Y,
            strokeStyle
        ));

        // Printing the values
        p.X = 0;
        p.Y += _normalTextHeight;
        // Each data column holds five value cells. Example: a data column of 250 gives cells of
        // 50.
        var dataPartWidth = (int)(_dataColumnWidth / 5.0);
        // Room dimensions are printed as multiples of H, with X right-aligned at the cell boundary
        // and Y right-aligned at the first column minus the frame distance, matching the X and Y
        // headers.
        for (var row = 0; row < (int)_ugrTableSize.CountOfDimensions; row++)
        {
            // Room dimensions
            Canvas.Childrens.Add(Gfx.Text(
                $"{_ugrCalculation.Dimensions[row, 0]}H",
                p.X + halfDataColumnWith, p.Y,
                halfDataColumnWith, _normalRightFontStyle));

            p.X += halfDataColumnWith;
            Canvas.Childrens.Add(Gfx.Text(
                $"{_ugrCalculation.Dimensions[row, 1]}H",
                p.X + halfDataColumnWith, p.Y,
                halfDataColumnWith, _normalRightFontStyle));


            // Inner UGR-Table, horizontal direction
            p.X = _firstColumnWidth;
            var countOfReflections = (int)_ugrTableSize.CountOfReflections;
            for (var i = 0; i < countOfReflections; i++)
            {
                // UgrValues holds each direction as a flat row-major list. Example: with 5
                // reflectance columns, row 2 and column 3 read index 2 * 5 + 3 = 13. Invariant
                // culture keeps the decimal point independent of locale.
                var text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F1}",
                    _ugrTableResults.UgrValues[ViewDirection.Crosswise][row * countOfReflections + i]);

                Canvas.Childrens.Add(Gfx.Text(
                    text,
                    p.X + dataPartWidth / 2.0, p.Y,
                    dataPartWidth, _normalCenterFontStyle));
                p.X += dataPartWidth;
            }

            // Inner UGR-Table, vertical direction
            for (var i = 0; i < countOfReflections; i++)
            {
                var text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F1}",
                    _ugrTableResults.UgrValues[ViewDirection.Endwise][row * countOfReflections + i]);

                Canvas.Childrens.Add(Gfx.Text(
                    text,
                    p.X + dataPartWidth / 2.0, p.Y,
                    dataPartWidth, _normalCenterFontStyle));
                p.X += dataPartWidth;
            }

            p.X = 0;
            // A row whose second dimension is 12 is followed by a wider gap of two text heights,
            // which visually separates the rows into groups.
            if (_ugrCalculation.Dimensions[row, 1] == 12)
            {
                // Delta between rows
                p.Y += 2 * _normalTextHeight;
            }
            else
            {
                // Delta between rows
                p.Y += _normalTextHeight + HalfLineSpacing;
            }
        }

        // Print grid lines
        p.Y -= HalfLineSpacing;
        _verticalBottomLinePosition = p.Y;
        // The vertical lines run from the bottom of the reflectance grid, set by
        // DrawTitleAndReflections, to the bottom of this grid.
        Canvas.Childrens.Add(Gfx.Line(_firstColumnWidth, _verticalTopLinePosition,
            _firstColumnWidth, _verticalBottomLinePosition,
            strokeStyle
        ));
        Canvas.Childrens.Add(Gfx.Line(_firstColumnWidth + _dataColumnWidth, _verticalTopLinePosition,
            _firstColumnWidth + _dataColumnWidth, _verticalBottomLinePosition,
            strokeStyle
        ));
        Canvas.Childrens.Add(Gfx.Line(0, _verticalBottomLinePosition, AoI.Extension.Width, _verticalBottomLinePosition,
            strokeStyle
        ));

        return p;
    }

    /// <summary>
    /// Draws the spacing-variation rows, the standard-table and correction-summand rows spread over
    /// the remaining height, and then the footer.
    /// </summary>
    private void DrawVariations(Point2D p)
    {
        var strokeStyle = Gfx.StrokeStyle(_settings.CoordSysWidth, _settings.CoordSysColor);

        p.X = FrameDistance;
        p.Y += (int)Canvas.PtToPx(_settings.FontSizeSmallInPt);
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForVariationOfPosition, p.X, p.Y, AoI.Extension.Width,
            _smallFontStyle));

        p.Y += (int)Canvas.PtToPx(_settings.FontSizeSmallInPt);
        Canvas.Childrens.Add(Gfx.Line(0,
            p.Y,
            AoI.Extension.Width,
            p.Y,
            strokeStyle
        ));

        // Top of the vertical lines for the variation and summary block.
        _verticalTopLinePosition = p.Y;

        p.X = 0;
        p.Y += _normalTextHeight;
        // Three spacing variations are drawn. A distance factor of 1.5 is shown as "S = 1.5H",
        // next to the crosswise and endwise correction summands for that row.
        for (var row = 0; row < 3; row++)
        {
            Canvas.Childrens.Add(Gfx.Text(
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "S = {0:F1}H",
                    _ugrCalculation.DistanceFactor[row]),
                p.X + _firstColumnWidth / 2.0, p.Y,
                _firstColumnWidth, _normalCenterFontStyle));

            p.X += _firstColumnWidth;

            Canvas.Childrens.Add(Gfx.Text(
                _ugrTableResults.GetCorrectionSummandsForVariationsAsString(ViewDirection.Crosswise, row),
                p.X + _dataColumnWidth / 2.0, p.Y,
                _dataColumnWidth, _normalCenterFontStyle));

            p.X += _dataColumnWidth;

            Canvas.Childrens.Add(Gfx.Text(
                _ugrTableResults.GetCorrectionSummandsForVariationsAsString(ViewDirection.Endwise, row),
                p.X + _dataColumnWidth / 2.0, p.Y,
                _dataColumnWidth, _normalCenterFontStyle));

            p.X = 0;
            p.Y += _normalTextHeight;
        }

        // Draw Line under title
        p.Y += (int)(HalfLineSpacing * .8);
        Canvas.Childrens.Add(Gfx.Line(0,
            p.Y,
            AoI.Extension.Width,
            p.Y,
            strokeStyle
        ));

        // Divides the space between the cursor and the lower edge of the drawing area into thirds
        // for the two summary rows. Each row then advances by a third minus six half-line
        // spacings. Example: corner Y 1000, text height 20, half spacing 5 and cursor 700 give
        // (1000 - 20 + 5 - 700) / 3 = 95, so each row moves down 65.
        var deltaBottom = (AoI.RightCorner.Y - _normalTextHeight + HalfLineSpacing - p.Y) / 3;

        p.X = 0;
        p.Y += deltaBottom - 6 * HalfLineSpacing;
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForStandardTable, p.X + _firstColumnWidth / 2.0, p.Y,
            _firstColumnWidth, _normalCenterFontStyle));

        p.X += _firstColumnWidth;
        Canvas.Childrens.Add(Gfx.Text(_ugrTableResults.GetStdTableValueAsString(ViewDirection.Crosswise),
            p.X + _dataColumnWidth / 2.0, p.Y, _dataColumnWidth, _normalCenterFontStyle));

        p.X += _dataColumnWidth;
        Canvas.Childrens.Add(Gfx.Text(_ugrTableResults.GetStdTableValueAsString(ViewDirection.Endwise),
            p.X + _dataColumnWidth / 2.0, p.Y, _dataColumnWidth, _normalCenterFontStyle));

        p.X = 0;
        p.Y += deltaBottom - 6 * HalfLineSpacing;
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForCorrectionSummand, p.X + _firstColumnWidth / 2.0, p.Y,
            _firstColumnWidth, _normalCenterFontStyle));

        p.X += _firstColumnWidth;
        Canvas.Childrens.Add(Gfx.Text(_ugrTableResults.GetCorrectionSummandAsString(ViewDirection.Crosswise),
            p.X + _dataColumnWidth / 2.0, p.Y, _dataColumnWidth, _normalCenterFontStyle));

        p.X += _dataColumnWidth;
        Canvas.Childrens.Add(Gfx.Text(_ugrTableResults.GetCorrectionSummandAsString(ViewDirection.Endwise),
            p.X + _dataColumnWidth / 2.0, p.Y, _dataColumnWidth, _normalCenterFontStyle));

        // Draw line below table
        p.Y += _normalTextHeight + HalfLineSpacing;
        Canvas.Childrens.Add(Gfx.Line(0,
            p.Y,
            AoI.Extension.Width,
            p.Y,
            strokeStyle
        ));

        // The vertical lines close the block from the line under the variation title down to this
        // bottom line.
        _verticalBottomLinePosition = p.Y;
        Canvas.Childrens.Add(Gfx.Line(_firstColumnWidth, _verticalTopLinePosition,
            _firstColumnWidth, _verticalBottomLinePosition,
            strokeStyle
        ));
        Canvas.Childrens.Add(Gfx.Line(_firstColumnWidth + _dataColumnWidth, _verticalTopLinePosition,
            _firstColumnWidth + _dataColumnWidth, _verticalBottomLinePosition,
            strokeStyle
        ));
        Canvas.Childrens.Add(Gfx.Line(0, _verticalBottomLinePosition, AoI.Extension.Width, _verticalBottomLinePosition,
            strokeStyle
        ));


        // Footer
        p.X = FrameDistance;
        p.Y += _normalTextHeight;

        // Math.Round with no mode rounds halves to even, so 1234.5 becomes 1234.
        var colorCorrectedFlux = Math.Round(Data.Calculations.IntegratedFluxes.Below, 0);
        // The flux from the settings replaces the computed downward flux only when it is non-zero
        // and the photometry is absolute.
        if (!_settings.OtherFlux.Equals(0.0) && Data.IsAbsolutePhotometry)
            colorCorrectedFlux = _settings.OtherFlux;

        // Each footer line is a composite format string with the flux as argument {0}. Literal
        // braces in a line must be doubled, or string.Format throws a FormatException.
        var footer = _settings.TextForFooter.Split('\n');
        foreach (var footerLine in footer)
        {
            Canvas.Childrens.Add(Gfx.Text(string.Format(footerLine, colorCorrectedFlux), p.X, p.Y,
                AoI.Extension.Width,
                _smallFontStyle));
            p.Y += _normalTextHeight;
        }
    }
}
