/*
 * Draws a scaled 2D schematic of a room and its luminaire arrangement as a top, side or front
 * view, with optional room and spacing dimensions, workplane line, mounting points, luminaire
 * indices and axis captions. The constructor reads the arrangement and settings, builds the text
 * styles and fixes one pixels-per-metre scale from the canvas size, the largest room extent and
 * the space reserved for dimension lines. Create must run before any drawing: it sets the top
 * margin, builds every pen and brush, sets up the canvas and area of interest (AoI), and then
 * DrawView picks one view method. The view methods add shapes to Canvas.Childrens and pass
 * dimension lines to Dimensioning.Create. Metre values become pixels through ToPx with the shared
 * scale, and dimension labels are converted to feet when the unit system is not SI.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Charts.Basics;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.Calculation;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using static Dial.PhotometrySuite.Core.Module;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PhotometrySuite.Charts.Utilization
{
    /// <summary>
    /// Fields set in the constructor are readonly. The pens, brushes and _topDistanceInPx are
    /// assigned in Create, so every drawing helper depends on Create having run first.
    /// </summary>
    internal class ViewChart : UtilizationChart, IViewChart
    {
        private readonly IFieldArrangement _arrangement;
        /// <summary>
        /// Height of the letter "X" in the huge font, truncated to whole pixels. It is added to the
        /// top margin and used to place the axis captions.
        /// </summary>
        private readonly int _axisDescriptionHeight;
        private readonly CommonUnits _commonUnits;
        private readonly bool _drawBorderForLabels;
        private readonly bool _drawBoundaries;
        private readonly int _frameDistanceInPx;
        private readonly TextStyle _indexTextStyle;
        private readonly bool _isDirectAndIndirect;
        private readonly TextStyle _labelTextStyle;
        /// <summary>
        /// Mounting height, taken from the Z coordinate of the first luminaire position. The side
        /// and front views draw every luminaire at this one height.
        /// </summary>
        private readonly double _lph;
        /// <summary>
        /// Luminaire height in metres, never below 0.001.
        /// </summary>
        private readonly double _lumHeight;
        private readonly double _lumLength;
        private readonly double _lumWidth;
        /// <summary>
        /// Pixels per metre. One value is used for all three views because it is computed from the
        /// largest of the room's length, width and height.
        /// </summary>
        private readonly double _scale;
        private readonly IViewSettings _settings;
        private readonly TextStyle _xTextStyle;
        private IStrokeAndFillStyle _arrangementBoundaryPen;
        private IStrokeStyle _boundaryPen;
        private IStrokeAndFillStyle _contourBrush;
        private IStrokeStyle _dimensionsPen;
        private IStrokeAndFillStyle _lphBrush;

        private IStrokeAndFillStyle _luminaireBrush;
        /// <summary>
        /// Top margin in pixels. It is recomputed on each Create and read by GetRoomOriginInPx and
        /// GetOffsetInPx for top alignment.
        /// </summary>
        private int _topDistanceInPx;

        private IStrokeAndFillStyle _workplaneBrush;

        public ViewChart(IRoom room,
            IUtilizationGridResult gridResult,
            IPhotometryData photometry,
            IViewSettings settings) :
            base(room, gridResult, photometry, settings)
        {
            _settings = settings;
            // The gray coordinate-system colour is written into the settings object the caller
            // passed in, not into a copy held by the chart.
            _settings.CoordSysColor = DialColors.Gray;
            _arrangement = gridResult.Arrangement;
            _lumWidth = _arrangement.LuminaireWidth;
            _lumLength = _arrangement.LuminaireLength;
            // Needs at least one luminaire position. Index 0 is read without any check.
            _lph = _arrangement.LuminairePositions[0].Position.Z;
            _drawBoundaries = _settings.DrawBoundariesForDimensions;
            _drawBorderForLabels = _settings.DrawBorderForLabels;
            // Measures a single "X" in the huge font so the top margin can reserve room for an
            // axis caption.
            _axisDescriptionHeight = (int) MeasureText("X", _settings.FontName,
                _settings.FontSizeHugeInPt, FontType.NORMAL, FontWeight.LIGHT).Height;
            _indexTextStyle = new TextStyle
            {
                FontSize = _settings.FontSizeSmallInPt,
                FontName = _settings.FontName,
                Background = StdTransparent,
                FontColor = _settings.FontColor,
                FontWeight = FontWeight.LIGHT,
                TextAlignment = TextAlignment.CENTER,
                BoxOrigin = BoxOrigin.BASELINE
            };
            _labelTextStyle = new TextStyle
            {
                FontName = _settings.FontName,
                FontSize = _settings.FontSizeNormalInPt,
                Background = new DialColorWrapper(DialColors.White.Red, SKColors.White.Green, SKColors.White.Blue, 0),
                FontColor = DialColors.Black,
                FontWeight = FontWeight.LIGHT,
                TextAlignment = TextAlignment.TOP,
                BoxOrigin = BoxOrigin.CENTER
            };
            // The huge "X" style is a separate object with the index style's values and the huge
            // size.
            _xTextStyle = new TextStyle
            {
                FontSize = _settings.FontSizeHugeInPt,
                FontName = _settings.FontName,
                Background = StdTransparent,
                FontColor = _settings.FontColor,
                FontWeight = FontWeight.LIGHT,
                TextAlignment = TextAlignment.CENTER,
                BoxOrigin = BoxOrigin.BASELINE
            };

            var maxExtensionInMeter = GetMaxExtension(room);
            var spaceForDimensioning = GetSpaceForDimensioning(_settings);
            // With IgnoreFrameDistance the room is drawn flush to the canvas edge. Otherwise the
            // base class's FrameDistance is used as the margin in every placement below.
            _frameDistanceInPx = settings.IgnoreFrameDistance ? 0 : FrameDistance;

            // A luminaire height below 1 mm is raised to 0.001 m. For example, a height of 0
            // becomes 0.001.
            _lumHeight = _arrangement.LuminaireHeight < 0.001 ? 0.001
                : _arrangement.LuminaireHeight;

            // Must come after _frameDistanceInPx and the dimensioning space are known. See
            // GetScaleFactor for a worked example.
            _scale = GetScaleFactor(spaceForDimensioning, _frameDistanceInPx, maxExtensionInMeter);
            // A luminaire counts as direct-and-indirect when its G angles run from below 90 to
            // above 90. For example, angles from 0 to 180 give true, and angles from 0 to 90 give
            // false. Last and First throw on an empty angle list.
            _isDirectAndIndirect = photometry.GAngles.Last() > 90 && photometry.GAngles.First() < 90;
            // Any unit system other than SI selects feet for the dimension labels.
            _commonUnits = _settings.SystemOfUnits == SystemOfUnits.SI
                ? CommonUnits.SI
                : CommonUnits.FEET;
        }

        

        public override bool IsAvailable()
        {
            // Sums the integrated luminous fluxes. A sum of zero or NaN makes the chart
            // unavailable.
            var degree = Data.Calculations.IntegratedFluxes.Sum;
            // double.Equals returns true for NaN compared with NaN, unlike ==, so this catches a
            // NaN sum.
            var isLuminousFluxZero = degree.Equals(0) || degree.Equals(double.NaN);

            if (isLuminousFluxZero)
                Data.MsgHandler.SendMessage(this, new MessageEventArgs(MessageType.ERROR, "Luminous flux is zero!"));

            return !isLuminousFluxZero;
        }

        public override void ValidateAndThrow()
        {
        }

        public override IBitmapWrapper Create(GfxFormat gfxFormat)
        {
            base.Create(gfxFormat);

            // When the mounting height is within 1 cm of the ceiling, the luminaire body sticks
            // out above the room rectangle. The top margin is then set to the size of that
            // overhang: the full luminaire height, or half of it for direct-and-indirect
            // luminaires, which are drawn centred on their mounting point. This replaces the frame
            // distance rather than adding to it. For example, 0.1 m at 68 px/m is 6.8 px before
            // ToInt.
            if (Room.Height - _lph <= 0.01)
                _topDistanceInPx = _isDirectAndIndirect ? ToPx(_lumHeight * 0.5, _scale) : ToPx(_lumHeight, _scale);
            else
                _topDistanceInPx = _frameDistanceInPx;

            // Reserves space above the room for the vertical axis caption.
            if (_settings.DrawAxisDescription)
                _topDistanceInPx += _axisDescriptionHeight;

            // All pens and brushes are built here. The Insert and Draw helpers read these fields,
            // so calling them before Create would find them unset.
            _dimensionsPen = Gfx.StrokeStyle(_settings.DimensionPenWidth, _settings.DimensionPenColor);
            _boundaryPen = Gfx.StrokeStyle(_settings.BoundaryPenWidth, _settings.DimensionPenColor);
            _contourBrush = Gfx.StrokeAndFillStyle(_settings.RoomPenWidth,
                _settings.RoomPenColor, _settings.RoomBrushColor);
            _arrangementBoundaryPen = Gfx.StrokeAndFillStyle(_settings.ArrangementBorderPenWidth,
                _settings.ArrangementBorderPenColor, _settings.ArrangementBrushColor);
            // The mounting-point dots are filled only; their outline is transparent.
            _lphBrush = Gfx.StrokeAndFillStyle(_settings.CoordSysWidth, DialColors.Transparent,
                _settings.MountingPointColor);
            _luminaireBrush = Gfx.StrokeAndFillStyle(_settings.LuminairePenWidth,
                _settings.LuminairePenColor, DialColors.Transparent);
            _workplaneBrush = Gfx.StrokeAndFillStyle(_settings.WorkplanePenWidth, _settings.WorkplanePenColor,
                DialColors.Transparent);

            // The order matters. The AoI must exist before DrawView, because GetRoomOriginInPx and
            // GetOffsetInPx read its centre and extension.
            InitializeCanvas();
            // GetLegendHeight returns 0 here, so the AoI covers the whole canvas height.
            GetCoordinateSystem(GetLegendHeight());
            DrawView();

            if (_settings.DrawFrame)
                DrawFrame();

            // The finished canvas is transformed into the bitmap that is returned.
            return new BitmapWrapper(Canvas.Transform());
        }

        protected override void DrawLegend()
        {
        }

        protected override void DrawCoordinateSystem()
        {
        }

        protected override int GetLegendHeight()
        {
            // This chart reserves no space for a legend.
            return 0;
        }

        protected override void GetCoordinateSystem(int legendHeight)
        {
            // The area of interest is the canvas minus the legend height, which is zero for this
            // chart.
            AoI = new AoI(new Size2D(CanvasWidth, CanvasHeight - legendHeight), _settings.FrameWidth, _settings.DrawFrame);
        }

        private void DrawView()
        {
            // Luminaire sizes are converted to pixels once and shared by all luminaires in the
            // chosen view.
            var lumWidthInPx = ToPx(_lumWidth, _scale);
            var lumLengthInPx = ToPx(_lumLength, _scale);
            var lumHeightInPx = ToPx(_lumHeight, _scale);

            // The switch has no default case. Any other view value leaves the canvas without a
            // room drawing.
            switch (_settings.View)
            {
                case ViewType.TOP_VIEW:
                    // In the top view, room length runs horizontally and room width runs
                    // vertically.
                    DrawTopView(Room.Length, Room.Width, lumLengthInPx, lumWidthInPx);
                    break;
                case ViewType.SIDE_VIEW:
                    // The side view shows length against height. The front view below shows width
                    // against height.
                    DrawSideView(Room.Length, Room.Height, lumLengthInPx, lumWidthInPx, lumHeightInPx);
                    break;
                case ViewType.FRONT_VIEW:
                    DrawFrontView(Room.Width, Room.Height, lumLengthInPx, lumWidthInPx, lumHeightInPx);
                    break;
            }
        }

        private void DrawTopView(double length, double width, int lumLength, int lumWidth)
        {
            // Half extents are passed because a centred origin is the AoI centre minus half the
            // room size in pixels.
            var roomOrigin = GetRoomOriginInPx(length * 0.5, width * 0.5);
            var roomExtensionInPx = new Size2D(ToPx(length, _scale), ToPx(width, _scale));

            var roomRectangle = Gfx.Rectangle(roomOrigin, roomExtensionInPx, _contourBrush);

            Canvas.Childrens.Add(roomRectangle);

            if (_settings.DrawBorderForArrangement)
            {
                // Centres the arrangement rectangle inside the room. For example, a 10 m room with
                // a 6 m arrangement is offset by 2 m, which is 136 px at 68 px/m.
                var arrangementOrigin = new Point2D(
                    roomOrigin.X + ToPx((length - _arrangement.ArrangementLength) / 2, _scale),
                    roomOrigin.Y + ToPx((width - _arrangement.ArrangementWidth) / 2, _scale));
                var arrangementExtension = new Size2D(ToPx(_arrangement.ArrangementLength, _scale),
                    ToPx(_arrangement.ArrangementWidth, _scale));
                Canvas.Childrens.Add(Gfx.Rectangle(arrangementOrigin,
                    arrangementExtension, _arrangementBoundaryPen));
            }

            // Every luminaire position is drawn in the top view, not just one row.
            foreach (var lp in _arrangement.LuminairePositions)
                InsertLuminaireForTopView(lp, roomOrigin, lumLength, lumWidth);

            // Rank 2 pushes the room dimensions one rank further out so they don't overlap the
            // spacing dimensions. && binds tighter than ||, so DrawWorkplane on its own also gives
            // rank 2.
            var distanceRank = 1;

            if (_settings.DrawRoomDimensions && _settings.DrawSpacingDimensions ||
                _settings.DrawWorkplane)
                distanceRank = 2;

            if (_settings.DrawRoomDimensions)
            {
                // t1 is the bottom-left corner and t2 the bottom-right corner; y grows downward.
                // Length is dimensioned along the bottom edge, and width along the left edge from
                // the top-left corner to t1.
                var t1 = new Point2D(roomOrigin.X, roomOrigin.Y + roomExtensionInPx.Height);
                var t2 = new Point2D(roomOrigin.X + roomExtensionInPx.Width, roomOrigin.Y + roomExtensionInPx.Height);
                InsertRoomDimensioning(t1, t2, distanceRank, Room.Length);
                InsertRoomDimensioning(roomOrigin, t1, distanceRank, Room.Width);
            }

            if (_settings.DrawSpacingDimensions)
            {
                // The room's pixel offset inside the AoI. The spacing dimensions add it to the
                // luminaire X positions scaled to pixels.
                var move = GetOffsetInPx(roomExtensionInPx.Width, roomExtensionInPx.Height);
                InsertSpacingInLength(roomRectangle, move);
                // In the top view, spacing across the room width is dimensioned vertically along
                // the left edge.
                InsertSpacingInHeight(roomRectangle);
            }

            // Axis captions need DrawAxisDescription together with room or spacing dimensions.
            if (_settings.DrawAxisDescription && (_settings.DrawRoomDimensions || _settings.DrawSpacingDimensions))
            {
                InsertVerticalAxisDescription(roomRectangle);
                InsertHorizontalAxisDescription(roomRectangle);
            }
        }

        private void DrawSideView(double length, double height, int lumLength, int lumWidth, int lumHeight)
        {
            var roomOrigin = GetRoomOriginInPx(length * 0.5, height * 0.5);
            var roomExtensionInPx = new Size2D(ToPx(length, _scale), ToPx(height, _scale));
            var roomRectangle = Gfx.Rectangle(roomOrigin, roomExtensionInPx, _contourBrush);

            Canvas.Childrens.Add(roomRectangle);

            if (_settings.DrawBorderForArrangement)
                DrawArrangementBorderForFrontOrSideView(roomOrigin, length, height, _arrangement.ArrangementLength);

            // Only the first LuminaireCountInLength positions are drawn. With positions stored row
            // by row, which the front view's indexing also relies on, this is the first row. The
            // other rows would lie behind it in this projection.
            foreach (var lp in _arrangement.LuminairePositions.Take(_arrangement.LuminaireCountInLength).ToList())
                InsertLuminaireForSideView(lp.Position, roomOrigin, lumLength, lumWidth, lumHeight);

            if (_settings.DrawWorkplane)
            {
                // The workplane line is drawn above the floor edge. For example, with the bottom
                // edge at y 700, a 0.8 m workplane at 68 px/m is about 54 px higher, at y 646.
                var workplaneHeight = roomRectangle.Y + roomRectangle.Height - ToPx(Room.WorkplaneHeight, _scale);
                Canvas.Childrens.Add(Gfx.Line(roomRectangle.X, workplaneHeight,
                    roomRectangle.X + roomRectangle.Width, workplaneHeight, _workplaneBrush));
            }

            var distanceRank = 1;

            // In side and front views, only room dimensions together with the workplane raise the
            // rank to 2. Spacing dimensions alone do not.
            if (_settings.DrawRoomDimensions && _settings.DrawWorkplane)
                distanceRank = 2;

            if (_settings.DrawRoomDimensions)
            {
                var t1 = new Point2D(roomOrigin.X, roomOrigin.Y + roomExtensionInPx.Height);
                var t2 = new Point2D(roomOrigin.X + roomExtensionInPx.Width, roomOrigin.Y + roomExtensionInPx.Height);
                InsertRoomDimensioning(t1, t2, distanceRank, Room.Length);
                InsertRoomDimensioning(roomOrigin, t1, distanceRank, Room.Height);
                // The workplane height dimension is drawn only together with the room dimensions.
                InsertWorkplaneHeight(roomRectangle);
            }

            if (_settings.DrawSpacingDimensions)
            {
                var move = GetOffsetInPx(roomExtensionInPx.Width, roomExtensionInPx.Height);
                InsertSpacingInLength(roomRectangle, move);
                // Dimensions the distance from the ceiling down to the workplane line.
                InsertLphHeight(roomRectangle);
            }

            if (_settings.DrawAxisDescription && (_settings.DrawRoomDimensions || _settings.DrawSpacingDimensions))
            {
                InsertVerticalAxisDescription(roomRectangle);
                InsertHorizontalAxisDescription(roomRectangle);
            }
        }

        private void DrawFrontView(double width, double height, int lumLength, int lumWidth, int lumHeight)
        {
            // The front view uses room width as its horizontal extent, and the luminaires' Y
            // coordinates as horizontal positions.
            var roomOrigin = GetRoomOriginInPx(width * 0.5, height * 0.5);
            var roomExtensionInPx = new Size2D(ToPx(width, _scale), ToPx(height, _scale));
            var roomRectangle = Gfx.Rectangle(roomOrigin, roomExtensionInPx, _contourBrush);

            Canvas.Childrens.Add(roomRectangle);

            if (_settings.DrawBorderForArrangement)
                DrawArrangementBorderForFrontOrSideView(roomOrigin, width, height, _arrangement.ArrangementWidth);

            var positionFrontView = new List<Point3D>();

            // Takes the first luminaire of each row, at index i times LuminaireCountInLength. For
            // example, with 3 luminaires in length and 2 in width, these are indices 0 and 3.
            for (var i = 0; i < _arrangement.LuminaireCountInWidth; i++)
                positionFrontView.Add(_arrangement.LuminairePositions[i * _arrangement.LuminaireCountInLength]
                    .Position);

            foreach (var lph in positionFrontView)
                InsertLuminaireForFrontView(lph, roomOrigin, lumLength, lumWidth, lumHeight);

            if (_settings.DrawWorkplane)
            {
                var workplaneHeight = roomRectangle.Y + roomRectangle.Height - ToPx(Room.WorkplaneHeight, _scale);
                Canvas.Childrens.Add(Gfx.Line(roomRectangle.X, workplaneHeight,
                    roomRectangle.X + roomRectangle.Width, workplaneHeight, _workplaneBrush));
            }

            var distanceRank = 1;

            if (_settings.DrawRoomDimensions && _settings.DrawWorkplane)
                distanceRank = 2;

            if (_settings.DrawRoomDimensions)
            {
                var t1 = new Point2D(roomOrigin.X, roomOrigin.Y + roomExtensionInPx.Height);
                var t2 = new Point2D(roomOrigin.X + roomExtensionInPx.Width, roomOrigin.Y + roomExtensionInPx.Height);
                InsertRoomDimensioning(t1, t2, distanceRank, Room.Width);
                InsertRoomDimensioning(roomOrigin, t1, distanceRank, Room.Height);
                InsertWorkplaneHeight(roomRectangle);
            }

            if (_settings.DrawSpacingDimensions)
            {
                var move = GetOffsetInPx(roomExtensionInPx.Width, roomExtensionInPx.Height);
                // The front view dimensions spacing along the width, using the positions' Y
                // coordinates.
                InsertSpacingInWidth(roomRectangle, move);
                InsertLphHeight(roomRectangle);
            }

            if (_settings.DrawAxisDescription && (_settings.DrawRoomDimensions || _settings.DrawSpacingDimensions))
            {
                InsertVerticalAxisDescription(roomRectangle);
                InsertHorizontalAxisDescription(roomRectangle);
            }
        }

        /// <summary>
        /// Side and front views show the arrangement border as two vertical lines over the full
        /// room height, placed at the arrangement's two edges and centred in the room extent.
        /// </summary>
        private void DrawArrangementBorderForFrontOrSideView(Point2D originInPx, double roomExtension,
            double roomHeight, double arrangementExtension)
        {
            // Only the stroke width and colour of the arrangement style are used, because lines
            // take no fill.
            var pen = Gfx.StrokeStyle(_arrangementBoundaryPen.Width, _arrangementBoundaryPen.StrokeColor);
            var arrangementPositionX = originInPx.X + ToPx((roomExtension - arrangementExtension) / 2, _scale);
            var t1 = new Point2D(arrangementPositionX, originInPx.Y);
            var t2 = new Point2D(arrangementPositionX, originInPx.Y + ToPx(roomHeight, _scale));
            Canvas.Childrens.Add(Gfx.Line(t1, t2, pen));

            var arransementExtensionInPx = ToPx(arrangementExtension, _scale);
            // Moves both endpoints right by the arrangement extent to draw the second edge.
            t1.X += arransementExtensionInPx;
            t2.X += arransementExtensionInPx;
            Canvas.Childrens.Add(Gfx.Line(t1, t2, pen));
        }

        private double GetMaxExtension(IRoom room)
        {
            // Returns the largest of length, width and height, so the scale does not depend on
            // which view is drawn.
            var maxExtensionInMeter = room.Length;

            if (room.Width > maxExtensionInMeter)
                maxExtensionInMeter = room.Width;

            if (room.Height > maxExtensionInMeter)
                maxExtensionInMeter = room.Height;

            return maxExtensionInMeter;
        }

        private double GetSpaceForDimensioning(IViewSettings settings)
        {
            var spaceForDimensioning = 0;
            // Each dimension rank reserves 2.5 times the per-rank pixel scale, truncated. For
            // example, with 20 px per rank, room dimensions add 50 and spacing or workplane add
            // another 50, for 100 in total.
            var dimensionFactor = (int) (settings.ScaleFactorPerRank * 2.5);

            if (settings.DrawRoomDimensions)
                spaceForDimensioning += dimensionFactor;

            if (settings.DrawSpacingDimensions || settings.DrawWorkplane)
                spaceForDimensioning += dimensionFactor;

            return spaceForDimensioning;
        }

        private Size2D GetOffsetInPx(int widthInPx, int heightInPx)
        {
            // With left alignment, the offset is the frame distance. Otherwise the room is
            // centred: an 800 px AoI and a 680 px room give 60.
            var moveX = _settings.HorizontalAlignment == HorizontalAlignment.LEFT ? _frameDistanceInPx :
                ((AoI.Extension.Width - widthInPx) / 2.0).ToInt();
            // With top alignment, both the top margin and the frame distance are added. When the
            // top margin itself equals the frame distance, the frame distance counts twice.
            var moveY = _settings.VerticalAlignment == VerticalAlignment.TOP
                ? _topDistanceInPx + _frameDistanceInPx
                : ((AoI.Extension.Height - heightInPx) / 2.0).ToInt();
            return new Size2D(moveX, moveY);
        }

        private Point2D GetRoomOriginInPx(double width, double height)
        {
            // width and height are half extents here, so the centred origin is the AoI centre
            // minus half the room size in pixels.
            var originX = _settings.HorizontalAlignment == HorizontalAlignment.LEFT
                ? _frameDistanceInPx
                : AoI.Centre.X - ToPx(width, _scale);
            // Depends on _topDistanceInPx, which Create sets before any view is drawn.
            var originY = _settings.VerticalAlignment == VerticalAlignment.TOP
                ? _topDistanceInPx + _frameDistanceInPx
                : AoI.Centre.Y - ToPx(height, _scale);
            return new Point2D(originX, originY);
        }

        /// <summary>
        /// The smaller canvas extent limits the scale, so the largest room extent fits either way.
        /// Example: canvas height 800 (the smaller extent), frame 20, dimension space 100, largest
        /// extent 10 m gives 68 px/m.
        /// </summary>
        private double GetScaleFactor(double dimDistance, double frameDistanceInPx, double maxDistance)
        {
            // A largest extent of zero divides by zero in floating point, giving infinity or NaN
            // rather than an exception.
            if (CanvasHeight <= CanvasWidth)
                return (CanvasHeight - frameDistanceInPx - dimDistance) / maxDistance;

            return (CanvasWidth - frameDistanceInPx - dimDistance) / maxDistance;
        }

        private void InsertRoomDimensioning(Point2D p1, Point2D p2, int rank, double value)
        {
            // The label value is converted to feet when the unit system is not SI. The pixel
            // endpoints stay unchanged.
            var valueWithUnit = ConvertDistanceValue(_settings.SystemOfUnits, value);

            // Rank sets how far this dimension line is offset from its two points, in steps of
            // PixelScalePerRank.
            var dimSettings = new DimensioningSettings(_labelTextStyle, _commonUnits)
            {
                P1 = p1,
                P2 = p2,
                Rank = rank,
                LabelContent = valueWithUnit,
                BoundaryPen = _boundaryPen,
                DimensionsPen = _dimensionsPen,
                DrawBorder = _drawBorderForLabels,
                DrawBoundaries = _drawBoundaries,
                LabelWidth = _settings.DefaultDimensionLabelWidth,
                PixelScalePerRank = _settings.ScaleFactorPerRank
            };

            Dimensioning.Create(this, dimSettings);
        }

        private void InsertSpacingInLength(IRectangle roomShape, Size2D move)
        {
            // Needs at least two luminaire positions. The spacing is the X difference between the
            // first two.
            var lp0 = _arrangement.LuminairePositions[0];
            var lp1 = _arrangement.LuminairePositions[1];
            var lpStart = new Point2D(roomShape.X.ToInt(), (roomShape.Y + roomShape.Height).ToInt());
            var delta = lp1.Position.X - lp0.Position.X;
            // Pixel positions are the scaled metre X values plus the room offset. For example, X
            // 1.25 and 3.75 at 68 px/m with an offset of 60 give 145 and 315, and the label reads
            // 2.5.
            var pos1 = (lp0.Position.X * _scale).ToInt() + move.Width;
            var pos2 = (lp1.Position.X * _scale).ToInt() + move.Width;

            var dimSettings = new DimensioningSettings(_labelTextStyle, _commonUnits)
            {
                LabelContent = ConvertDistanceValue(_settings.SystemOfUnits, delta),
                P1 = new Point2D(pos1, lpStart.Y),
                P2 = new Point2D(pos2, lpStart.Y),
                DrawBoundaries = _drawBoundaries,
                DrawBorder = _drawBorderForLabels,
                BoundaryPen = _boundaryPen,
                DimensionsPen = _dimensionsPen,
                LabelWidth = _settings.DefaultDimensionLabelWidth,
                PixelScalePerRank = _settings.ScaleFactorPerRank
            };

            Dimensioning.Create(this, dimSettings);

            // The second dimension runs from the wall to the first luminaire and is labelled with
            // that distance. The same settings object is reused, so every field not reassigned
            // carries over.
            dimSettings.LabelContent = ConvertDistanceValue(_settings.SystemOfUnits, lp0.Position.X);
            dimSettings.P2 = new Point2D(pos1, lpStart.Y);
            dimSettings.P1 = new Point2D(roomShape.X.ToInt(), lpStart.Y);
            Dimensioning.Create(this, dimSettings);
        }

        private void InsertSpacingInWidth(IRectangle roomShape, Size2D move)
        {
            // Needs more than LuminaireCountInLength positions, because lminWid is read at that
            // index.
            var lp0 = _arrangement.LuminairePositions[0];
            var lp1 = _arrangement.LuminairePositions[1];
            var lminWid = _arrangement.LuminairePositions[_arrangement.LuminaireCountInLength];
            // The first dimension runs from the left edge of the room to the first luminaire's Y
            // coordinate and is labelled with that distance.
            var distance = lp0.Position.Y;
            var lpStart = new Point2D(roomShape.X.ToInt(), (roomShape.Y + roomShape.Height).ToInt());
            var pos1 = (lp0.Position.Y * _scale).ToInt() + move.Width;
            var pos2 = (lp1.Position.Y * _scale).ToInt() + move.Width;
            var pos3 = (lminWid.Position.Y * _scale).ToInt() + move.Width;

            var dimSettings = new DimensioningSettings(_labelTextStyle, _commonUnits)
            {
                LabelContent = ConvertDistanceValue(_settings.SystemOfUnits, distance),
                P1 = lpStart,
                P2 = new Point2D(pos1, lpStart.Y),
                DrawBoundaries = _drawBoundaries,
                DrawBorder = _drawBorderForLabels,
                BoundaryPen = _boundaryPen,
                DimensionsPen = _dimensionsPen,
                LabelWidth = _settings.DefaultDimensionLabelWidth,
                PixelScalePerRank = _settings.ScaleFactorPerRank
            };

            Dimensioning.Create(this, dimSettings);

            // The second label is the distance between the first luminaire of the second row and
            // the second position, drawn between them.
            dimSettings.LabelContent = ConvertDistanceValue(_settings.SystemOfUnits,
                lminWid.Position.Y - lp1.Position.Y);
            dimSettings.P2 = new Point2D(pos2, lpStart.Y);
            dimSettings.P1 = new Point2D(pos3, lpStart.Y);
            Dimensioning.Create(this, dimSettings);
        }

        private void InsertSpacingInHeight(IRectangle roomShape)
        {
            var lp0 = _arrangement.LuminairePositions[0];
            // The first position of the second row, at index LuminaireCountInLength. Its Y
            // difference to the first position is the row spacing across the width.
            var lpEnd = _arrangement.LuminairePositions[_arrangement.LuminaireCountInLength];
            var deltaY = lpEnd.Position.Y - lp0.Position.Y;
            var roomOrigin = new Point2D(roomShape.X.ToInt(), (roomShape.Y + roomShape.Height).ToInt());
            var lp0PosY = (lp0.Position.Y * _scale).ToInt();
            // Both dimensions are measured upward from the room's bottom edge. For example, with
            // the bottom edge at y 700, Y 1.0 m at 68 px/m gives y 632, and a row spacing of 2.0 m
            // then reaches y 496. The room offset is not applied because these points sit on the
            // left edge.
            var lp1PosY = roomOrigin.Y - lp0PosY;
            var lp2PosY = lp1PosY - (deltaY * _scale).ToInt();

            var dimSettings = new DimensioningSettings(_labelTextStyle, _commonUnits)
            {
                LabelContent = ConvertDistanceValue(_settings.SystemOfUnits, lp0.Position.Y),
                P1 = new Point2D(roomOrigin.X, roomOrigin.Y - lp0PosY),
                P2 = roomOrigin,
                DrawBoundaries = _drawBoundaries,
                DrawBorder = _drawBorderForLabels,
                BoundaryPen = _boundaryPen,
                DimensionsPen = _dimensionsPen,
                LabelWidth = _settings.DefaultDimensionLabelWidth,
                PixelScalePerRank = _settings.ScaleFactorPerRank
            };

            Dimensioning.Create(this, dimSettings);

            dimSettings.LabelContent = ConvertDistanceValue(_settings.SystemOfUnits, deltaY);
            dimSettings.P2 = new Point2D(roomOrigin.X, lp2PosY);
            dimSettings.P1 = new Point2D(roomOrigin.X, lp1PosY);
            Dimensioning.Create(this, dimSettings);
        }

        private void InsertWorkplaneHeight(IRectangle roomShape)
        {
            // The dimension runs along the left edge, from the workplane line down to the floor
            // corner.
            var roomOrigin = new Point2D(roomShape.X.ToInt(), (roomShape.Y + roomShape.Height).ToInt());
            var p2 = new Point2D(roomOrigin.X, roomOrigin.Y - ToPx(Room.WorkplaneHeight, _scale));

            var dimSettings = new DimensioningSettings(_labelTextStyle, _commonUnits)
            {
                LabelContent = ConvertDistanceValue(_settings.SystemOfUnits, Room.WorkplaneHeight),
                PixelScalePerRank = _settings.ScaleFactorPerRank,
                P1 = p2,
                P2 = roomOrigin,
                DrawBoundaries = _drawBoundaries,
                DrawBorder = _drawBorderForLabels,
                BoundaryPen = _boundaryPen,
                DimensionsPen = _dimensionsPen,
                LabelWidth = _settings.DefaultDimensionLabelWidth
            };

            Dimensioning.Create(this, dimSettings);
        }

        private void InsertLphHeight(IRectangle roomShape)
        {
            // The lower point sits at the workplane line on the left edge, and the upper point at
            // the room's top edge. The label is the room height minus the workplane height.
            var roomOrigin = new Point2D(roomShape.X.ToInt(),
                (roomShape.Y + roomShape.Height - ToPx(Room.WorkplaneHeight, _scale)).ToInt());
            var dimensioningPoint = new Point2D(roomOrigin.X, roomShape.Y.ToInt());

            var dimSettings = new DimensioningSettings(_labelTextStyle, _commonUnits)
            {
                LabelContent = ConvertDistanceValue(_settings.SystemOfUnits, Room.Height - Room.WorkplaneHeight),
                P1 = dimensioningPoint,
                P2 = roomOrigin,
                DrawBoundaries = _drawBoundaries,
                DrawBorder = _drawBorderForLabels,
                BoundaryPen = _boundaryPen,
                DimensionsPen = _dimensionsPen,
                LabelWidth = _settings.DefaultDimensionLabelWidth,
                PixelScalePerRank = _settings.ScaleFactorPerRank
            };

            Dimensioning.Create(this, dimSettings);
        }

        private double ConvertDistanceValue(SystemOfUnits type, double value)
        {
            // SI values pass through unchanged; every other unit system is converted from metres
            // to feet.
            return type == SystemOfUnits.SI ? value : MathToolBox.MeterToFeet(value);
        }

        private void InsertLuminaireForTopView(LuminairePosition lp,
            Point2D origin, int lumLengthInPx, int lumWidthInPx)
        {
            // The mounting point in pixels is the room origin plus the scaled X and Y position. Y
            // is measured down from the room's top edge.
            var lphX = origin.X + ToPx(lp.Position.X, _scale);
            var lphY = origin.Y + ToPx(lp.Position.Y, _scale);

            // A luminaire width of zero pixels is drawn as a round luminaire, whose length is
            // taken as its diameter.
            if (lumWidthInPx == 0)
                InsertRoundLuminaireInTopView(lp, lphX, lphY, lumLengthInPx);
            else
                InsertRectangularLuminaireInTopView(lp, lphX, lphY, lumLengthInPx, lumWidthInPx);

            if (_settings.DrawMountingPoints)
                Canvas.Childrens.Add(Gfx.Circle(lphX, lphY, 2, _lphBrush));
        }

        private void InsertRoundLuminaireInTopView(LuminairePosition lp, int lphX, int lphY, int lumLengthInPx)
        {
            // The index text sits left of the circle: half a frame distance further left and half
            // a frame distance below the centre.
            var lpRadius = (int) (lumLengthInPx * 0.5);
            var indicesPosX = lphX - lpRadius;
            Canvas.Childrens.Add(Gfx.Circle(lphX, lphY, lumLengthInPx * 0.5, _luminaireBrush));

            if (_settings.DrawLuminaireIndices)
                Canvas.Childrens.Add(Gfx.Text(lp.Index.ToString(),
                    indicesPosX - FrameDistance / 2, lphY + FrameDistance / 2, 25, _indexTextStyle, false));
        }

        private void InsertRectangularLuminaireInTopView(LuminairePosition lp, int lphX, int lphY,
            int lumLengthInPx, int lumWidthInPx)
        {
            // Only an angle of exactly 90 swaps length and width in the drawing. Any other angle
            // draws the luminaire with its length along the X axis.
            if (!_arrangement.LuminaireRotationInDegree.Equals(90))
            {
                var posX = lphX - (int) (lumLengthInPx * 0.5);
                var posY = lphY - (int) (lumWidthInPx * 0.5);
                Canvas.Childrens.Add(Gfx.Rectangle(posX, posY, lumLengthInPx, lumWidthInPx, _luminaireBrush));

                if (_settings.DrawLuminaireIndices)
                    Canvas.Childrens.Add(Gfx.Text(lp.Index.ToString(),
                        posX - FrameDistance / 2, lphY + FrameDistance / 2, 25, _indexTextStyle, false));
            }
            else
            {
                var posX = lphX - (int) (lumWidthInPx * 0.5);
                var posY = lphY - (int) (lumLengthInPx * 0.5);
                Canvas.Childrens.Add(Gfx.Rectangle(posX, posY, lumWidthInPx, lumLengthInPx, _luminaireBrush));

                if (_settings.DrawLuminaireIndices)
                    Canvas.Childrens.Add(Gfx.Text(lp.Index.ToString(),
                        posX - FrameDistance / 2, lphY + FrameDistance / 2, 25, _indexTextStyle, false));
            }
        }

        private void InsertLuminaireForSideView(Point3D lph, Point2D roomOrigin, int lumLengthInPx,
            int lumWidthInPx, int lumHeightInPx)
        {
            var roomTopHeight = roomOrigin.Y + ToPx(Room.Height, _scale);
            var lphX = roomOrigin.X + ToPx(lph.X, _scale);
            // Canvas y grows downward, so the mounting point is the room's bottom edge minus the
            // mounting height in pixels. roomTopHeight actually holds that bottom edge.
            var lphY = roomTopHeight - ToPx(_lph, _scale);
            // The body is drawn above the mounting point, from lphY minus the luminaire height up
            // to lphY. Direct-and-indirect luminaires are instead centred on the mounting point.
            var posY = lphY - lumHeightInPx;

            if (_isDirectAndIndirect)
                posY = lphY - (int) (lumHeightInPx * 0.5);

            if (lumWidthInPx == 0)
                InsertRoundLuminaireInSideView(lphX, posY, lumLengthInPx, lumHeightInPx);
            else
            {
                double posX;

                // The side view looks across the length, so an unrotated luminaire shows its
                // length and a 90 degree one shows its width.
                if (!_arrangement.LuminaireRotationInDegree.Equals(90))
                {
                    posX = lphX - (int) (lumLengthInPx * 0.5);
                    Canvas.Childrens.Add(Gfx.Rectangle(posX, posY, lumLengthInPx, lumHeightInPx, _luminaireBrush));
                }
                else
                {
                    posX = lphX - (int) (lumWidthInPx * 0.5);
                    Canvas.Childrens.Add(Gfx.Rectangle(posX, posY, lumWidthInPx, lumHeightInPx, _luminaireBrush));
                }
            }

            if (_settings.DrawMountingPoints)
                Canvas.Childrens.Add(Gfx.Circle(lphX, lphY, 2, _lphBrush));
        }

        private void InsertLuminaireForFrontView(Point3D lph, Point2D roomOrigin, int lumLengthInPx,
            int lumWidthInPx, int lumHeightInPx)
        {
            var roomTopHeight = roomOrigin.Y + ToPx(Room.Height, _scale);
            // The front view's horizontal axis is room width, so the position's Y coordinate
            // becomes the pixel X.
            var lphX = roomOrigin.X + ToPx(lph.Y, _scale);
            var lphY = roomTopHeight - ToPx(_lph, _scale);
            var posY = lphY - lumHeightInPx;

            if (_isDirectAndIndirect)
                posY = lphY - (int) (lumHeightInPx * 0.5);

            if (lumWidthInPx == 0)
                InsertRoundLuminaireInSideView(lphX, posY, lumLengthInPx, lumHeightInPx);
            else
                InsertRectangularLuminaireInSideView(lphX, posY, lumLengthInPx, lumWidthInPx, lumHeightInPx);

            if (_settings.DrawMountingPoints)
                Canvas.Childrens.Add(Gfx.Circle(lphX, lphY, 2, _lphBrush));
        }

        /// <summary>
        /// lphY receives the top edge of the body already computed by the caller, not the mounting
        /// point. A round luminaire seen from the side is a rectangle as wide as its diameter.
        /// </summary>
        private void InsertRoundLuminaireInSideView(int lphX, int lphY, int lumLengthInPx, int lumHeightInPx)
        {
            var posX = lphX - (int) (lumLengthInPx * 0.5);
            Canvas.Childrens.Add(Gfx.Rectangle(posX, lphY, lumLengthInPx, lumHeightInPx, _luminaireBrush));
        }

        private void InsertRectangularLuminaireInSideView(int lphX, int posY, int lumLengthInPx, int lumWidthInPx,
            int lumHeightInPx)
        {
            // This is the reverse of the side view. The front view looks along the length, so an
            // unrotated luminaire shows its width and a 90 degree one shows its length.
            if (!_arrangement.LuminaireRotationInDegree.Equals(90))
            {
                var posX = lphX - (int) (lumWidthInPx * 0.5);
                Canvas.Childrens.Add(Gfx.Rectangle(posX, posY, lumWidthInPx, lumHeightInPx, _luminaireBrush));
            }
            else
            {
                var posX = lphX - (int) (lumLengthInPx * 0.5);
                Canvas.Childrens.Add(Gfx.Rectangle(posX, posY, lumLengthInPx, lumHeightInPx, _luminaireBrush));
            }
        }

        private void InsertVerticalAxisDescription(IRectangle rect)
        {
            var axisPosX = rect.X;
            // The vertical axis caption sits above the room's top-left corner, half a caption
            // height plus half a frame distance above the top edge.
            var axisPosY = rect.Y - _axisDescriptionHeight / 2.0 - 0.5 * FrameDistance;

            Canvas.Childrens.Add(Gfx.Text(_settings.VerticalAxisText,
                axisPosX, axisPosY, 20, _labelTextStyle, false));
        }

        private void InsertHorizontalAxisDescription(IRectangle rect)
        {
            // The horizontal axis caption sits one and a half frame distances right of the room's
            // bottom-right corner, raised by half a caption height.
            var axisPosX = rect.X + rect.Width + 1.5 * FrameDistance;
            var axisPosY = rect.Y + rect.Height - _axisDescriptionHeight / 2.0;

            Canvas.Childrens.Add(Gfx.Text(_settings.HorizontalAxisText,
                axisPosX, axisPosY, 20, _labelTextStyle, false));
        }

        private int ToPx(double value, double scale)
        {
            // Converts a metre length or coordinate to whole pixels with the given
            // pixels-per-metre scale. For example, 2.5 m at 68 px/m gives 170.
            return (value * scale).ToInt();
        }
    }
}
