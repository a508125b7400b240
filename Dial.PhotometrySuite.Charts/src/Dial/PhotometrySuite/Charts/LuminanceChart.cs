/*
 * Draws a polar luminance chart for each configured plane of the first luminaire in the data, and
 * can also export the same sampled luminances as a data table. The bitmap path in Create runs in a
 * fixed order. Planes are checked first. GetCoordinateSystem then sets the area of interest, the
 * pixel radius, the rounded maximum and the ring count. DrawCoordinateSystem derives the ring
 * spacing that DrawLuminance later reuses, and curves, labels and legend are drawn on top, each
 * step depending on fields set by the steps before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.DataTable.Factory;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using static System.Math;
using static System.Convert;
using static Dial.PhotometrySuite.Charts.DataInterface.LineType;
using static Dial.PhotometrySuite.Core.DataInterface.LdcType;
using static Dial.PhotometrySuite.Core.Public.InterpolationType;
using static Dial.PhotometrySuite.Core.DataInterface.BoxOrigin;
using static Dial.PhotometrySuite.Core.DataInterface.FontWeight;
using static Dial.PhotometrySuite.Core.DataInterface.TextAlignment;
using static Dial.PhotometrySuite.ErrorHandling.Public.MessageType;
using FontType = Dial.PhotometrySuite.Core.DataInterface.FontType;
using Point2D = Dial.PhotometrySuite.Gfx.Interface.Point2D;

namespace Dial.PhotometrySuite.Charts;

internal class LuminanceChart : PhotometryChart, ILuminanceChart
{
	/// <summary>
	/// Angular spacing in degrees between radial grid lines, which gives 24 lines over a full turn.
	/// </summary>
	private const double Step = 15;
	private readonly TextStyle _hugeStyle;
	private readonly TextStyle _legendHugeStyle;	
	private readonly TextStyle _legendLeftStyle;
	private readonly TextStyle _normalCenterStyle;
	private readonly ILuminanceChartSettings _settings;
	/// <summary>
	/// Luminance mapped to the outer scale radius; ScaleSystem rounds it up, and a nonzero custom
	/// value replaces it.
	/// </summary>
	private double _maxLuminance;
	private int _stepCount;
	/// <summary>
	/// Pixel distance between rings; it is only set once DrawCoordinateSystem has run, and
	/// DrawLuminance relies on it.
	/// </summary>
	private double _stepSize;
	/// <summary>
	/// Pixel distance from the centre to the bottom edge of the area of interest, the radius that
	/// corresponds to _maxLuminance.
	/// </summary>
	private double _systemFactor;
	private double _valueStep;

	public LuminanceChart(IPhotometryData data, ILuminanceChartSettings settings) : base(data, settings)
	{
		_settings = settings;
		// Base style; the other three styles are copies of it with only the listed properties
		// changed, so the font name and size settings reach all of them.
		_normalCenterStyle = new TextStyle {
				FontName = _settings.FontName,
				FontSize = _settings.FontSizeNormalInPt,
				Background = StdBackground,
				FontColor = _settings.FontColor,
				FontWeight = Regular,
				BoxOrigin = MiddleCenter,
				TextAlignment = CenterTxtAlign
			};

		_legendLeftStyle = new TextStyle(_normalCenterStyle) {
				Background = StdTransparent,
				FontColor = StdFontColor,
				BoxOrigin = MiddleLeft,
				TextAlignment = LeftTxtAlign
			};

		_hugeStyle = new TextStyle(_normalCenterStyle) {
				FontSize = _settings.FontSizeHugeInPt
			};

		_legendHugeStyle = new TextStyle(_hugeStyle) {
				Background = StdTransparent,
				FontColor = StdFontColor,
				BoxOrigin = MiddleLeft,
				TextAlignment = LeftTxtAlign
			};
	}

	public DataTableFactory DataTableFactory { get; set; }

	public override bool IsAvailable()
	{
		var idOmega = Data.Calculations.IntegratedFluxes.Sum;
		// double.Equals treats NaN as equal to NaN, so this catches a NaN sum where == would not.
		var zeroFlux = idOmega.Equals(0.0) || idOmega.Equals(double.NaN);
		var indirectOnly = Data.Calculations.IntegratedFluxes.LdcType == LightDistributionIndirectOnly;

		if (zeroFlux) {
			Data.MsgHandler.SendMessage(this, new MessageEventArgs(Error, ExceptionAndMessageStrings.LuminaireFluxIsZeroString));
		}

		if (indirectOnly) {
			Data.MsgHandler.SendMessage(this, new MessageEventArgs(Message, ExceptionAndMessageStrings.LightDistributionIsIndirectOnlyString));
		}

		// Both messages are sent when both conditions hold, and either one makes the chart
		// unavailable.
		return !zeroFlux && !indirectOnly;
	}

	public override void ValidateAndThrow()
	{
		var idOmega = Data.Calculations.IntegratedFluxes.Sum;
		// Only a zero or NaN flux throws here; indirect-only data passes and is handled later in
		// DrawCurves.
		if (!(idOmega.Equals(0.0) || idOmega.Equals(double.NaN))) return;

		var innerException = new LuminaireFluxIsZeroException("idOmega", ExceptionAndMessageStrings.LuminaireFluxIsZeroString);
		throw new LuminanceChartRenderingException(string.Empty, ExceptionAndMessageStrings.LuminanceChartRenderIssueString, innerException);
	}

	public object Create(DataTableFormat dataTableFormat)
	{
		DataTableFactory = new DataTableFactory(dataTableFormat);
		var createTableData = new Dictionary<string, Dictionary<string, double>>();
		var totalSamples = 360.0 / Std.SampleStep;

		var le = Data.ReadModel.Leos.First();

		foreach(var conf in _settings.PlaneConfiguration) {
			// Planes with the same angle share one key, so a later plane replaces the earlier row.
			createTableData[$"G{conf.Angle}"] = new Dictionary<string, double>();

			// The loop index is passed as the first angle argument, giving one column per sample
			// counting up from C0.
			for(var i = 0; i < totalSamples; i++)
				createTableData[$"G{conf.Angle}"][$"C{i}"] = Data.Calculations.GetLuminance(le, Bilinear, i, conf.Angle, Data.ReadModel.Leos[0].Photometry.TotalFlux);
		}

		return DataTableFactory.CreateDataTable(createTableData);
	}

	public override IBitmapWrapper Create(GfxFormat gfxFormat)
	{
		base.Create(gfxFormat);

		// ConfigurePlanes must come before GetLegendHeight and the drawing code, which read
		// PlaneConfiguration without a null check.
		InitializeCanvas();
		ConfigurePlanes();
		GetCoordinateSystem(GetLegendHeight());
		DrawCoordinateSystem();
		DrawCurves();
		DrawLegend();
		DrawFrame();
		return new BitmapWrapper(Canvas.Transform());
	}

	protected override void DrawLegend()
	{
		// Angle and ring labels sit on the chart area and are drawn even when the legend itself is
		// switched off.
		if(_settings.ShowAngles) DrawAngles();
		if(_settings.ShowLuminance && !Data.DownwardFluxFraction.IsZero()) DrawLuminance();

		if (!Settings.ShowLegend) return;

		var background = Gfx.StrokeAndFillStyle(0.0, Core.DataInterface.DialColors.Transparent, Core.DataInterface.DialColors.White);
		// White box covering the strip below the area of interest that GetLegendHeight reserved.
		Canvas.Childrens.Add(Gfx.Rectangle(0.0, AoI.Extension.Height, AoI.Extension.Width, CanvasHeight - AoI.Extension.Height, background));

		var pLegend = new Point2D(FrameDistance, AoI.Extension.Height + FrameDistance);

		if (_settings.ShowValueUnit) DrawUnit(pLegend);
		if(_settings.ShowPlanesLegend) DrawPlaneLegend(pLegend);
	}

	protected override void DrawCoordinateSystem()
	{
		var strokeAndFillStyle = Gfx.StrokeAndFillStyle(_settings.CoordSysWidth, _settings.CoordSysColor, Core.DataInterface.DialColors.Transparent);
		var strokeStyle = Gfx.StrokeStyle(_settings.CoordSysWidth, _settings.CoordSysColor);

		// For example, a centre 150 px above the bottom edge with 5 steps gives 30 px per ring.
		_stepSize = (AoI.Extension.Height - AoI.Centre.Y) / _stepCount;

		// Starts at radius zero and draws three rings beyond the step count, reaching past the
		// bottom edge of the area.
		for(var i = 0; i < _stepCount + 3; i++) {
			var r = ToInt32(i * _stepSize);
			Canvas.Childrens.Add(Gfx.Circle(AoI.Centre.X, AoI.Centre.Y, r, strokeAndFillStyle));
		}

		var grad = 0.0;

		do {
			var rad = grad.ToRadian();

			var sinPhi = Sin(rad);
			var cosPhi = Cos(rad);

			// Each line starts one ring out from the centre, and angle 0 points along positive Y,
			// matching the curve points.
			var xStart = sinPhi * _stepSize + AoI.Centre.X;
			var yStart = cosPhi * _stepSize + AoI.Centre.Y;

			var xEnd = xStart + sinPhi * AoI.Extension.Width;
			var yEnd = yStart + cosPhi * AoI.Extension.Height;

			Canvas.Childrens.Add(Gfx.Line((int) xStart, (int) yStart, (int) xEnd, (int) yEnd, strokeStyle));

			grad += Step;
		} while(grad < 360);
	}

	protected override void GetCoordinateSystem(int legendHeight)
	{
		AoI = new AoI(new Size2D(CanvasWidth, CanvasHeight - legendHeight), _settings.FrameWidth, _settings.DrawFrame);

		_systemFactor = AoI.Extension.Height - AoI.Centre.Y;
		_maxLuminance = GetMaximumLuminance();

		// A custom value replaces the computed maximum, and its sign is dropped.
		if(_settings.CustomLuminance != 0) {
			_maxLuminance = Abs(_settings.CustomLuminance);
		}

		_stepCount = ScaleSystem(_maxLuminance, ref _maxLuminance);

		if (!_settings.ShowAngles) return;

		// With angle labels shown, one extra step of headroom is added and the scale is computed
		// again. For example, 3400 rounds to 3500 in 7 steps with a valueStep of 500, then 4000
		// rounds to 4000 in 5 steps. _systemFactor stays the same, so the curves move inward.
		_valueStep = _maxLuminance / _stepCount;
		_stepCount = ScaleSystem(_maxLuminance + _valueStep, ref _maxLuminance);
	}

	protected override int GetLegendHeight()
	{
		if (!_settings.ShowLegend) return 0;

		var height = 0;

		if (_settings.ShowValueUnit) height += HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeHugeInPt) + FrameDistance;
		if(_settings.ShowPlanesLegend) height += _settings.PlaneConfiguration.Count * Canvas.PtToPx(_settings.FontSizeNormalInPt) + FrameDistance;

		return height + FrameDistance + HalfLineSpacing;
	}

	private void DrawCurves()
	{
		// Indirect-only data draws a hint text at the centre instead of any curve.
		if(Data.Calculations.IntegratedFluxes.LdcType == LightDistributionIndirectOnly) {
			Canvas.Childrens.Add(Gfx.Text(_settings.HintTextForIndirectOnly, AoI.Centre.X, AoI.Centre.Y,
					300.0, _hugeStyle, false));
			return;
		}

		foreach(var cfg in _settings.PlaneConfiguration) {
			var strokeAndFillStyle = Gfx.StrokeAndFillStyle(cfg.Width, cfg.PathColor, cfg.FillColor);

			if (cfg.LineType == Dashed) strokeAndFillStyle.DashArray = Gfx.DashArray(cfg.DashStyle.Solid, cfg.DashStyle.Gap);

			// Each plane becomes one closed, filled polygon, drawn in configuration order so later
			// planes paint over earlier ones.
			var points = GetPointsForPlane(cfg);
			Canvas.Childrens.Add(Gfx.Polygon(points, strokeAndFillStyle));
		}
	}

	private void DrawAngles()
	{
		var grad = 0.0;
		// Because radOffset * Cos(rad) equals this offset again, labels at 0, 45 and 315 land at
		// Centre.Y + offset and those at 135, 180 and 225 at Centre.Y - offset; the 90 and 270
		// cases never use radOffset.
		var offset = AoI.Centre.Y - 12;

		do {
			var text = $"C{grad:F0}";
			var sWidth = MeasureText(text, _settings.FontName, _settings.FontSizeNormalInPt, FontType.Regular, Regular);

			var halfTxtWidth = sWidth.Width / 2f + FrameDistance;
			var rad = grad.ToRadian();
			var radOffset = offset / Cos(rad);

			double yStart;
			// Exact case matches work because grad only grows in whole 45 degree steps from zero;
			// side labels are pulled in from the edges by half their width plus FrameDistance.
			switch(grad) {
				case 0.0:
				case 45.0:
				case 315.0:
					yStart = AoI.Centre.Y + radOffset * Cos(rad);

					if (grad.Equals(0)) {
						Canvas.Childrens.Add(Gfx.Text(text, AoI.Centre.X, yStart - HalfLineSpacing, sWidth.Width, _normalCenterStyle, false));
						break;
					}

					if (grad.Equals(45.0)) {
						Canvas.Childrens.Add(Gfx.Text(text, AoI.RightCorner.X - halfTxtWidth, yStart - HalfLineSpacing, sWidth.Width, _normalCenterStyle, false));
						break;
					}

					Canvas.Childrens.Add(Gfx.Text(text, AoI.LeftCorner.X + halfTxtWidth, yStart - HalfLineSpacing, sWidth.Width, _normalCenterStyle, false));
					break;

				case 180.0:
				case 135.0:
				case 225.0:
					yStart = AoI.Centre.Y - radOffset * Cos(rad);

					if (grad.Equals(180.0)) {
						Canvas.Childrens.Add(Gfx.Text(text, AoI.Centre.X, yStart + HalfLineSpacing, sWidth.Width, _normalCenterStyle, false));
						break;
					}

					if (grad.Equals(135.0)) {
						Canvas.Childrens.Add(Gfx.Text(text, AoI.RightCorner.X - halfTxtWidth, yStart + HalfLineSpacing, sWidth.Width, _normalCenterStyle, false));
						break;
					}

					Canvas.Childrens.Add(Gfx.Text(text, AoI.LeftCorner.X + halfTxtWidth, yStart + HalfLineSpacing, sWidth.Width, _normalCenterStyle, false));
					break;

				case 90.0:
				case 270.0:
					if (grad.Equals(270.0)) {
						Canvas.Childrens.Add(Gfx.Text(text, AoI.LeftCorner.X + halfTxtWidth, AoI.Centre.Y, sWidth.Width, _normalCenterStyle, false));
						break;
					}

					Canvas.Childrens.Add(Gfx.Text(text, AoI.RightCorner.X - halfTxtWidth, AoI.Centre.Y, sWidth.Width, _normalCenterStyle, false));
					break;
			}

			grad += 45;
		} while(grad < 360.0);
	}

	private void DrawLuminance()
	{
		var le = Data.ReadModel.Leos.First();

		// Holds one value per plane, used only to hide ring labels that would collide with a curve
		// value.
		var ints = new double[_settings.PlaneConfiguration.Count];

		for(var i = 0; i < _settings.PlaneConfiguration.Count; i++) {
			ints[i] = Data.Calculations.GetLuminance(le, Bilinear, i, _settings.PlaneConfiguration[i].Angle,
					Data.ReadModel.Leos[0].Photometry.TotalFlux);
		}

		var valueStep = _maxLuminance / _stepCount;

		// Rings 0 and 1 and the outermost ring get no label. A label is hidden when any plane
		// value lies within 0.2 steps of it: with a valueStep of 500, ring 3 at 1500 is hidden by
		// a value of 1450.
		for(var i = 2; i < _stepCount; i++) {
			var show = true;
			var current = i * valueStep;

			for(var j = 0; j < ints.Length; j++) {
				show = ints[j] > current + 0.2 * valueStep || ints[j] < current - 0.2 * valueStep;

				if (!show) break;
			}

			if (!show) continue;

			var r = i * _stepSize;
			// Labels sit on the C0 axis at the ring radius, using _stepSize from
			// DrawCoordinateSystem.
			var p = new Point2D(AoI.Centre.X, ToInt32(AoI.Centre.Y + r));
			var txt = $"{i * valueStep:F0}";
			var sMeasure = MeasureText(txt, _settings.FontName, _settings.FontSizeNormalInPt, FontType.Regular, Regular);

			Canvas.Childrens.Add(Gfx.Text(txt, p.X, p.Y, sMeasure.Width, _normalCenterStyle, false));
		}
	}

	private void DrawUnit(Point2D p)
	{
		p.Y += HalfLineSpacing;
		// The unit text may take half the inner width of the area of interest.
		var w = (AoI.Extension.Width - 2 * FrameDistance) / 2;
		Canvas.Childrens.Add(Gfx.Text("cd/m²", p.X, p.Y, w, _legendHugeStyle, false));
	}

	private void DrawPlaneLegend(Point2D p)
	{
		p.X = FrameDistance;
		// The first row starts one normal text line plus two frame distances below the legend
		// origin, so it stays clear of the unit text.
		p.Y += 2 * FrameDistance + Canvas.PtToPx(_settings.FontSizeNormalInPt);

		// The sample line is 5 percent of the chart width; X is reset after each row, and Y
		// advances by one line plus half the line spacing.
		var lineLength = (int) (AoI.Extension.Width * 0.05);
		var textWidth = Canvas.PtToPx(_settings.FontSizeNormalInPt) * 5;

		for(var i = 0; i < _settings.PlaneConfiguration.Count; i++) {
			IStrokeStyle strokeStyle;

			if (_settings.PlaneConfiguration[i].LineType == Dashed) {
				var dash = Gfx.DashArray(_settings.PlaneConfiguration[i].DashStyle.Solid, _settings.PlaneConfiguration[i].DashStyle.Gap);
				strokeStyle = Gfx.StrokeStyle(1.0, _settings.PlaneConfiguration[i].PathColor, dash);
			}
			else strokeStyle = Gfx.StrokeStyle(1.0, _settings.PlaneConfiguration[i].PathColor);

			Canvas.Childrens.Add(Gfx.Line(p.X, p.Y, p.X + lineLength, p.Y, strokeStyle));

			p.X += lineLength + FrameDistance;

			Canvas.Childrens.Add(Gfx.Text(string.Format(CultureInfo.InvariantCulture, "g = {0:F1}°", _settings.PlaneConfiguration[i].Angle), p.X, p.Y, textWidth, _legendLeftStyle, false));

			p.X = FrameDistance;
			p.Y += HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeNormalInPt);
		}
	}

	private void ConfigurePlanes()
	{
		if (_settings.PlaneConfiguration != null && _settings.PlaneConfiguration.Any()) return;

		throw new ArgumentException("No planes are configured. Configuration is not valid!");
	}

	private double GetMaximumLuminance()
	{
		// Starts at zero, so data with no positive value yields 0, for which ScaleSystem returns 5
		// steps and leaves the maximum at 0.
		var maxLuminance = 0.0;
		var le = Data.ReadModel.Leos[0];
		var idOmega = le.Photometry.TotalFlux;

		foreach(var conf in _settings.PlaneConfiguration) {
			// Scans only the luminaire's own C angles, not the sample grid used for the curves.
			foreach(var gam in le.Photometry.CAngles) {
				var lum = Data.Calculations.GetLuminance(le, Bilinear, gam, conf.Angle, idOmega);

				if (lum > maxLuminance) maxLuminance = lum;
			}
		}

		return maxLuminance;
	}

	private Point2D[] GetPointsForPlane(PathSettings lineSettings)
	{
		var samples = 360.0 / Std.SampleStep;

		var le = Data.ReadModel.Leos.First();

		var points = new List<Point2D>();

		for(var i = 0; i < samples; i++) {
			// Radius in pixels: for example, 1750 against a maximum of 3500 with a _systemFactor
			// of 150 gives 75 px.
			var val = Data.Calculations.GetLuminance(le, Bilinear, i, lineSettings.Angle, Data.ReadModel.Leos[0].Photometry.TotalFlux) / _maxLuminance * _systemFactor;

			var x = AoI.Centre.X + Sin(((double) i).ToRadian()) * val;
			var y = AoI.Centre.Y + Cos(((double) i).ToRadian()) * val;

			points.Add(new Point2D((int) x, (int) y));
		}

		// Repeats the first point to close the outline.
		points.Add(points.First());
		return points.ToArray();
	}
}
