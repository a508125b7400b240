/*
 * Renders a table of light-distribution values in which rows are gamma angles, columns are C
 * angles, and cells hold absolute intensities, relative intensities or luminances, depending on
 * the settings. The constructor scales the text styles, fixes the intensity factor and narrows the
 * C and gamma angle sets by symmetry and downward flux fraction. Create builds the full value
 * table, lets the dimensions calculator fill in sizes, sizes the canvas, resamples the table at
 * evenly spaced header angles, then draws the rows, the header and footer texts and an optional
 * frame. Each step reads fields set by earlier ones, so the order matters.
 */
using System.Globalization;

using System.Linq;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts;

/// <inheritdoc cref="ILightDistributionDataTableChart" />
internal class LightDistributionDataTableChart : DataTableChart, ILightDistributionDataTableChart
{
    internal double[] _cAngles;

    /// <summary>
    /// The C angles actually shown as columns, produced by GetHeaderArray; they also form the
    /// column axis of _dataTable.
    /// </summary>
    internal double[] _columnHeaders;

    /// <summary>
    /// Values at every measured C and gamma angle, from GetCompleteDataTable; _dataTable is
    /// resampled from it.
    /// </summary>
    internal IValueTable _completeDataTable;

    /// <summary>
    /// Holds values only at the header angles; the drawing methods read from this table.
    /// </summary>
    internal IValueTable _dataTable;

    internal ILightDistributionDataTableDimensionsCalculator _dimensionsCalculator;

    internal double[] _gAngles;

    private readonly IPhotometryData _photometryData; 

    internal double[] _rowHeaders;

    internal ILightDistributionDataTableSettings _settings;

    /// <summary>
    /// Multiplier for absolute values; the constructor always overwrites this default of 1.
    /// </summary>
    internal double _intensityFactor = 1;

    /// <summary>
    /// Initializes a new instance of the <see cref="LightDistributionDataTableChart"/> class.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="settings">The settings.</param>
    public LightDistributionDataTableChart(IPhotometryData data, ILightDistributionDataTableSettings settings) : base(
        data, settings)
    {
        _settings = settings;
        
        // Relative photometry, or an OtherFlux of zero, uses the data's own factor; otherwise
        // OtherFlux is divided by the integrated flux sum, e.g. 2000 against a sum of 1000 gives
        // 2.
        _intensityFactor = !data.IsAbsolutePhotometry || _settings.OtherFlux.Equals(0)
            ? data.Calculations.GetIntensityFactor()
            : settings.OtherFlux / data.Calculations.IntegratedFluxes.Sum;
        
        _settings.ColumnHeader.AutoScale(_settings.ScaleFactor);
        _settings.RowHeader.AutoScale(_settings.ScaleFactor);
        _settings.EvenRows.AutoScale(_settings.ScaleFactor);
        _settings.UnevenRows.AutoScale(_settings.ScaleFactor);
        _settings.HeaderSubHeaderAndFooter.AutoScale(_settings.ScaleFactor);

        // GetCAngles and GetGAngles read _photometryData, so it has to be assigned before they
        // run.
        _photometryData = data;
        GetCAngles();
        GetGAngles();
        _dimensionsCalculator = new LightDistributionDataTableDimensionsCalculator();
    }

    /// <summary>
    /// Like the curves, the table needs a luminous flux: absolute values are scaled by it and
    /// luminances are taken from it.
    /// </summary>
    public override bool IsAvailable()
    {
        var flux = Data.Calculations.IntegratedFluxes.Sum;
        // double.Equals treats NaN as equal to NaN, unlike ==, so this comparison does catch a NaN
        // sum.
        var fluxIsZero = flux.Equals(0) || flux.Equals(double.NaN);
        // Reports through the message handler instead of throwing, so the caller only sees false.
        if (fluxIsZero)
            Data.MsgHandler.SendMessage(this, new ErrorHandling.Public.MessageEventArgs(ErrorHandling.Public.MessageType.Error, ExceptionAndMessageStrings.LuminaireFluxIsZeroString));
        return !fluxIsZero;
    }

    public override void ValidateAndThrow()
    {
        var flux = Data.Calculations.IntegratedFluxes.Sum;
        if (flux.Equals(0) || flux.Equals(double.NaN))
            throw new LuminaireFluxIsZeroException("idOmega", ExceptionAndMessageStrings.LuminaireFluxIsZeroString);
    }

    /// <inheritdoc />
    /// <param name="gfxFormat">The graphics format.</param>
    public override IBitmapWrapper Create(GfxFormat gfxFormat)
    {
        base.Create(gfxFormat);

        GetCompleteDataTable();
        _dimensionsCalculator.CalculateMissingDimensions(_settings, _photometryData, _completeDataTable,
            _cAngles, _gAngles);

        // Dimensions may have just been filled in by the calculator, so the canvas can only be
        // sized after that call.
        InitializeCanvas(_settings.Dimensions.Width, _settings.Dimensions.Height);
        GetCoordinateSystem(GetLegendHeight());

        GetInterpolatedDataTable();
        // Scaled frame width in whole pixels; Convert.ToInt32 rounds halves to even, e.g. 2.5
        // becomes 2. With no frame this is 0 and the content starts at the canvas edge.
        int frameWidth = _settings.DrawFrame ? System.Convert.ToInt32(_settings.FrameWidth * _settings.ScaleFactor) : 0;

        DrawTable(frameWidth);
        DrawHeaderAndFooter(frameWidth);

        if (_settings.DrawFrame)
        {
            DrawFrameCompleteCanvas();
        }

        return new BitmapWrapper(Canvas.Transform());
    }

    /// <inheritdoc />
    internal void GetCompleteDataTable()
    {
        double[] data;
        if (_settings.LightDistributionRepresentation == LightDistributionRepresentation.AbsoluteValues)
        {
            // Each intensity is multiplied by the intensity factor and rounded to one decimal,
            // e.g. 123.456 × 2 = 246.912 becomes 246.9.
            data = _photometryData.Intensities.Select(intensityValue => System.Math.Round(intensityValue * _intensityFactor, 1)).ToArray();
        }

        else if (_settings.LightDistributionRepresentation == LightDistributionRepresentation.RelativeValues)
        {
            // Relative values are the raw intensities, neither scaled nor rounded.
            data = _photometryData.Intensities;
        }
        else
        {
            // Luminances use the first light-emitting object's total flux; First throws if there
            // is none. OtherFlux replaces it only for absolute photometry with a nonzero override.
            double flux = _photometryData.ReadModel.Leos.First().Photometry.TotalFlux;
            if (!_settings.OtherFlux.Equals(0) && _photometryData.IsAbsolutePhotometry)
            {
                flux = _settings.OtherFlux;
            }
            data = CalculateDataTableForLuminanceTable(flux);
        }

        // Spans all measured angles, not the filtered _cAngles and _gAngles, so later
        // interpolation can read any angle.
        _completeDataTable = Core.Module.CreateValueTable(data, _photometryData.GAngles, _photometryData.CAngles); 
    }

    /// <summary>
    /// Values are laid out C-major: each C angle's full run of gamma values in turn, the same order
    /// GetInterpolatedDataTable uses.
    /// </summary>
    internal double[] CalculateDataTableForLuminanceTable(double flux)
    {
        System.Collections.Generic.List<double> data = [];
        ILightEmittingObjectImmutable leo = _photometryData.ReadModel.Leos.First();

        foreach (double cAngle in _photometryData.CAngles)
        {
            // Each luminance is interpolated trilinearly at the measured angle pair and rounded to
            // one decimal.
            data.AddRange(_photometryData.GAngles.Select(gAngle => System.Math.Round(_photometryData.Calculations.GetLuminance(leo, InterpolationType.Trilinear, cAngle, gAngle, flux), 1)));
        }
        return data.ToArray();
    }

    /// <summary>
    /// Calculates the c-angles.
    /// </summary>
    internal void GetCAngles()
    {
        switch (_photometryData.Symmetry)
        {
            case LdtSymmetry.VerticalAxis:
                // Under vertical-axis symmetry every C plane is the same, so a single C0 column is
                // enough.
                _cAngles = [0.0];
                break;

            case LdtSymmetry.C0AxisCords:
                _cAngles = _photometryData.CAngles.Where(x => x <= 180).ToArray();
                break;

            case LdtSymmetry.C90C270PlaneCords:
                _cAngles = _photometryData.CAngles.Where(x => x >= 90 && x <= 270).ToArray();
                break;

            case LdtSymmetry.C90AxisCords:
                _cAngles = _photometryData.CAngles.Where(x => x <= 90).ToArray();
                break;
            // Appends 360 to the full measured list; symmetries without a case leave _cAngles as
            // it was.
            case LdtSymmetry.OneC0: 
                var extendedCAngles = _photometryData.CAngles.ToList();
                extendedCAngles.Add(360.0);
                _cAngles = extendedCAngles.ToArray();
                break;
        }
    }

    /// <summary>
    /// Calculates the g-angles.
    /// </summary>
    internal void GetGAngles()
    {
        double downwardFluxFraction = _photometryData.DownwardFluxFraction;
        // Above 0.9 only gamma 0–90 is kept, below 0.1 only 90 and up, and in between every gamma
        // angle is kept; e.g. 0.95 keeps 0–90.
        if (downwardFluxFraction > 0.9)
        {
            _gAngles = _photometryData.GAngles.Where(x => x <= 90).ToArray();
        }
        else if (downwardFluxFraction < 0.1)
        {
            _gAngles = _photometryData.GAngles.Where(x => x >= 90).ToArray();
        }
        else
        {
            _gAngles = _photometryData.GAngles;
        }
    }

    /// <summary>
    /// Gets the interpolated data table.
    /// </summary>
    internal void GetInterpolatedDataTable()
    {
        _columnHeaders = GetHeaderArray(_settings.CCount, _settings.CIncrement, _cAngles);
        _rowHeaders = GetHeaderArray(_settings.GCount, _settings.GIncrement, _gAngles);

        System.Collections.Generic.List<double> data = new System.Collections.Generic.List<double>();
        foreach (double cHeader in _columnHeaders)
        {
            // Each header pair is looked up in the complete table, so header angles between
            // measured angles are interpolated there.
            data.AddRange(_rowHeaders.Select(gHeader => _completeDataTable.GetValueFromTable(gHeader, cHeader)));
        }

        _dataTable = Core.Module.CreateValueTable(data.ToArray(), _rowHeaders, _columnHeaders);
    }

    /// <summary>
    /// Draws the header and footer.
    /// </summary>
    /// <param name="frameWidth">Frame width in px</param>
    internal void DrawHeaderAndFooter(int frameWidth)
    {
        // The header and subheader both start inside the frame, the subheader one HeaderHeight
        // lower.
        SKPoint cursor = new SKPoint(frameWidth, frameWidth);
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForHeader, cursor.X, cursor.Y, CanvasWidth,
            _settings.HeaderSubHeaderAndFooter, false, null, _settings.HeaderHeight));
        cursor.Y += _settings.HeaderHeight;
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForSubHeader, cursor.X, cursor.Y, CanvasWidth,
            _settings.HeaderSubHeaderAndFooter, false, null, _settings.HeaderHeight));

        // The +1 counts the column header row, e.g. HeaderHeight 40, GCount 10 and CellHeight 20
        // put the footer at 260.
        cursor.Y = (float)(_settings.HeaderHeight + (_settings.GCount + 1) * _settings.CellHeight);
        Canvas.Childrens.Add(Gfx.Text(_settings.TextForFooter, cursor.X, cursor.Y, CanvasWidth,
            _settings.HeaderSubHeaderAndFooter, false, null, _settings.FooterHeight));
    }

    /// <summary>
    /// Draws the header and data.
    /// </summary>
    /// <param name="frameWidth"></param>
    internal void DrawTable(int frameWidth)
    {
        SKPoint cursor = new SKPoint(frameWidth, _settings.HeaderHeight);
        DrawHeaderLine(cursor);
        cursor.X = frameWidth;
        // SKPoint is a struct passed by value, so DrawHeaderLine's moves do not carry back here;
        // the rows start one cell height below the header row.
        cursor.Y += _settings.CellHeight;
        DrawRows(cursor);
    }

    /// <summary>
    /// Draws the header line.
    /// </summary>
    /// <param name="cursor">The cursor.</param>
    internal void DrawHeaderLine(SKPoint cursor)
    {
        // The origin cell is widened by RemainderWidth so it lines up with the row-header column
        // drawn in DrawRows.
        Canvas.Childrens.Add(Gfx.Text(_settings.OriginCellContent, cursor.X, cursor.Y,
            _settings.CellWidth + _settings.RemainderWidth, _settings.RowHeader, false, null, _settings.CellHeight));
        cursor.X += _settings.CellWidth + _settings.RemainderWidth;
        var symmetry = _photometryData.Symmetry;
        if (symmetry == LdtSymmetry.VerticalAxis)
        {
            // With vertical-axis symmetry only one "0" column header is drawn, matching the single
            // data column in DrawRows.
            string cellText = _settings.ColumnHeader.Prefix + 0 + _settings.ColumnHeader.Suffix;
            Canvas.Childrens.Add(Gfx.Text(cellText, cursor.X, cursor.Y, _settings.CellWidth, _settings.ColumnHeader,
                false, null,
                _settings.CellHeight));
            return;
        }

        for (int i = 0; i < _settings.CCount; i++)
        {
            double currentColumnHeaderValue = _dataTable.GetColumnHeaderValueByIndex(i);
            if (_settings.ColumnHeader.Digits.AutomatedDigitsCalculationActivated)
            {
                // CalculateDigits adjusts Digits for this value before it is used as the format,
                // so each header can get its own precision.
                _settings.ColumnHeader.Digits.CalculateDigits(currentColumnHeaderValue);
            }
            
            string formattedValue = string.Format(CultureInfo.InvariantCulture, _settings.ColumnHeader.Digits,
                currentColumnHeaderValue);
            string cellText = _settings.ColumnHeader.Prefix + formattedValue + _settings.ColumnHeader.Suffix;
            Canvas.Childrens.Add(Gfx.Text(cellText, cursor.X, cursor.Y, _settings.CellWidth, _settings.ColumnHeader,
                false, null,
                _settings.CellHeight));
            cursor.X += _settings.CellWidth;
        }
    }

    /// <summary>
    /// Draws the rows containing the actual data.
    /// </summary>
    /// <param name="cursor">The cursor.</param>
    internal void DrawRows(SKPoint cursor)
    {
        SKPoint dataCursor = new SKPoint(cursor.X, cursor.Y);

        // A separate style built from RowHeader, whose Background is set per row to follow the
        // even or uneven stripe.
        TextStyle rowHeaderTextStyle = new TextStyle(_settings.RowHeader);

        for (int i = 0; i < _settings.GCount; i++)
        {
            // Row 0 uses EvenRows, row 1 UnevenRows, and so on alternately.
            TextStyle dataStyle = i % 2 == 0 ? _settings.EvenRows : _settings.UnevenRows;

            cursor.X = dataCursor.X;

            rowHeaderTextStyle.Background = dataStyle.Background;

            double currentRowHeaderValue = _dataTable.GetRowHeaderValueByIndex(i);
            
            if (rowHeaderTextStyle.Digits.AutomatedDigitsCalculationActivated)
            {
                rowHeaderTextStyle.Digits.CalculateDigits(currentRowHeaderValue);
            }
            string cellText = rowHeaderTextStyle.Prefix +
                              string.Format(CultureInfo.InvariantCulture, rowHeaderTextStyle.Digits,
                                  currentRowHeaderValue) + rowHeaderTextStyle.Suffix;
            Canvas.Childrens.Add(Gfx.Text(cellText, cursor.X, cursor.Y, _settings.CellWidth + _settings.RemainderWidth,
                rowHeaderTextStyle, false, null,
                _settings.CellHeight));
            cursor.X += _settings.CellWidth + _settings.RemainderWidth;

            for (int j = 0; j < _columnHeaders.Length; j++)
            {
                double currentColumnHeaderValue = _columnHeaders[j];

                // Math.Round without a digit count rounds to a whole number, halves to even, e.g.
                // 12.5 becomes 12 and 13.5 becomes 14.
                double value = System.Math.Round(_dataTable.GetValueFromTable(currentRowHeaderValue, currentColumnHeaderValue));


                if (dataStyle.Digits.AutomatedDigitsCalculationActivated)
                {
                    dataStyle.Digits.CalculateDigits(value);
                }
                cellText = string.Format(CultureInfo.InvariantCulture, dataStyle.Digits, value, 1);
                Canvas.Childrens.Add(Gfx.Text(dataStyle.Prefix + cellText + dataStyle.Suffix, cursor.X, cursor.Y,
                    _settings.CellWidth, dataStyle, false, null, _settings.CellHeight));
                //  stops the outputting of data if the data type is axially symmetric.
                if (_photometryData.Symmetry == LdtSymmetry.VerticalAxis)
                {
                    // With vertical-axis symmetry only the first column is drawn, matching the
                    // single column header.
                    break;
                }

                cursor.X += _settings.CellWidth;
            }

            cursor.Y += _settings.CellHeight;
        }
    }

    /// <summary>
    /// Gets the header array.
    /// </summary>
    /// <param name="count">The count.</param>
    /// <param name="increment">The increment.</param>
    /// <param name="angles">The angles.</param>
    /// <returns>double[]</returns>
    internal double[] GetHeaderArray(int count, double increment, double[] angles)
    {
        // Headers start at the first angle and step by increment, e.g. count 4, increment 15 and
        // start 0 give 0, 15, 30, 45. A count of 0 yields only the start angle, and an empty angle
        // set gives a start of 0. The last angle is not used as a bound.
        System.Collections.Generic.List<double> headerArray = new System.Collections.Generic.List<double>();
        double startAngle = angles.FirstOrDefault();
        if (count.Equals(0))
        {
            headerArray.Add(startAngle);
        }
        else
        {
            for (int position = 0; position < count; position++)
            {
                headerArray.Add(position * increment + startAngle);
            }
        }

        return headerArray.ToArray();
    }

    /// <summary>
    /// Draws the frame.
    /// </summary>
    internal void DrawFrameCompleteCanvas()
    {
        // The frame area spans the whole canvas, not the legend-reduced height.
        AoI = new AoI(new Size2D(CanvasWidth, CanvasHeight), _settings.FrameWidth, _settings.DrawFrame);
        DrawFrame();
    }

    /// <summary>
    /// Executes the initialization for testing.
    /// </summary>
    internal void ExecuteInitializationForTesting()
    {
        // Sets up the SVG format, a default-sized canvas and the coordinate system, without
        // building or drawing any table.
        base.Create(GfxFormat.Svg);
        InitializeCanvas();
        GetCoordinateSystem(GetLegendHeight());
    }

    /// <inheritdoc />
    protected override void GetCoordinateSystem(int legendHeight)
    {
        // The drawing area is the canvas less the legend height, which is always 0 for this table.
        AoI = new AoI(new Size2D(CanvasWidth, CanvasHeight - legendHeight), _settings.FrameWidth,
            _settings.DrawFrame);
    }

    /// <inheritdoc />
    protected override void DrawLegend()
    {
    }

    /// <inheritdoc />
    protected override void DrawCoordinateSystem()
    {
    }

    /// <inheritdoc />
    protected override int GetLegendHeight()
    {
        return 0;
    }

}
