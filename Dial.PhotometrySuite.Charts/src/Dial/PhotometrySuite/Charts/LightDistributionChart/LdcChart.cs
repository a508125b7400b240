/*
 * Abstract base for light distribution charts. The constructor derives an intensity scale factor,
 * three legend text styles and the effective LDC type from the settings and the data. Create then
 * sets up the canvas, fills PlanesToDraw, sets MaxIntensity, requests the coordinate system for
 * the legend height, and draws five layers in the order the settings give. Derived classes supply
 * the curves, intensity labels and angle labels, and may reserve extra vertical space below the
 * plot for the legend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;

namespace Dial.PhotometrySuite.Charts.LightDistributionChart;

internal abstract class LdcChart : PhotometryChart
{
    /// <summary>
    /// Stays 1 unless an OtherFlux is set and the photometry is absolute; then it rescales to that
    /// flux, e.g. OtherFlux 3000 lm over an integrated sum of 1500 lm gives 2.
    /// </summary>
    protected double IntensityFactor { get; } = 1;

    protected List<PathSettings> PlanesToDraw { get; } = new();
    private readonly TextStyle _legendLeftHugeStyle;
    private readonly TextStyle _legendNormalStyle;
    private readonly TextStyle _legendRightHugeStyle;
    private readonly ILdcSettings _settings;

    protected LdcChart(IPhotometryData data, ILdcSettings settings) : base(data, settings)
    {
        _settings = settings;

        if (!_settings.OtherFlux.Equals(0) && data.IsAbsolutePhotometry)
            IntensityFactor = settings.OtherFlux / data.Calculations.IntegratedFluxes.Sum;


        _legendLeftHugeStyle = new TextStyle
        {
            FontName = _settings.FontName,
            FontSize = _settings.FontSizeHugeInPt,
            Background = StdTransparent,
            FontColor = StdFontColor,
            FontWeight = FontWeight.Regular,
            BoxOrigin = BoxOrigin.LeftTop,
            TextAlignment = TextAlignment.Left
        };
        // Copies the left huge style and changes only the anchor and alignment, so right-hand
        // legend text shares its font, size and colours.
        _legendRightHugeStyle = new TextStyle(_legendLeftHugeStyle)
        {
            BoxOrigin = BoxOrigin.RightTop,
            TextAlignment = TextAlignment.Right
        };
        // Same as the left huge style but with the normal font size, used for plane labels and as
        // the base of the header style.
        _legendNormalStyle = new TextStyle(_legendLeftHugeStyle)
        {
            FontSize = _settings.FontSizeNormalInPt
        };

        // Unspecified means the type is taken from the integrated flux calculation instead of the
        // settings.
        LdcType = settings.LdcType == Core.DataInterface.LdcType.Unspecified
            ? data.Calculations.IntegratedFluxes.LdcType
            : settings.LdcType;
    }

    protected LdcType LdcType { get; }

    protected double StepSize { get; set; }

    protected double StepCount { get; set; }

    /// <summary>
    /// Set by SetupPlanesToDraw during Create, before any layer is drawn.
    /// </summary>
    protected double MaxIntensity { get; set; }

    protected abstract void DrawCurves();
    protected abstract void DrawIntensities(LdcType ldcType);
    protected abstract void DrawAngles(Point2D p, LdcType ldcType);

    /// <summary>
    /// Extra pixels between the plot area and the legend; it moves both the legend background and
    /// the legend base point down.
    /// </summary>
    protected virtual int GetYSpaceForLegend()
    {
        return 0;
    }

    protected override void DrawLegend()
    {
        // Fills the band from the bottom of the plot area, plus any legend offset, to the canvas
        // bottom plus FrameDistance.
        Canvas.Childrens.Add(Gfx.Rectangle(0,
            AoI.Extension.Height + GetYSpaceForLegend(),
            AoI.Extension.Width,
            CanvasHeight - AoI.Extension.Height + FrameDistance,
            BackgroundBrush));

        if (_settings.ShowIntensities)
            DrawIntensities(LdcType);

        // Checked before the ShowLegend return, so intensities and the header still appear when
        // the legend itself is hidden.
        if (_settings.UseArticleNumberInHeader || !string.IsNullOrEmpty(_settings.UserDefinedHeader))
            DrawHeaderContent(new Point2D(FrameDistance, FrameDistance));


        if (!_settings.ShowLegend)
            return;

        var legendBasePoint = new Point2D(0, AoI.Extension.Height + FrameDistance + GetYSpaceForLegend());

        if (_settings.ShowValueUnit)
            DrawUnit(legendBasePoint);

        if (_settings.ShowEfficiency)
            DrawOutputRatio(legendBasePoint);

        if (_settings.ShowPlanesLegend)
            DrawPlaneLegend(legendBasePoint);
    }

    /// <summary>
    /// Order matters: SetupPlanesToDraw must run before RenderLayerOrder, because the drawing steps
    /// use PlanesToDraw and MaxIntensity.
    /// </summary>
    public override IBitmapWrapper Create(GfxFormat gfxFormat)
    {
        base.Create(gfxFormat);

        InitializeCanvas();
        SetupPlanesToDraw();

        GetCoordinateSystem(GetLegendHeight());

        RenderLayerOrder();
        return new BitmapWrapper(Canvas.Transform());
    }

    private void RenderLayerOrder()
    {
        // Exactly five entries are required, but their values are not checked, so a repeated layer
        // is drawn twice and a missing one is not drawn.
        if (_settings.Layerorder == null || _settings.Layerorder.Count != 5)
            throw new ArgumentException("Layerorder must contain 5 layers!");

        foreach (var layerType in _settings.Layerorder)
            switch (layerType)
            {
                case LayerType.CoordinateSystem:
                    DrawCoordinateSystem();
                    break;
                case LayerType.Angles:
                    if (_settings.ShowAngles)
                        DrawAngles(new Point2D(), LdcType);
                    break;
                case LayerType.Curve:
                    DrawCurves();
                    break;
                case LayerType.Legend:
                    DrawLegend();
                    break;
                case LayerType.Frame:
                    DrawFrame();
                    break;
            }
    }

    /// <summary>
    /// Places the unit label one frame distance in from the left and half a line down, limited to
    /// half the inner width; the first LEO decides between absolute and relative units.
    /// </summary>
    private void DrawUnit(Point2D p)
    {
        p.X += FrameDistance;
        p.Y += HalfLineSpacing;
        var maxWidth = (AoI.Extension.Width - 2 * FrameDistance) / 2;

        Canvas.Childrens.Add(Data.ReadModel.Leos[0].Photometry.IsAbsolutePhotometry
            ? Gfx.Text("cd", p.X, p.Y, maxWidth, _legendLeftHugeStyle)
            : Gfx.Text("cd/klm", p.X, p.Y, maxWidth, _legendLeftHugeStyle));
    }

    /// <summary>
    /// The user header takes the first row. The article number takes that row only when there is no
    /// header text; otherwise it goes on a second row.
    /// </summary>
    private void DrawHeaderContent(Point2D p)
    {
        var style = new TextStyle(_legendNormalStyle)
        {
            FontSize = _settings.FontSizeProductDescriptionInPt
        };
        style.BoxOrigin |= BoxOrigin.HorizontalCentered;
        var maxWidth = AoI.Extension.Width - 2.0 * _settings.FrameWidth;


        // Row height is the font size converted to pixels plus half a line of padding above and
        // below.
        var height = Canvas.PtToPx(_settings.FontSizeProductDescriptionInPt) + 2 * HalfLineSpacing;

        // Semi-transparent white fill (alpha 192) with a zero-width stroke, so the plot stays
        // faintly visible behind the header.
        var backgroundBrush = Gfx.StrokeAndFillStyle(0, DialColors.Transparent,
            new DialColorWrapper(DialColors.White.Red, DialColors.White.Green, DialColors.White.Blue, 192));
        var background = Gfx.Rectangle(_settings.FrameWidth,
            _settings.FrameWidth,
            maxWidth,
            height,
            backgroundBrush);

        var hasText = !string.IsNullOrEmpty(_settings.UserDefinedHeader);
        if (hasText)
        {
            Canvas.Childrens.Add(background);
            Canvas.Childrens.Add(Gfx.Text(_settings.UserDefinedHeader, FrameDistance, 0, maxWidth, style));
        }

        if (!hasText && _settings.UseArticleNumberInHeader)
        {
            Canvas.Childrens.Add(background);
            Canvas.Childrens.Add(Gfx.Text(Data.ArticleNumber, FrameDistance, 0, maxWidth, style));
        }

        if (hasText && _settings.UseArticleNumberInHeader)
        {
            // Starts one pixel above the end of the first row, so the two backgrounds overlap and
            // leave no gap.
            var articleNumberBackground = Gfx.Rectangle(_settings.FrameWidth,
                _settings.FrameWidth + height - 1,
                maxWidth,
                height,
                backgroundBrush);
            Canvas.Childrens.Add(articleNumberBackground);
            Canvas.Childrens.Add(Gfx.Text(Data.ArticleNumber, FrameDistance, height - 1, maxWidth, style));
        }
    }

    /// <summary>
    /// Right-aligned at the right frame edge. Absolute photometry shows the flux in lumens, with
    /// OtherFlux taking precedence; otherwise it shows the light output ratio as a percentage.
    /// </summary>
    private void DrawOutputRatio(Point2D p)
    {
        var maxWidth = (AoI.Extension.Width - 2 * FrameDistance) / 2;
        p.X = AoI.Extension.Width - FrameDistance;
        var fullLightFlux = Data.Calculations.IntegratedFluxes.Sum;
        if (!_settings.OtherFlux.Equals(0))
            fullLightFlux = _settings.OtherFlux;

        Canvas.Childrens.Add(Data.ReadModel.Leos[0].Photometry.IsAbsolutePhotometry
            ? Gfx.Text($"{fullLightFlux:F0} lm", p.X, p.Y, maxWidth, _legendRightHugeStyle)
            : Gfx.Text($"η = {Data.ReadModel.LightOutputRatio:P0}", p.X, p.Y, maxWidth, _legendRightHugeStyle));
    }

    private void DrawPlaneLegend(Point2D p)
    {
        p.X = FrameDistance;
        // Moves the plane list below the unit/efficiency line when either of those is shown.
        if (_settings.ShowEfficiency || _settings.ShowValueUnit)
            p.Y += FrameDistance + FrameDistance + Canvas.PtToPx(_settings.FontSizeNormalInPt);

        // Sample line length is 5% of the plot width, e.g. 400 px gives 20 px.
        var lineLenght = (int)(AoI.Extension.Width * 0.05);
        var maxWidth = Canvas.PtToPx(_settings.FontSizeNormalInPt) * 8;
        var planes = PlanesToDraw.ToArray();
        for (var i = 0; i < planes.Length; i++)
        {
            IStrokeStyle strokeStyle;
            if (planes[i].LineType == LineType.Dash)
            {
                var dashStyle = Gfx.DashArray(planes[i].DashStyle.Solid, PlanesToDraw[i].DashStyle.Gap);
                strokeStyle = Gfx.StrokeStyle(planes[i].Width, planes[i].PathColor, dashStyle);
            }
            else
                strokeStyle = Gfx.StrokeStyle(planes[i].Width, planes[i].PathColor);

            Canvas.Childrens.Add(Gfx.Line(p.X, p.Y, p.X + lineLenght, p.Y, strokeStyle));
            p.X += lineLenght + FrameDistance;
            // Each entry names the plane and its opposite half-plane, the angle and the angle plus
            // 180, each passed through Std.CheckAngleRangeForC.
            Canvas.Childrens.Add(Gfx.Text(
                $"C{Std.CheckAngleRangeForC(planes[i].Angle):F0}/C{Std.CheckAngleRangeForC(planes[i].Angle + 180.0):F0}",
                p.X, p.Y, maxWidth, _legendNormalStyle));

            // Resets to the left margin and steps down one text line plus half a line for the next
            // entry.
            p.X = FrameDistance;
            p.Y += HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeNormalInPt);
        }
    }


    private void SetupPlanesToDraw()
    {
        var settings = _settings;
        // An empty plane configuration is rejected before the list is filled.
        if (settings.PlaneConfiguration == null || !settings.PlaneConfiguration.Any())
            throw new ArgumentException("No planes are configured. Configuration is not valid!");

        PlanesToDraw.Clear();
        foreach (var path in settings.PlaneConfiguration) PlanesToDraw.Add(path);

        // When ShowPlaneIMax is set, the Imax plane is added before the maximum is computed, so
        // its intensity is included.
        if (settings.ShowPlaneIMax) AddPlaneForIMax(settings);

        var iMax = 0.0;
        var hasMaxIntensities = GetIMaxForConfiguredPlanes(PlanesToDraw.ToArray(),
            out iMax);

        // If the configured planes give no intensity, the Imax plane is added as a fallback so at
        // least one curve shows the peak.
        if (!hasMaxIntensities && !settings.ShowPlaneIMax) AddPlaneForIMax(settings);

        // A zero maximum would leave the chart without a scale, so this option substitutes
        // Std.DefaultMaxIntensity.
        if (_settings.DoCreateEmptyChartWhenLuminaireFluxIsZero && iMax.IsZero())
            MaxIntensity = Std.DefaultMaxIntensity;
        else
            MaxIntensity = iMax;
    }

    /// <summary>
    /// Builds a plane at the C angle of the overall peak intensity, drawn solid orange with a faint
    /// yellow fill (alpha 32) and coordinate-system line width.
    /// </summary>
    private void AddPlaneForIMax(ILdcSettings s)
    {
        var intensityAngle = Data.Calculations.GetCgOfMaxIntensity().C;
        var pathColor = DialColors.Yellow;
        pathColor.Alpha = 32;
        var iMaxPath = new PathSettings(intensityAngle, s.CoordSysWidth, DialColors.Orange, pathColor,
            new DashStyle(16, 16), LineType.Solid);
        PlanesToDraw.Add(iMaxPath);
    }

    /// <summary>
    /// Takes the largest intensity over each plane's C angle and its opposite C+180. If all are
    /// zero, it returns the overall maximum and false, which tells the caller to add the Imax
    /// plane.
    /// </summary>
    private bool GetIMaxForConfiguredPlanes(PathSettings[] planes, out double iMax)
    {
        iMax = 0;
        double relevantIMax;

        for (var i = 0; i < planes.Length; i++)
        {
            Data.Calculations.TryGetMaxIntensityForSpecificCAngle(planes[i].Angle, out relevantIMax);
            if (relevantIMax > iMax) iMax = relevantIMax;

            Data.Calculations.TryGetMaxIntensityForSpecificCAngle(planes[i].Angle + Std.C180Degree, out relevantIMax);
            if (relevantIMax > iMax) iMax = relevantIMax;
        }

        if (iMax.Equals(0.0))
        {
            iMax = Data.Calculations.GetMaxIntensity();
            return false;
        }

        return true;
    }
}
