/*
 * Renders an emergency lighting spacing table as a bitmap: three header lines, a row of four
 * column pictures, then one row per luminaire mounting height with four distances rounded to two
 * places, plus optional grid lines and frame. Create runs the steps in a fixed order because each
 * step reads fields an earlier one set: sizes and column widths, then the header cursor, then the
 * spacing values, then the per-column text positions. The distances come from an analytics method
 * built in the constructor, using either the escape-route or the anti-panic calculation as the
 * settings choose.
 */
using System.Globalization;
using Dial.PhotometrySuite.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Charts.DataImpl;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.DataTable.Factory;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using System.IO;
using System.Reflection;
using Dial.PhotometrySuite.Gfx.Xaml;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts
{
    /// <summary>
    /// Its layout state lives in fields filled during Create, so the drawing helpers give correct
    /// results only when called from Create in its order.
    /// </summary>
    internal class EmergencySpacingTable : DataTableChart, IEmergencySpacingTable
    {
        #region fields

        private readonly IEmergencySpacingTableDimensionsCalculator _dimensionsCalculator;
        private readonly IEmergencySpacingTableSettings _settings;
        private readonly IEmergencySpacingTableMethod _method;
        /// <summary>
        /// One entry per mounting height, in the same order as LuminaireMountingHeights;
        /// WriteAllImage and DrawCompleteDataTable index it by that position.
        /// </summary>
        private List<EmergencySpacingValues> _values;

        /// <summary>
        /// Horizontal layout in pixels: the left border x equals the largest label height and is
        /// reused as the right margin, _tableWidth spans between the margins, its first quarter is
        /// the mounting-height column, and _subRangeValues is the width of each of the four
        /// distance columns.
        /// </summary>
        private int _verticalBorderLineXLeft;
        private double _tableWidth;
        private float _mountingHeightWidth;
        private double _subRangeValues;

        private SKSize _largestBoundingBox;
        private int _pictureWidth;
        private int _pictureHeight;

        /// <summary>
        /// Left x of the text in each of the four distance columns, set by WriteAllImage and read
        /// by DrawCompleteDataTable.
        /// </summary>
        private float _firstRow;
        private float _secondRow;
        private float _thirstRow;
        private float _fourthRow;
        #endregion

        #region public functions

        /// <param name="photometryData">contains Leo and other necessary variables</param>
        /// <param name="settings">necessary general values for the datatable eg.: table width, mounting heigt...</param>
        public EmergencySpacingTable(IPhotometryData photometryData, IEmergencySpacingTableSettings settings) : base(photometryData, 
        settings)
        {
            // The three text styles are scaled before any measuring, so every later size and
            // position uses the scaled fonts.
            _settings = settings;
            _settings.HeaderSubHeader.AutoScale(_settings.ScaleFactor);
            _settings.TextStyleTabelle.AutoScale(_settings.ScaleFactor);
            _settings.CollumHeaderTable.AutoScale(_settings.ScaleFactor);
            // Sets the flux for the calculations to the first Leo's total flux times the
            // maintenance factor, e.g. 1000 × 0.8 gives 800; First throws if there is no Leo.
            photometryData.ChangeModel.SetOtherTotalFlux(photometryData.ReadModel.Leos.First().TotalFlux * settings.MaintenanceFactor, 0, 0);
            // Created after the flux is set, from the input parameters and this data.
            _method = Analytics.Module.CreateEmergencySpacingTableMethod(_settings.SpacingTableInputParams, photometryData);
            _dimensionsCalculator = new EmergencySpacingTableDimensionsCalculator();
        }

        public override IBitmapWrapper Create(GfxFormat gfxFormat)
        {
            base.Create(gfxFormat);
            // Header texts must be filled before WriteHeader measures and draws them.
            LoadTextsForHeader();
            InitializeCanvas(_settings.Dimensions.Width, _settings.Dimensions.Height);
            DrawBackgroundColor();

            // Frame inset in pixels: the frame width scaled and rounded by Convert.ToInt32 with
            // banker's rounding (2.5 gives 2), or 0 when no frame is drawn or the frame distance
            // is ignored.
            int frameWidth = _settings.DrawFrame ? Convert.ToInt32(_settings.FrameWidth * _settings.ScaleFactor) : 0;
            if (_settings.IgnoreFrameDistance)
            {
                frameWidth = 0;
            }
            // Must run before WriteHeader, which places the mounting-height header from the box
            // size, column width and picture height set here.
            CalculatingTableWidthHeight();

            // Write the header texts
            SKPoint cursor = WriteHeader(frameWidth);

            // Calculate the spacing values based on the input settings
            _values = new List<EmergencySpacingValues>();
            // Needed before WriteAllImage, which measures the first entry to centre the column
            // texts; an empty list of mounting heights makes that index throw.
            _values = _settings.IsEscapeRoute ? CalculateSpacingValuesEscapeRoute() : CalculateSpacingValuesAntiPanic();
            
            // Write tables
            if (_settings.DrawTable)
            {
                // Write coordinate system for the table 
                DrawCoordinateSystem(DrawCompleteDataTable(WriteAllImage(cursor, frameWidth), _values));
            }
            else
            {
                // Without a grid the table top returned by the call is not needed.
                DrawCompleteDataTable(WriteAllImage(cursor, frameWidth), _values);
            }
            if(_settings.DrawFrame)
            {
                // Added after all content, with the area of interest reset to the full canvas.
                DrawFrameCompleteCanvas();
            }

            return new BitmapWrapper(Canvas.Transform());
        }

        public override void ValidateAndThrow()
        {
            // double.Equals, unlike ==, returns true for NaN compared with NaN, so a NaN sum is
            // caught; any other non-zero value returns without throwing.
            var integratedFlux = Data.Calculations.IntegratedFluxes.Sum;
            if(!(integratedFlux.Equals(0.0) || integratedFlux.Equals(double.NaN)))
                return;

            // A zero or NaN flux throws a rendering exception that wraps the flux-is-zero
            // exception as its inner cause.
            var innerException = new LuminaireFluxIsZeroException("idOmega",
                ExceptionAndMessageStrings.LuminaireFluxIsZeroString);
            throw new EmergencySpacingTableRenderingException(string.Empty, ExceptionAndMessageStrings.ConeChartRenderIssueString, innerException);
        }

        /// <summary>
        /// The spacings are worked out from the luminaire flux, so a zero or NaN flux leaves
        /// nothing to tabulate.
        /// </summary>
        public override bool IsAvailable()
        {
            var integratedFlux = Data.Calculations.IntegratedFluxes.Sum;
            var fluxIsZero = integratedFlux.Equals(0.0) || integratedFlux.Equals(double.NaN);
            // Reports the problem through the message handler instead of throwing, unlike
            // ValidateAndThrow.
            if (fluxIsZero)
                Data.MsgHandler.SendMessage(this, new ErrorHandling.Public.MessageEventArgs(ErrorHandling.Public.MessageType.Error, ExceptionAndMessageStrings.LuminaireFluxIsZeroString));
            return !fluxIsZero;
        }
        #endregion

        #region private/internal functions

        /// <summary>
        /// The table has no legend; its grid is drawn by DrawCoordinateSystem(SKPoint) from the
        /// table's top, which only Create knows.
        /// </summary>
        protected override int GetLegendHeight() => 0;

        protected override void DrawLegend()
        {
        }

        protected override void DrawCoordinateSystem()
        {
        }

        /// <summary>
        /// Calculate table position and width/height. Calculate the picture width and height.
        /// </summary>
        private void CalculatingTableWidthHeight()
        {
            // The box covers every mounting-height label in the table style; its height serves as
            // both the left and the right margin.
            _largestBoundingBox = _dimensionsCalculator.GetLargestBoundingBox(_settings.LuminaireMountingHeights, _settings.TextStyleTabelle);
            _verticalBorderLineXLeft = (int)_largestBoundingBox.Height;
            // Math.Sqrt(Math.Pow(x, 2)) yields the absolute value of x. Example with width 800 and
            // box height 20: the left border is 20 and the table width is |800 − 20 − 20| = 760.
            _tableWidth = Math.Sqrt(Math.Pow(_settings.Dimensions.Width - (int)_largestBoundingBox.Height - _verticalBorderLineXLeft, 2));
            var totalWidth = _settings.Dimensions.Width - (int)_largestBoundingBox.Height;
            // The first quarter of the table is the mounting-height column: |20 + 190 − 20| = 190
            // in the example.
            _mountingHeightWidth = (float)Math.Sqrt(Math.Pow((_verticalBorderLineXLeft + (_tableWidth / 4)) - (_verticalBorderLineXLeft), 2));
            // The width from the mounting-height column to the right margin is split into four
            // distance columns: |780 − 210| / 4 = 142.5, so 210 + 4 × 142.5 ends at the right
            // margin, 780.
            _subRangeValues = Math.Sqrt(Math.Pow(totalWidth - (_verticalBorderLineXLeft + (_tableWidth / 4)), 2)) / 4;

            // Pictures are square, an eighth of the smaller canvas side, e.g. min(800, 600) / 8 =
            // 75 by integer division.
            var squaredDimension = Math.Min(_settings.Dimensions.Width, _settings.Dimensions.Height);
            _pictureWidth = squaredDimension / 8;
            _pictureHeight = squaredDimension / 8;
        }

        /// <summary>
        /// Calculates the spacing values for an escape route luminaire. 
        /// </summary>
        /// <returns>List of calculated spacing values</returns>
        private List<EmergencySpacingValues> CalculateSpacingValuesEscapeRoute()
        {
            // Each mounting height yields one entry in input order. Both modes pass the four
            // distances in the same positions: transverse to wall or border, transverse to
            // transverse, axial to axial, and axial to wall or border.
            var result = _settings.LuminaireMountingHeights
                .Select(height => _method.CalculateEntry(height))
                .ToList()
                .Select(t => new EmergencySpacingValues(
                    t.DistanceWallTransverse,
                    t.DistanceTransverseTransverse,
                    t.DistanceAxialAxial,
                    t.DistanceAxialWall))
                .ToList();

            return result;
        }

        /// <summary>
        /// Calculates the spacing values for an anti-panic luminaire. 
        /// </summary>
        /// <returns>List of calculated spacing values</returns>
        private List<EmergencySpacingValues> CalculateSpacingValuesAntiPanic()
        {
            // Same mapping as the escape route, using the anti-panic alternative distances.
            var result = _settings.LuminaireMountingHeights
                .Select(height => _method.CalculateAntiPanicDistancesAlternativeLuminaireLuminaireDistances(height))
                .ToList()
                .Select(t => new EmergencySpacingValues(
                    t.DistanceBorderTransverse,
                    t.DistanceTransverseTransverse,
                    t.DistanceAxialAxial,              
                    t.DistanceBorderAxial))
                .ToList();

            return result;
        }

        /// <summary>
        /// Draws the base rectangle (background color).
        /// </summary>
        private void DrawBackgroundColor()
        {
            // A fill-only rectangle over the whole canvas, with a transparent stroke and the frame
            // fill colour.
            IStrokeAndFillStyle style = Gfx.StrokeAndFillStyle(1.0, DialColors.Transparent, Settings.FrameFillColor);
            // Text backgrounds get the same colour, so text boxes match the canvas fill.
            _settings.TextStyleTabelle.Background = new DialColorWrapper(_settings.FrameFillColor);
            _settings.HeaderSubHeader.Background = new DialColorWrapper(_settings.FrameFillColor);
            _settings.CollumHeaderTable.Background = new DialColorWrapper(_settings.FrameFillColor);
            Canvas.Childrens.Add(Gfx.Rectangle(new Point2D(0, 0),
                new Size2D(_settings.Dimensions.Width, _settings.Dimensions.Height), style, null));
        }

        /// <summary>
        /// Loads the text and background settings for the headertexts.
        /// </summary>
        private void LoadTextsForHeader()
        {
            // Empty texts get defaults and non-empty ones are kept. The results are written back
            // into the settings, so a later Create finds them filled and keeps them.
            var type = _settings.IsEscapeRoute
                ? Defaults.EmergencySpacingTableEscapeRoute
                : Defaults.EmergencySpacingTableAntiPanicField;
            _settings.TextForHeader = string.IsNullOrEmpty(_settings.TextForHeader)
                ? string.Format(Defaults.EmergencySpacingTableHeader, type)
                : _settings.TextForHeader;
            _settings.TextForEscapeRoutesCenter = string.IsNullOrEmpty(_settings.TextForEscapeRoutesCenter)
                ? string.Format(Defaults.EmergencySpacingEscapeRoutesCenter, type,
                    Math.Round(_settings.SpacingTableInputParams.EMinCenterLine, 2).ToString(CultureInfo
                        .CurrentCulture))
                : _settings.TextForEscapeRoutesCenter;
            
            // A custom text with a {0} placeholder is formatted with the unrounded value, while
            // the default text uses the value rounded to two places in the current culture.
            if (_settings.TextForEscapeRoutesCenter.Contains("{0}"))
            {
                _settings.TextForEscapeRoutesCenter =
                    string.Format(_settings.TextForEscapeRoutesCenter, _settings.SpacingTableInputParams.EMinCenterLine);
            }

            _settings.TextForMaintenanceFactor = string.IsNullOrEmpty(_settings.TextForMaintenanceFactor)
                ? string.Format(Defaults.EmergencySpacingMaintenanceFactor,
                    Math.Round(_settings.MaintenanceFactor, 2).ToString(CultureInfo.CurrentCulture))
                : _settings.TextForMaintenanceFactor;

            if (_settings.TextForMaintenanceFactor.Contains("{0}"))
            {
                _settings.TextForMaintenanceFactor =
                    string.Format(_settings.TextForMaintenanceFactor, _settings.MaintenanceFactor);
            }

            _settings.HeaderMountingHeight = string.IsNullOrEmpty(_settings.HeaderMountingHeight)
                ? Defaults.MountingHeight
                : _settings.HeaderMountingHeight;

        }

        /// <summary>
        /// Writes the headertexts and logos banner with the specified background settings.
        /// </summary>
        /// <param name="frameWidth">Frame width to calculate distance between header texts and frame.</param>
        private SKPoint WriteHeader(int frameWidth)
        {
            // All three header lines step down by the height measured for the first header text.
            var subHeaderBoundingBox = _dimensionsCalculator.GetBoundingBox(_settings.TextForHeader, _settings.HeaderSubHeader);
            
            // Starts at the frame inset, 5 pixels lower.
            var cursor = new SKPoint(frameWidth, frameWidth + 5);
            // Header Texts and Images
            Canvas.Childrens.Add(Gfx.Text(_settings.TextForHeader, cursor.X, cursor.Y, CanvasWidth, _settings.HeaderSubHeader, false, null, _settings.HeaderHeight));
            cursor.Y += subHeaderBoundingBox.Height;
            Canvas.Childrens.Add(Gfx.Text(_settings.TextForEscapeRoutesCenter, cursor.X, cursor.Y, CanvasWidth, _settings.HeaderSubHeader, false, null, _settings.HeaderHeight));
            cursor.Y += subHeaderBoundingBox.Height;
            Canvas.Childrens.Add(Gfx.Text(_settings.TextForMaintenanceFactor, cursor.X, cursor.Y, CanvasWidth, _settings.HeaderSubHeader, false, null, 0));
            // The extra half step leaves a gap before the picture row; the cast truncates, e.g. 18
            // × 1.5 = 27.
            cursor.Y += (int)(subHeaderBoundingBox.Height * 1.5);

            //Header mounthing-height- picture
            Canvas.Childrens.Add(Gfx.Text(_settings.HeaderMountingHeight, _largestBoundingBox.Width + _mountingHeightWidth / 2 - _dimensionsCalculator.GetBoundingBox(_settings.HeaderMountingHeight, _settings.CollumHeaderTable).Width / 2, cursor.Y + _pictureHeight - _largestBoundingBox.Height / 2, CanvasWidth, _settings.CollumHeaderTable, false, null, 0));
            
            // The returned Y is still the top of the picture row. The mounting-height header above
            // only borrows it to sit near the row's bottom, centred in the first column.
            return cursor;
        }

        /// <summary>
        /// Writes all the four headerimages.
        /// </summary>
        /// <param name="cursor">x,y position, where to draw the picture</param>
        /// <param name="frameWidth">Frame width to calculate distance between header texts and frame.</param>
        private SKPoint WriteAllImage(SKPoint cursor, int frameWidth)
        {
            //the four column images are placed in between each other in total image width.
            var tablewidth = _verticalBorderLineXLeft + _tableWidth / 4;

            // The width of the first entry's border-to-axial distance text is used to centre the
            // text in all four columns.
            var distanceTextBoundingBox = _dimensionsCalculator.GetBoundingBox(Math.Round(_values[0].DistanceBorderAxial, 2).ToString(CultureInfo.CurrentCulture), _settings.TextStyleTabelle);

            using (var imageStream = new MemoryStream(Defaults.VerticalToWall))
            using (var imageObject = SKBitmap.Decode(imageStream))
            {
                // Pictures are centred in their column: 210 + (142.5 − 75) / 2 = 243.75 in the
                // example. This first picture is decoded from bytes, resized to the picture size
                // and re-encoded as PNG before it is drawn.
                cursor.X = (float)tablewidth + (float)((_subRangeValues - _pictureWidth) / 2);
                var resizedPicture = imageObject.Resize(new SKImageInfo(_pictureWidth, _pictureHeight), SKFilterQuality.High);
                using (SKImage img = SKImage.FromBitmap(resizedPicture))
                using (SKData d = img.Encode(SKEncodedImageFormat.Png, 100))
                {
                    var imageDataArray0 = d.ToArray();
                    Canvas.Childrens.Add(Gfx.Image((int)cursor.X, (int)cursor.Y, _pictureWidth, _pictureHeight, imageDataArray0));
                    // A column's text x is its left edge plus half the spare width, each term
                    // truncated to int; columns two to four add one to three column widths.
                    _firstRow = (int)tablewidth + (int)((_subRangeValues - distanceTextBoundingBox.Width) / 2);
                    cursor.X = cursor.X + (float)_subRangeValues;
                }
            }

            Canvas.Childrens.Add(Gfx.Image((int)cursor.X, (int)cursor.Y, _pictureWidth, _pictureHeight, Defaults.VerticalToLuminaire));
            _secondRow = (int)tablewidth + (int)((_subRangeValues - distanceTextBoundingBox.Width) / 2) + (int)_subRangeValues;
            cursor.X = cursor.X + (float)_subRangeValues;

            Canvas.Childrens.Add(Gfx.Image((int)cursor.X, (int)cursor.Y, _pictureWidth, _pictureHeight, Defaults.HorizontalToLuminaire));
            _thirstRow = (int)tablewidth + (int)((_subRangeValues - distanceTextBoundingBox.Width) / 2) + (int)(_subRangeValues * 2);
            cursor.X = cursor.X + (float)_subRangeValues;

            Canvas.Childrens.Add(Gfx.Image((int)cursor.X, (int)cursor.Y, _pictureWidth, _pictureHeight, Defaults.HorizontalToWall));
            _fourthRow = (int)tablewidth + (int)((_subRangeValues - distanceTextBoundingBox.Width) / 2) + (int)(_subRangeValues * 3);
            cursor.X = cursor.X + (float)_subRangeValues;
            // Content below starts after the pictures plus a gap of a tenth of their height, at
            // the frame inset.
            cursor.Y = cursor.Y + _pictureHeight + _pictureHeight / 10;
            cursor.X = frameWidth;

            return cursor;
        }

        /// <summary>
        /// Draws the table of input heights and distances for a luminaire.
        /// </summary>
        /// <param name="cursor">Cursor, where to draw the picture</param>
        /// <param name="entries">Calculated spacing values, one per mounting height</param>
        private SKPoint DrawCompleteDataTable(SKPoint cursor, List<EmergencySpacingValues> entries)
        {
            // Clone the cursor here but don't use it further on. Just return.
            var dummyCursor = cursor;

            // Row pitch is half the remaining height per mounting height plus half a label height;
            // height 600, top 200, four heights and box height 20 give 400 / 4 / 2 + 10 = 60.
            var interdistance = ((_settings.Dimensions.Height - cursor.Y) / _settings.LuminaireMountingHeights.Count) / 2 + (_largestBoundingBox.Height / 2);

            // Rows start half a pitch down, so in the example the texts sit at 230, 290, 350 and
            // 410.
            cursor.Y += interdistance / 2;
            for (int i = 0; i < _settings.LuminaireMountingHeights.Count; i++)
            {
                cursor.X = _largestBoundingBox.Width;
                // Entries are indexed by mounting-height position, which matches the order in
                // which the values were calculated.
                Canvas.Childrens.Add(Gfx.Text(_settings.LuminaireMountingHeights[i].ToString(CultureInfo.CurrentCulture), _largestBoundingBox.Width + _mountingHeightWidth / 2, cursor.Y, CanvasWidth, _settings.TextStyleTabelle, false, null, _settings.HeaderHeight));
                Canvas.Childrens.Add(Gfx.Text(Math.Round(entries[i].DistanceBorderTransverse, 2).ToString(CultureInfo.CurrentCulture), _firstRow, cursor.Y, CanvasWidth, _settings.TextStyleTabelle, false, null, _settings.HeaderHeight));
                Canvas.Childrens.Add(Gfx.Text(Math.Round(entries[i].DistanceTransverseTransverse, 2).ToString(CultureInfo.CurrentCulture), _secondRow, cursor.Y, CanvasWidth, _settings.TextStyleTabelle, false, null, _settings.HeaderHeight));
                Canvas.Childrens.Add(Gfx.Text(Math.Round(entries[i].DistanceAxialAxial, 2).ToString(CultureInfo.CurrentCulture), _thirstRow, cursor.Y, CanvasWidth, _settings.TextStyleTabelle, false, null, _settings.HeaderHeight));
                Canvas.Childrens.Add(Gfx.Text(Math.Round(entries[i].DistanceBorderAxial, 2).ToString(CultureInfo.CurrentCulture), _fourthRow, cursor.Y, CanvasWidth, _settings.TextStyleTabelle, false, null, _settings.HeaderHeight));
                cursor.Y += interdistance;
            }

            // Returns the unchanged table top for DrawCoordinateSystem(SKPoint), not the position
            // after the last row.
            return dummyCursor;
        }

        /// <summary>
        /// Draws the grid from the table top. Its row pitch, half the label height plus half the
        /// remaining height per row, equals the text pitch. The example gives row lines at 200,
        /// 260, 320 and 380, the bottom at 440, and the texts halfway between.
        /// </summary>
        private void DrawCoordinateSystem(SKPoint dummyCursor)
        {
            var bottomPoint = dummyCursor;
            var interdistance = ((_settings.Dimensions.Height - bottomPoint.Y) / _settings.LuminaireMountingHeights.Count) / 2;

            var topPoint = bottomPoint.Y;
            var style = new StrokeStyle(_settings.TableWidth, _settings.TableColor);
            for (int i = 0; i < _settings.LuminaireMountingHeights.Count; i++)
            {
                bottomPoint.X = _largestBoundingBox.Width;
                // Each row's top line runs from the left margin to the right margin.
                Canvas.Childrens.Add(Gfx.Line(new Point2D((int)_largestBoundingBox.Height, (int)bottomPoint.Y), new Point2D(_settings.Dimensions.Width - (int)_largestBoundingBox.Height, (int)bottomPoint.Y), style));
                bottomPoint.Y += (_largestBoundingBox.Height / 2);
                bottomPoint.Y += interdistance;
            }

            var bottom = bottomPoint.Y;

            //vertical column separator lines
            for (int i = 1; i < 4; i++)
            {
                // Separators between the four distance columns sit at the mounting-height column
                // edge plus one to three column widths: 352, 495 and 637 in the example after
                // truncation.
                Canvas.Childrens.Add(Gfx.Line(new Point2D((int)((_tableWidth / 4) + (_subRangeValues * i)) + _verticalBorderLineXLeft, (int)topPoint), new Point2D((int)((_tableWidth / 4) + (_subRangeValues * i)) + _verticalBorderLineXLeft, (int)bottom), style));
            }
            // Line between the mounting-height column and the first distance column, at 210 in the
            // example.
            Canvas.Childrens.Add(Gfx.Line(new Point2D((int)(_verticalBorderLineXLeft + (_tableWidth / 4)), (int)topPoint), new Point2D((int)(_verticalBorderLineXLeft + (_tableWidth / 4)), (int)bottomPoint.Y), style));

            //vertical left line
            Canvas.Childrens.Add(Gfx.Line(new Point2D(_verticalBorderLineXLeft, (int)topPoint), new Point2D(_verticalBorderLineXLeft, (int)bottomPoint.Y), style));

            //bottom horizontal line
            Canvas.Childrens.Add(Gfx.Line(new Point2D(_verticalBorderLineXLeft, (int)bottomPoint.Y), new Point2D(_settings.Dimensions.Width - (int)_largestBoundingBox.Height, (int)bottomPoint.Y), style));

            //vertical right line
            Canvas.Childrens.Add(Gfx.Line(new Point2D(_settings.Dimensions.Width - (int)_largestBoundingBox.Height, (int)topPoint), new Point2D(_settings.Dimensions.Width - (int)_largestBoundingBox.Height, (int)bottomPoint.Y), style));
        }

        protected override void GetCoordinateSystem(int legendHeight)
        {
            // The area of interest covers the canvas less the legend height passed in.
            AoI = new AoI(new Size2D(CanvasWidth, CanvasHeight - legendHeight), _settings.FrameWidth, _settings.DrawFrame);
        }

        internal void DrawFrameCompleteCanvas()
        {
            // Rebuilds the area over the whole canvas before drawing, so the frame encloses all
            // content.
            AoI = new AoI(new Size2D(CanvasWidth, CanvasHeight), _settings.FrameWidth, _settings.DrawFrame);
            DrawFrame();
        }
        #endregion
    }
}
