/*
 * Draws a UGR (unified glare rating) table as a bitmap from photometry data and the table
 * settings. IsAvailable and ValidateAndThrow apply the same flux, symmetry and indirect-light
 * checks: the first reports them as messages, the second throws on the first failure. Create
 * builds a UGR calculator, reads its results and reflection grid, and sizes the cells. It then
 * draws the header, the table, the footer and the frame, stacking each section below the previous
 * one. The calls must stay in this order: DrawHeader sets _headerHeight and DrawUgrValues sets
 * _emptyRows, and DrawTable and DrawFooter use both to place the rows that follow.
 */
using System;
using System.Globalization;
using Dial.PhotometrySuite.Analytics;
using Dial.PhotometrySuite.Analytics.DataInterface;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Charts
{
    internal class UgrTableChartV2 : DataTableChart, IUgrTableChart, IChart
    {
        /// <summary>
        /// Every text style on these settings is scaled in the constructor and changed in place,
        /// and some frame flags are set on it while drawing.
        /// </summary>
        private readonly IUgrTableSettings _settings;
        /// <summary>
        /// Taken from the height of the bounding box measured over all UGR value strings.
        /// </summary>
        private int _cellHeight;
        private int _cellWidth;
        private int _dataColumnWidth;
        /// <summary>
        /// Number of spacer rows DrawUgrValues puts between groups of room heights. DrawTable and
        /// DrawFooter add it to their vertical offsets, so it is only valid after DrawUgrValues has
        /// run.
        /// </summary>
        private int _emptyRows;
        private int _firstColumnWidth;
        /// <summary>
        /// Half of the first column, which holds the X and Y room size labels side by side. It
        /// divides evenly because _firstColumnWidth is forced to be even.
        /// </summary>
        private int _halfFirstColumnWidth;
        private int _headerHeight;
        /// <summary>
        /// Rows of the calculator's reflection grid, one per reflection combination.
        /// _reflectionSurfaces is its column count, one per surface.
        /// </summary>
        private int _reflectionCount;
        private int _reflectionSurfaces;
        private IUgrMethod _ugrCalculation;
        private IUgrTableResults _ugrTableResults;

        public UgrTableChartV2(IPhotometryData data, IUgrTableSettings settings) : base(data, settings)
        {
            _settings = settings;

            // Scaling happens once, here, so every later measurement in CalculateCellDimensions
            // and DrawHeader uses the scaled fonts.
            _settings.TableHeader.AutoScale(_settings.ScaleFactor);
            _settings.ReflectionRowHeader.AutoScale(_settings.ScaleFactor);
            _settings.ReflectionValues.AutoScale(_settings.ScaleFactor);
            _settings.UgrValuesColumnHeader.AutoScale(_settings.ScaleFactor);
            _settings.Default.AutoScale(_settings.ScaleFactor);
            _settings.UgrValuesRowHeader.AutoScale(_settings.ScaleFactor);
            _settings.TableFooter.AutoScale(_settings.ScaleFactor);
            _settings.VariationOfObserverPosition.AutoScale(_settings.ScaleFactor);
            _settings.StandardTableAndCorrectionSummand.AutoScale(_settings.ScaleFactor);
        }

        public override bool IsAvailable()
        {
            var iFlux = Data.Calculations.IntegratedFluxes.Sum;

            // Only the first entry of Leos is checked for zero lamp flux.
            var lightFluxIsZero = Data.ReadModel.Leos[0].Photometry.TotalFlux.Equals(0);
            // double.Equals, unlike ==, returns true when both values are NaN, so a NaN sum also
            // counts as zero flux.
            var luminaireFluxIsZero = iFlux.Equals(0) || iFlux.Equals(double.NaN);
            // Only the two rotational symmetry types are accepted. Any other symmetry makes the
            // table unavailable.
            var symmetryIsInvalid = Data.Symmetry != LdtSymmetry.RotAboutOneAxisAnd180DegreeSym &&
                                    Data.Symmetry != LdtSymmetry.RotAboutBothAxis;
            var isIndirectOnly = Data.Calculations.IntegratedFluxes.LdcType == LdcType.IndirectIn;

            // All four checks send their messages before the result is returned, so every failing
            // condition is reported, not just the first.
            if (lightFluxIsZero)
                Data.MsgHandler.SendMessage(this,
                    new MessageEventArgs(MessageType.Warning, ExceptionAndMessageStrings.LampFluxIsZeroString));

            if (luminaireFluxIsZero)
                Data.MsgHandler.SendMessage(this,
                    new MessageEventArgs(MessageType.Warning, ExceptionAndMessageStrings.LuminaireFluxIsZeroString));

            if (symmetryIsInvalid)
                Data.MsgHandler.SendMessage(this,
                    new MessageEventArgs(MessageType.Warning, ExceptionAndMessageStrings.SymmetryIsMissingString));

            // An indirect-only distribution is reported at SevereWarning level. The other checks
            // use Warning.
            if (isIndirectOnly)
                Data.MsgHandler.SendMessage(this,
                    new MessageEventArgs(MessageType.SevereWarning, ExceptionAndMessageStrings.LightDistributionIsIndirectOnlyString));

            // When custom reflections are supplied, the table is available only if there are
            // exactly 15 of them. Without them, the calculator's own reflections are used and the
            // length does not matter.
            return _settings.Reflections != null
                ? !luminaireFluxIsZero && !lightFluxIsZero &&
                  !symmetryIsInvalid && !isIndirectOnly && _settings.Reflections.Length == 15
                : !luminaireFluxIsZero && !lightFluxIsZero &&
                  !symmetryIsInvalid && !isIndirectOnly;
        }

        /// <summary>
        /// Checks only luminaire flux, symmetry and indirect-only, in that order. The first failure
        /// is wrapped as the inner exception of a UgrTableChartRenderingException. Lamp flux and
        /// reflection count are not checked here.
        /// </summary>
        public override void ValidateAndThrow()
        {
            var iFlux = Data.Calculations.IntegratedFluxes.Sum;
            if (iFlux.Equals(0) || iFlux.Equals(double.NaN))
            {
                var exceptionOne = new LuminaireFluxIsZeroException("idOmega",
                    ExceptionAndMessageStrings.LuminaireFluxIsZeroString);
                throw new UgrTableChartRenderingException(string.Empty,
                    ExceptionAndMessageStrings.UgrTableChartRenderIssueString, exceptionOne);
            }

            if (Data.Symmetry != LdtSymmetry.RotAboutOneAxisAnd180DegreeSym &&
                Data.Symmetry != LdtSymmetry.RotAboutBothAxis)
            {
                var exceptionTwo = new SymmetryIsMissingException("Symmetry",
                    ExceptionAndMessageStrings.SymmetryIsMissingString);
                throw new UgrTableChartRenderingException(string.Empty,
                    ExceptionAndMessageStrings.UgrTableChartRenderIssueString, exceptionTwo);
            }

            if (Data.Calculations.IntegratedFluxes.LdcType == LdcType.IndirectIn)
            {
                var exceptionThree = new IsIndirectOnlyException("Symmetry",
                    ExceptionAndMessageStrings.LightDistributionIsIndirectOnlyString);
                throw new UgrTableChartRenderingException(string.Empty,
                    ExceptionAndMessageStrings.UgrTableChartRenderIssueString, exceptionThree);
            }
        }

        public override IBitmapWrapper Create(GfxFormat gfxFormat)
        {
            base.Create(gfxFormat);
            InitializeCanvas();
            // GetLegendHeight returns 0, so the area of interest covers the whole canvas height.
            GetCoordinateSystem(GetLegendHeight());

            // Uses the custom reflections when supplied; otherwise the calculator falls back to
            // its own set.
            _ugrCalculation = _settings.Reflections != null
                ? Analytics.Module.CreateUgrCalculator(Data, _settings.SpaceToHeightRatio, 0.0, _settings.Reflections, 2.0)
                : Analytics.Module.CreateUgrCalculator(Data, _settings.SpaceToHeightRatio, 0.0, 2.0);

            _ugrTableResults = _ugrCalculation.GetUgrTableResults();
            // Dimension 0 of the reflection grid is the reflection combination and dimension 1 is
            // the surface. DrawReflections indexes it as [combination, surface].
            _reflectionCount = _ugrCalculation.Reflections.GetLength(0);
            _reflectionSurfaces = _ugrCalculation.Reflections.GetLength(1);

            // Must run after the results are read, because cell widths are measured from the UGR
            // value strings.
            CalculateCellDimensions();

            // The frame width is scaled and rounded to whole pixels. It is 0 when no frame is
            // drawn, so the content starts at the canvas edge.
            var frameWidth = _settings.DrawFrame
                ? Convert.ToInt32(_settings.FrameWidth * _settings.ScaleFactor)
                : 0;

            // Order matters: DrawHeader sets _headerHeight, and DrawTable (through DrawUgrValues)
            // sets _emptyRows before DrawFooter computes its start row.
            DrawHeader(frameWidth);
            DrawTable(frameWidth);
            DrawFooter(frameWidth);
            DrawFrame();

            return new BitmapWrapper(Canvas.Transform());
        }

        internal void CalculateCellDimensions()
        {
            var boundingBoxCharacterTwo = new SKSize(0, 0);
            // Each value is measured at one decimal in the default style. The running box is
            // passed back in on every call, so the result reflects all values rather than only the
            // last.
            foreach (var correctionValue in _ugrTableResults.UgrValues.Values)
            {
                foreach (var value in correctionValue)
                {
                    boundingBoxCharacterTwo =
                        MeasureBoundingBox(Math.Round(value, 1).ToString(CultureInfo.InvariantCulture),
                            boundingBoxCharacterTwo, _settings.Default);
                }
            }

            var boundingBoxCorrection = MeasureBoundingBox(_settings.TextForCorrectionSummand,
                new SKSize(0, 0), _settings.StandardTableAndCorrectionSummand);

            var boundingBoxStandard = MeasureBoundingBox(_settings.TextForStandardTable,
                new SKSize(0, 0), _settings.StandardTableAndCorrectionSummand);

            // Adds a 5% margin to the widths of the correction summand and standard table labels,
            // since both appear in the first column.
            var correctionSummandWithMargin = boundingBoxCorrection.Width + boundingBoxCorrection.Width * 0.05;
            var tableNameWithMargin = boundingBoxStandard.Width + boundingBoxStandard.Width * 0.05;

            var characterTwoWidth = Convert.ToInt32(boundingBoxCharacterTwo.Width);
            var marginFactor = 5;
            // The first column starts at five value widths and grows to fit either label with its
            // margin.
            _firstColumnWidth = marginFactor * characterTwoWidth;

            if (correctionSummandWithMargin > _firstColumnWidth)
                _firstColumnWidth = Convert.ToInt32(correctionSummandWithMargin);

            if (tableNameWithMargin > _firstColumnWidth)
                _firstColumnWidth = Convert.ToInt32(tableNameWithMargin);

            // One cell per reflection combination for each of the two view blocks. Example: a 5 by
            // 3 grid has Length 15, giving 2 * 15 / 3 = 10 cells.
            var numberOfCells = 2 * _ugrCalculation.Reflections.Length / _reflectionSurfaces;

            // The width left after reserving one value width per cell and the first column is
            // shared out evenly by integer division, and one value width is added back. Example:
            // canvas 800, value width 30, first column 150, 10 cells gives 800 - 300 - 150 = 350,
            // then 350 / 10 + 30 = 65.
            var reflectionCellsWidth = CanvasWidth - numberOfCells * characterTwoWidth;
            reflectionCellsWidth -= _firstColumnWidth;

            var reflectionCellActualWidth = reflectionCellsWidth / numberOfCells + characterTwoWidth;

            // Odd widths are lowered by one, so 65 becomes 64.
            _cellWidth = reflectionCellActualWidth % 2 == 0
                ? reflectionCellActualWidth
                : reflectionCellActualWidth - 1;

            _cellHeight = Convert.ToInt32(boundingBoxCharacterTwo.Height);

            // The first column takes whatever the cells leave, so the row fills the canvas width.
            // Continuing the example: 150 + (800 - (150 + 64 * 2 * 15 / 3)) = 150 + (800 - 790) =
            // 160.
            _firstColumnWidth += CanvasWidth -
                                 (_firstColumnWidth + _cellWidth * 2 * _ugrCalculation.Reflections.Length /
                                  _reflectionSurfaces);

            // Kept even so _halfFirstColumnWidth splits it exactly. An odd result loses one pixel
            // at the right edge.
            _firstColumnWidth = _firstColumnWidth % 2 == 0 ? _firstColumnWidth : _firstColumnWidth - 1;

            // Width of one view direction's block: one cell per reflection combination.
            _dataColumnWidth = _reflectionCount * _cellWidth;
            _halfFirstColumnWidth = _firstColumnWidth / 2;
        }

        internal void DrawHeader(int frameWidth)
        {
            var headerCursor = new SKPoint(frameWidth, frameWidth);
            var result = MeasureText(_settings.TextForHeader, _settings.TableHeader.FontName,
                _settings.TableHeader.FontSize, _settings.TableHeader.FontType, _settings.TableHeader.FontWeight);
            // The measured header height is where DrawTable starts the reflection rows.
            _headerHeight = Convert.ToInt32(result.Height);
            Canvas.Childrens.Add(
                Gfx.Text(_settings.TextForHeader, headerCursor.X, headerCursor.Y, CanvasWidth, _settings.TableHeader, false, clipPath:null,_headerHeight));
        }

        internal void DrawTable(int frameWidth)
        {
            // Each section moves the cursor down by exactly the rows it drew: one per surface, two
            // header rows, then one per room dimension plus the spacer rows.
            var tableCursor = new SKPoint(frameWidth, _headerHeight);
            DrawReflections(tableCursor);
            tableCursor.Y += _reflectionSurfaces * _cellHeight;
            tableCursor.X = frameWidth;
            DrawColumnHeader(tableCursor);
            tableCursor.Y += 2 * _cellHeight;
            tableCursor.X = frameWidth;
            DrawUgrValues(tableCursor);
            // _emptyRows is only correct here because DrawUgrValues, called just before, resets
            // and counts it.
            tableCursor.Y += (_ugrCalculation.Dimensions.GetLength(0) + _emptyRows) * _cellHeight;
            tableCursor.X = frameWidth;
            DrawObserverPositionVariation(tableCursor);
        }

        internal void DrawReflections(SKPoint cursor)
        {
            var y = cursor.Y;
            // One row per surface. Surfaces 0, 1 and 2 get the ceiling, walls and floor labels,
            // and any further surface gets an empty label.
            for (var i = 0; i < _reflectionSurfaces; i++)
            {
                var text = string.Empty;
                float x = cursor.X;
                switch (i)
                {
                    case 0:
                        text = _settings.TextForCeiling;
                        break;
                    case 1:
                        text = _settings.TextForWalls;
                        break;
                    case 2:
                        text = _settings.TextForFloor;
                        break;
                }

                Canvas.Childrens.Add(
                    Gfx.Text(text, x, y, _firstColumnWidth, _settings.ReflectionRowHeader, false, clipPath: null, _cellHeight));
                x = cursor.X + _firstColumnWidth;

                // The inner loop runs over all combinations twice. When k reaches the last one, it
                // is set to -1 (the increment makes it 0) and skip is cleared, so the same
                // percentages repeat under the endwise block. With 5 combinations this draws 10
                // cells.
                var skip = true;
                for (var k = 0; k < _reflectionCount; k++)
                {
                    // Reflection factors are shown as percentages in invariant culture, e.g. 0.7
                    // becomes "70". They are not rounded.
                    Canvas.Childrens.Add(Gfx.Text(
                        (_ugrCalculation.Reflections[k, i] * 100.0).ToString(CultureInfo.InvariantCulture),
                        x, y, _cellWidth, _settings.ReflectionValues, false, clipPath: null, _cellHeight));
                    x += _cellWidth;
                    if (k + 1 == _reflectionCount)
                    {
                        if (skip)
                        {
                            k = -1;
                            skip = false;
                        }
                    }
                }

                y += _cellHeight;
            }
        }

        internal void DrawColumnHeader(SKPoint cursor)
        {
            var y = cursor.Y;

            // Frame flags on this local style are changed between cells so that the header cells
            // together form the grid lines.
            var procedureUgrTableColumnHeader =
                new TextStyle(_settings.UgrValuesColumnHeader)
                {
                    DrawCellFrame = DrawCellFrame.LeftRight |
                                    DrawCellFrame.Top
                };

            // The first row holds the room size title across the whole first column. The second
            // row splits that column into X and Y halves.
            Canvas.Childrens.Add(Gfx.Text(_settings.TextForRoomSizeColumn, cursor.X, y, _firstColumnWidth, procedureUgrTableColumnHeader, false, clipPath: null, _cellHeight));
            y += _cellHeight;

            procedureUgrTableColumnHeader.DrawCellFrame =
                DrawCellFrame.Left | DrawCellFrame.Bottom;
            Canvas.Childrens.Add(Gfx.Text(
                "X", cursor.X, y,
                _halfFirstColumnWidth, procedureUgrTableColumnHeader, false, clipPath: null,_cellHeight));

            procedureUgrTableColumnHeader.DrawCellFrame =
                DrawCellFrame.Right | DrawCellFrame.Bottom;
            Canvas.Childrens.Add(Gfx.Text("Y",
                cursor.X + _halfFirstColumnWidth, y,
                _halfFirstColumnWidth, procedureUgrTableColumnHeader, false, clipPath: null, _cellHeight));

            // SKPoint is a struct passed by value, so moving the cursor here does not affect the
            // caller's cursor.
            cursor.X += _firstColumnWidth;

            y = cursor.Y;

            procedureUgrTableColumnHeader.DrawCellFrame = DrawCellFrame.Right;

            // Crosswise and endwise titles each span one data block of _dataColumnWidth.
            Canvas.Childrens.Add(
                Gfx.Text(_settings.TextForCrosswiseColumn, cursor.X, y, _dataColumnWidth,
                    procedureUgrTableColumnHeader, false, clipPath: null,_cellHeight));
            Canvas.Childrens.Add(Gfx.Text(_settings.TextForEndwiseColumn, cursor.X + _dataColumnWidth, y,
                _dataColumnWidth, procedureUgrTableColumnHeader, false, clipPath: null, _cellHeight));


            procedureUgrTableColumnHeader.DrawCellFrame =
                DrawCellFrame.Right | DrawCellFrame.Bottom;

            // The empty second-row cells under the block titles draw the right and bottom borders
            // of each block.
            Canvas.Childrens.Add(Gfx.Text(string.Empty, cursor.X, y + _cellHeight, _dataColumnWidth,
                procedureUgrTableColumnHeader, false, clipPath: null, _cellHeight));
            Canvas.Childrens.Add(Gfx.Text(string.Empty, cursor.X + _dataColumnWidth, y + _cellHeight,
                _dataColumnWidth, procedureUgrTableColumnHeader, false, clipPath: null, _cellHeight));
        }

        internal void DrawUgrValues(SKPoint cursor)
        {
            var styleProcedureUgrTable =
                new TextStyle(_settings.Default)
                {
                    DrawCellFrame = DrawCellFrame.Left
                };

            var styleRoomReflectionsRow =
                new TextStyle(_settings.Default)
                {
                    DrawCellFrame = DrawCellFrame.Right
                };

            // lastHeight starts at 0, so the first height group is not preceded by a spacer row.
            // Rows are grouped by a change in Dimensions[i, 0].
            var lastHeight = 0;
            _emptyRows = 0;
            for (var i = 0; i < _ugrCalculation.Dimensions.GetLength(0); i++)
            {
                float x = cursor.X;
                var heightValue = _ugrCalculation.Dimensions[i, 0];
                // Example: rows (2,2), (2,3), (4,2). Row 0 prints "2H", row 1 prints only its Y
                // label, and row 2 switches to 4, so a spacer row is drawn first and _emptyRows
                // becomes 1.
                if (lastHeight != heightValue)
                {
                    // The spacer row draws empty cells with left frames at the first column and at
                    // the start of each block, plus one past the second block, so the vertical
                    // lines continue through the gap.
                    if (lastHeight != 0)
                    {
                        Canvas.Childrens.Add(Gfx.Text(string.Empty, x, cursor.Y, _halfFirstColumnWidth,
                            styleProcedureUgrTable, false, clipPath: null, _cellHeight));

                        var x2 = cursor.X + _firstColumnWidth;

                        Canvas.Childrens.Add(Gfx.Text(string.Empty, x2, cursor.Y, _cellWidth,
                            styleProcedureUgrTable, false, clipPath: null, _cellHeight));

                        Canvas.Childrens.Add(Gfx.Text(string.Empty, x2 + _reflectionCount * _cellWidth, cursor.Y,
                            _cellWidth, styleProcedureUgrTable, false, clipPath: null, _cellHeight));

                        Canvas.Childrens.Add(Gfx.Text(
                            string.Empty, x2 + 2 * _reflectionCount * _cellWidth, cursor.Y, _cellWidth,
                            styleProcedureUgrTable, false, clipPath: null, _cellHeight));

                        cursor.Y += _cellHeight;

                        _emptyRows++;
                    }

                    // The height label appears only on the first row of its group, in the left
                    // half of the first column.
                    Canvas.Childrens.Add(Gfx.Text(heightValue.ToString(CultureInfo.InvariantCulture) + "H",
                        x, cursor.Y,
                        _halfFirstColumnWidth, _settings.UgrValuesRowHeader, false, clipPath: null, _cellHeight));

                    lastHeight = heightValue;
                }

                // Drawn on every row so the left frame line runs through rows that have no height
                // label.
                Canvas.Childrens.Add(Gfx.Text(string.Empty, x, cursor.Y, _halfFirstColumnWidth,
                    styleProcedureUgrTable, false, clipPath: null, _cellHeight));

                x += _halfFirstColumnWidth;

                Canvas.Childrens.Add(Gfx.Text(
                    _ugrCalculation.Dimensions[i, 1].ToString(CultureInfo.InvariantCulture) + "H",
                    x, cursor.Y, _halfFirstColumnWidth,
                    _settings.UgrValuesRowHeader, false, clipPath: null, _cellHeight));

                x = cursor.X + _firstColumnWidth;

                // Each ViewDirection value, in the enum's declaration order, fills one block of
                // _reflectionCount cells to the right of the previous one.
                foreach (ViewDirection viewDirection in Enum.GetValues(typeof(ViewDirection)))
                {
                    for (var j = 0; j < _reflectionCount; j++)
                    {
                        // UgrValues per direction is a flat list ordered by room, then reflection
                        // combination. Example: with 5 combinations, room 2 and combination 3 read
                        // index 2 * 5 + 3 = 13. Values are shown with one decimal.
                        var value = string.Format(CultureInfo.InvariantCulture,
                            "{0:0.0}",
                            Math.Round(
                                _ugrTableResults.UgrValues[viewDirection][i * _reflectionCount + j], 1));
                        // The first cell of a block gets a left frame and the last gets a right
                        // frame, so each block is outlined. With a single combination, only the
                        // left frame is drawn.
                        if (j == 0)
                        {
                            Canvas.Childrens.Add(Gfx.Text(
                                value, x, cursor.Y, _cellWidth,
                                styleProcedureUgrTable, false, clipPath: null, _cellHeight));
                        }
                        else if (j + 1 == _reflectionCount)
                        {
                            Canvas.Childrens.Add(Gfx.Text(
                                value, x, cursor.Y, _cellWidth,
                                styleRoomReflectionsRow, false, clipPath: null, _cellHeight));
                        }
                        else
                        {
                            Canvas.Childrens.Add(Gfx.Text(
                                value, x, cursor.Y, _cellWidth,
                                _settings.Default, false, clipPath: null, _cellHeight));
                        }

                        x += _cellWidth;
                    }
                }

                cursor.Y += _cellHeight;
            }
        }

        internal void DrawObserverPositionVariation(SKPoint cursor)
        {
            var x = cursor.X;
            var topBottom =
                new TextStyle(_settings.VariationOfObserverPosition)
                {
                    DrawCellFrame = DrawCellFrame.All
                };

            // Title row across the full canvas width, framed on all sides.
            Canvas.Childrens.Add(Gfx.Text(
                _settings.TextForVariationOfPosition, x, cursor.Y, CanvasWidth, topBottom, false, clipPath: null, _cellHeight));

            cursor.Y += _cellHeight;

            var leftRightBottom =
                new TextStyle(_settings.StandardTableAndCorrectionSummand)
                {
                    DrawCellFrame = DrawCellFrame.All,
                    TextAlignment = TextAlignment.Center
                };

            // With a custom space-to-height ratio, the variation rows come from a second
            // calculator using HeightAndSpace. The standard table and correction summand rows
            // below still use _ugrTableResults.
            var resultsFourWidth = _ugrTableResults;
            if (_settings.SpaceToHeightRatio.Equals(UgrShr.Custom))
            {
                resultsFourWidth = (_settings.Reflections != null
                    ? Analytics.Module.CreateUgrCalculator(Data, UgrShr.HeightAndSpace, 0.0,
                        _settings.Reflections, 2.0)
                    : Analytics.Module.CreateUgrCalculator(Data, UgrShr.HeightAndSpace, 0.0, 2.0)).GetUgrTableResults();
            }

            // One row per distance factor. The first row has a top frame, the last a bottom frame,
            // and rows between only side frames. A single factor gets only the top frame.
            for (var i = 0; i < _ugrCalculation.DistanceFactor.Length; i++)
            {
                x = cursor.X;

                if (i == 0)
                {
                    leftRightBottom.DrawCellFrame = DrawCellFrame.LeftRight | DrawCellFrame.Top;
                }
                else if (i == _ugrCalculation.DistanceFactor.Length - 1)
                {
                    leftRightBottom.DrawCellFrame = DrawCellFrame.LeftRight | DrawCellFrame.Bottom;
                }
                else
                {
                    leftRightBottom.DrawCellFrame = DrawCellFrame.LeftRight;
                }

                // Labels the spacing as a multiple of H with one decimal, e.g. a factor of 1.5
                // gives "S = 1.5H".
                Canvas.Childrens.Add(Gfx.Text(
                    string.Format(CultureInfo.InvariantCulture, "S = {0:F1}H", _ugrCalculation.DistanceFactor[i]),
                    x, cursor.Y, _firstColumnWidth, leftRightBottom, false, clipPath: null, _cellHeight));

                x += _firstColumnWidth;

                // _reflectionCount * _cellWidth is the same value as _dataColumnWidth, so these
                // cells line up with the blocks above.
                Canvas.Childrens.Add(Gfx.Text(
                    resultsFourWidth.GetCorrectionSummandsForVariationsAsString(ViewDirection.Crosswise, i),
                    x, cursor.Y, _reflectionCount * _cellWidth, leftRightBottom, false, clipPath: null, _cellHeight));

                x += _dataColumnWidth;

                Canvas.Childrens.Add(Gfx.Text(
                    resultsFourWidth.GetCorrectionSummandsForVariationsAsString(ViewDirection.Endwise, i),
                    x, cursor.Y, _reflectionCount * _cellWidth, leftRightBottom, false, clipPath: null, _cellHeight));

                cursor.Y += _cellHeight;
            }

            // The standard table row and the correction summand row form a framed pair: top frame
            // on the first, bottom frame on the second.
            x = cursor.X;
            leftRightBottom.DrawCellFrame = DrawCellFrame.LeftRight | DrawCellFrame.Top;
            Canvas.Childrens.Add(Gfx.Text(
                _settings.TextForStandardTable, x, cursor.Y, _firstColumnWidth,
                leftRightBottom, false, clipPath: null, _cellHeight));

            x += _firstColumnWidth;

            Canvas.Childrens.Add(Gfx.Text(
                _ugrTableResults.GetStdTableValueAsString(ViewDirection.Crosswise), x,  cursor.Y, _dataColumnWidth,
                leftRightBottom, false, clipPath: null, _cellHeight));

            x += _dataColumnWidth;

            Canvas.Childrens.Add(Gfx.Text(
                _ugrTableResults.GetStdTableValueAsString(ViewDirection.Endwise), x, cursor.Y, _dataColumnWidth,
                leftRightBottom, false, clipPath: null, _cellHeight));

            cursor.Y += _cellHeight;
            x = cursor.X;

            leftRightBottom.DrawCellFrame = DrawCellFrame.LeftRight | DrawCellFrame.Bottom;
            Canvas.Childrens.Add(Gfx.Text(
                _settings.TextForCorrectionSummand, x, cursor.Y, _firstColumnWidth,
                leftRightBottom, false, clipPath: null, _cellHeight));

            x += _firstColumnWidth;

            Canvas.Childrens.Add(Gfx.Text(
                _ugrTableResults.GetCorrectionSummandAsString(ViewDirection.Crosswise), x, cursor.Y,
                _dataColumnWidth,
                leftRightBottom, false, clipPath: null, _cellHeight));

            x += _dataColumnWidth;

            Canvas.Childrens.Add(Gfx.Text(
                _ugrTableResults.GetCorrectionSummandAsString(ViewDirection.Endwise), x, cursor.Y,
                _dataColumnWidth,
                leftRightBottom, false, clipPath: null, _cellHeight));
        }

        internal void DrawFooter(int frameWidth)
        {
            // Recomputes the table's bottom edge from the same row counts DrawTable used, adding
            // six rows for the observer position section. This relies on _emptyRows already being
            // set.
            var y = frameWidth + 
                    _headerHeight + 
                    _reflectionSurfaces * _cellHeight + 
                    2 * _cellHeight +
                    (_ugrCalculation.Dimensions.GetLength(0) + _emptyRows) * _cellHeight +
                    6 * _cellHeight;
            var footerCursor = new SKPoint(frameWidth, y);

            // Flux below is rounded to whole lumens. A non-zero OtherFlux setting replaces it.
            var totalFlux = Math.Round(Data.Calculations.IntegratedFluxes.Below, 0);
            if (!_settings.OtherFlux.Equals(0.0))
            {
                totalFlux = _settings.OtherFlux;
            }

            // Carriage returns are removed and the footer text is split on line feeds, giving one
            // footer row per line.
            var footerLines = _settings.TextForFooter.Replace("\r", string.Empty).Split('\n');
            // The value substituted into footer lines after the first: "0.25" for HeightAndSpace
            // and "1" otherwise.
            var reflectionIndex = _settings.SpaceToHeightRatio == UgrShr.HeightAndSpace ? "0.25" : "1";

            for (var i = 0; i < footerLines.Length; i++)
            {
                // The first line receives the flux with " lm" as {0}, and later lines receive the
                // reflection value. Lines without a placeholder print unchanged, and stray braces
                // make string.Format throw.
                if (i == 0)
                {
                    // The frame flags are set on the shared TableFooter style itself, not on a
                    // local style.
                    _settings.TableFooter.DrawCellFrame = DrawCellFrame.LeftRight | DrawCellFrame.Top;
                    Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture,
                        footerLines[i],
                        totalFlux.ToString(CultureInfo.InvariantCulture) + " lm"), footerCursor.X, footerCursor.Y,
                        CanvasWidth,
                        _settings.TableFooter, false, clipPath: null, _cellHeight));
                }
                else
                {
                    _settings.TableFooter.DrawCellFrame = DrawCellFrame.LeftRight;
                    Canvas.Childrens.Add(Gfx.Text(
                        string.Format(CultureInfo.InvariantCulture,
                            footerLines[i],
                            reflectionIndex), footerCursor.X, footerCursor.Y, CanvasWidth,
                        _settings.TableFooter, false, clipPath: null,_cellHeight));
                }

                footerCursor.Y += _cellHeight;
            }

            _settings.TableFooter.DrawCellFrame = DrawCellFrame.LeftRight | DrawCellFrame.Bottom;
            // A final empty cell with a bottom frame stretches from the last footer line to the
            // canvas bottom, closing the footer box.
            var residualHeight = CanvasHeight - footerCursor.Y;
            Canvas.Childrens.Add(Gfx.Text(string.Empty, footerCursor.X, footerCursor.Y, CanvasWidth,
                _settings.TableFooter, false, clipPath: null, residualHeight));
        }

        /// <summary>
        /// This chart has no legend or axes, so these are empty and the legend height is 0. The
        /// area of interest spans the whole canvas.
        /// </summary>
        protected override void DrawLegend() { }
        protected override void DrawCoordinateSystem(){}
        protected override int GetLegendHeight() => 0;
        protected override void GetCoordinateSystem(int legendHeight) => AoI = new AoI(new Size2D(CanvasWidth,
            CanvasHeight - legendHeight), _settings.FrameWidth, _settings.DrawFrame);
    }
}
