/*
 * Draws a polar light distribution chart (intensity against gamma angle for each selected C plane)
 * as shapes added to Canvas.Childrens. GetCoordinateSystem must run first: it sizes the drawing
 * area, shifts its centre for downward or upward charts, rounds the maximum intensity up to a
 * value from a fixed table and sets StepCount, StepSize, MaxIntensity and _radiusForIMaxInPx,
 * which the ring, curve and label drawing all read. Angle labels go where each gamma ray meets a
 * rectangle inset from the area, using margins and radii that InitializeAngleCalculation stores in
 * shared fields. Labels that would overlap a neighbour are then dropped. Intensity labels sit on
 * the vertical axis.
 */
using Dial.PhotometrySuite.Charts.Basics;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Gfx.Interface;
using SkiaSharp;
using PointF = Dial.PhotometrySuite.Gfx.Interface.Point2D;
using TextStyle = Dial.PhotometrySuite.Core.DataInterface.TextStyle;

namespace Dial.PhotometrySuite.Charts.LightDistributionChart;

internal class PolarLdcChart : LdcChart, IPolarLdcChart
{
    private readonly TextStyle _normalTextStyle;
    private readonly IPolarLdcSettings _settings;
    /// <summary>
    /// Inset margins and half-space radii filled by InitializeAngleCalculation from a label size;
    /// GetAngleDrawingPosition, GetAngles and AdjustAnglePosition read them, so they hold whatever
    /// the last initialisation stored.
    /// </summary>
    private double _distanceToHorizontalBorder;
    private double _distanceToVerticalBorder;
    private double _longestHorizontalDistance;
    private double _radiusForBothHalfSpaces;
    private double _radiusForDirectHalfSpace;
    private double _radiusForIMaxInPx;
    private double _radiusForIndirectHalfSpace;

    /// <summary>
    /// Used as cos(rad - π/2), which equals sin(rad), to get the distance along a ray to the left
    /// or right inset border.
    /// </summary>
    private readonly double _halfPI = Math.PI / 2;

    /// <summary>
    /// Scaled intensities always fall in [10, 100), so the search in GetScaleForCoordsys stops at
    /// index 20 (value 100) at the latest.
    /// </summary>
    private readonly int _maxIndex = 21;

    /// <summary>
    /// Ring count for each rounded maximum, paired by index with _values.
    /// </summary>
    private readonly int[] _steps =
    [
        5, 6, 5, 7, 5, 8,
        7, 5, 6, 5, 7, 6,
        7, 5, 5, 6, 7, 5,
        5, 6, 5
    ];

    /// <summary>
    /// Rounded maximum intensities, shifted into the 10..100 decade, that the scale may use.
    /// </summary>
    private readonly double[] _values =
    [
        10.0, 12.0, 12.5, 14.0, 15.0, 16.0,
        17.5, 20.0, 24.0, 25.0, 28.0, 30.0,
        35.0, 40.0, 50.0, 60.0, 70.0, 75,
        80.0, 90.0, 100.0
    ];

    /// <summary>
    /// Fraction of Centre.Y by which GetRadiusForIMaxAccordingToHalfSphere moves the centre for
    /// single half-space charts.
    /// </summary>
    private readonly double factor = 0.692;

    public PolarLdcChart(IPhotometryData data, IPolarLdcSettings settings) : base(data, settings)
    {
        _settings = settings;
        // Style for angle labels; DrawIntensities copies it and changes only the background and
        // weight.
        _normalTextStyle = new TextStyle
        {
            FontName = _settings.FontName,
            FontSize = _settings.FontSizeNormalInPt,
            Background = StdBackground,
            FontColor = _settings.FontColor,
            FontWeight = FontWeight.Normal,
            TextAlignment = TextAlignment.CENTER,
            BoxOrigin = BoxOrigin.CENTER_LEFT
        };
    }

    public override bool IsAvailable()
    {
        var calcFlux = Data.Calculations.IntegratedFluxes.Sum;
        // double.Equals treats NaN as equal to NaN, unlike ==, so the NaN test here does match a
        // NaN flux sum.
        var isAvailable = !calcFlux.Equals(0) && !calcFlux.Equals(double.NaN);
        if (!isAvailable)
            Data.MsgHandler.SendMessage(this, new MessageEventArgs(MessageType.Error, ExceptionAndMessageStrings.LuminaireFluxIsZeroString));
        // The error message is sent even when the settings allow an empty chart to be drawn.
        return isAvailable || _settings.DoCreateEmptyChartWhenLuminaireFluxIsZero;
    }

    public override void ValidateAndThrow()
    {
        var calcFlux = Data.Calculations.IntegratedFluxes.Sum;
        // Unlike IsAvailable, this ignores DoCreateEmptyChartWhenLuminaireFluxIsZero and throws
        // for any zero or NaN flux sum.
        if (!(calcFlux.Equals(0) || calcFlux.Equals(double.NaN)))
            return;

        var inner = new LuminaireFluxIsZeroException("idOmega", ExceptionAndMessageStrings.LuminaireFluxIsZeroString);
        throw new PolarLdcChartRenderingException(string.Empty, ExceptionAndMessageStrings.PolarLdcChartRenderIssueString, inner);
    }

    protected override void DrawCurves()
    {
        foreach (var element in PlanesToDraw.ToArray())
        {
            var style = Gfx.StrokeAndFillStyle(element.Width, element.PathColor, element.FillColor);
            if (element.LineType == LineType.Dashed)
                style.DashArray = Gfx.DashArray(element.DashStyle.Solid, element.DashStyle.Gap);
            // Each plane becomes one closed polygon scaled by the radius GetCoordinateSystem
            // stored.
            var points = GetPointsForPlane(element.Angle, _radiusForIMaxInPx);
            Canvas.Childrens.Add(Gfx.Polygon(points, style));
        }
    }

    protected override int GetLegendHeight()
    {
        if (!_settings.ShowLegend) return 0;
        var height = 0;
        // Example: efficiency shown, 3 planes listed, huge font 24 px, normal font 16 px,
        // HalfLineSpacing 5, FrameDistance 10 gives 39 + 58 + 5 + 10 = 112 px.
        if (_settings.ShowEfficiency || _settings.ShowValueUnit)
        {
            height += HalfLineSpacing + Canvas.PtToPx(_settings.FontSizeHugeInPt) +
                      FrameDistance;
        }

        if (_settings.ShowPlanesLegend)
        {
            height += PlanesToDraw.Count * Canvas.PtToPx(_settings.FontSizeNormalInPt) +
                      FrameDistance;
        }

        // The extra half line separates the header row from the plane list only when both are
        // present.
        if (_settings.ShowEfficiency || _settings.ShowValueUnit)
        {
            if (_settings.ShowPlanesLegend)
            {
                height += HalfLineSpacing;
            }
        }

        return height + FrameDistance;
    }

    protected override void DrawCoordinateSystem()
    {
        var coordinateSystem = Gfx.StrokeStyle(_settings.CoordSysWidth, _settings.CoordSysColor);
        var crossLineStyle = Gfx.StrokeStyle(_settings.CrossLineWidth, _settings.CrossLineColor);
        var outerStyle = Gfx.StrokeAndFillStyle(_settings.CoordSysWidth, _settings.CoordSysColor, DialColors.Transparent);

        // Rings keep going until one reaches the longer side of the area, so the area is filled
        // whatever its shape.
        var maxRadius = AoI.Extension.Height > AoI.Extension.Width ? AoI.Extension.Height : AoI.Extension.Width;

        int stepCounter = 1;
        int circleRadius;
        // A zero StepSize would never let the ring radius grow, so 5 px is used instead.
        var stepSize = Math.Abs(StepSize) == 0 ? 5 : Math.Abs(StepSize);
        do
        {
            // Radii are 1, 2, 3… times stepSize, rounded to whole pixels; the do-while always
            // draws at least one ring.
            circleRadius = Convert.ToInt32(stepCounter++ * stepSize);
            Canvas.Childrens.Add(Gfx.Circle(AoI.Centre.X, AoI.Centre.Y, circleRadius, outerStyle));
        }
        while (circleRadius < maxRadius);

        // Spokes every GammaStepSize degrees, 0° pointing along +y; GammaStepSize must be positive
        // for this loop to end.
        var i = 0.0;
        var maxLineLength = CanvasWidth > CanvasHeight ? CanvasWidth : CanvasHeight;
        do
        {
            var rad = i.ToRadian();
            var sin = Math.Sin(rad);
            var cosH = Math.Cos(rad);
            // Spokes start one StepSize out from the centre, so the innermost ring stays clear.
            var startX = sin * StepSize + AoI.Centre.X;
            var startY = cosH * StepSize + AoI.Centre.Y;
            var endX = startX + sin * maxLineLength;
            var endY = startY + cosH * maxLineLength;

            Canvas.Childrens.Add(Gfx.Line((int)startX, (int)startY,
                (int)endX, (int)endY, coordinateSystem));

            i += _settings.GammaStepSize;
        }
        while (i < 360);

        if (!_settings.ShowCrossLine)
            return;

        // The cross lines span the whole canvas, not just the drawing area.
        Canvas.Childrens.Add(Gfx.Line(AoI.Centre.X, 0, AoI.Centre.X, CanvasHeight, crossLineStyle));
        Canvas.Childrens.Add(Gfx.Line(0, AoI.Centre.Y, CanvasWidth, AoI.Centre.Y, crossLineStyle));
    }

    protected override void GetCoordinateSystem(int legendHeight)
    {
        // The legend strip is taken off the canvas height before the area is laid out.
        AoI = new AoI(new Size2D(CanvasWidth, CanvasHeight - legendHeight), _settings.FrameWidth, _settings.DrawFrame);
        // For Down and Up charts this call also moves AoI.Centre.Y.
        var radiusForIMaxInPx = GetRadiusForIMaxAccordingToHalfSphere(AoI, LdcType);
        double scaledMaxIntensity = 0;
        var localMaxIntensity = MaxIntensity * IntensityFactor;
        // A non-zero OtherIMaxForScale fixes the scale regardless of the measured maximum.
        if (!_settings.OtherIMaxForScale.IsZero())
            StepCount = GetScaleForCoordsys(Math.Abs(_settings.OtherIMaxForScale), ref scaledMaxIntensity,
                ref radiusForIMaxInPx) + 1;
        else
            StepCount = GetScaleForCoordsys(localMaxIntensity, ref scaledMaxIntensity, ref radiusForIMaxInPx) + 1;

        // Example: radius 300 px and maximum 347 cd give 7 rings, StepCount 8, StepSize 37.5 px
        // and MaxIntensity 350; curves then use 7 × 37.5 = 262.5 px for 350 cd.
        StepSize = radiusForIMaxInPx / StepCount;
        // When the intensity is zero the scale search leaves scaledMaxIntensity at 0, so
        // MaxIntensity becomes 0.
        MaxIntensity = scaledMaxIntensity;
        _radiusForIMaxInPx = radiusForIMaxInPx;
    }

    protected override void DrawAngles(PointF p, LdcType ldcType)
    {
        var texts = new Dictionary<double, IText>();
        // "360°" is measured once as the widest label, and that size drives both positioning and
        // the inset margins.
        var textSize = MeasureText("360°", _settings.FontName, _settings.FontSizeNormalInPt, FontType.Normal,
            FontWeight.Normal);
        var dg = 0.0;

        // Must precede GetAngleDrawingPosition, which reads the fields set here.
        InitializeAngleCalculation(textSize);
        do
        {
            double px = 0;
            double py = 0;

            if (GetAngleDrawingPosition(ldcType, ref dg, ref px, ref py))
            {
                dg += _settings.GammaStepSize;
                continue;
            }

            // Angles past 180 are folded so both sides read 0 to 180; for example dg 210 is
            // labelled "150°".
            var g = dg > 180.0 ? Math.Abs(360.0 - dg) : dg;
            // Keyed by the unfolded angle so DrawAnglesWithoutCollisions can find each label's
            // neighbours.
            texts.Add(dg, Gfx.Text($"{g:F0}°", px, py, textSize.Width, _normalTextStyle));
            dg += _settings.GammaStepSize;
        }
        while (dg < 360);
        DrawAnglesWithoutCollisions(texts);
    }

    protected override void DrawIntensities(LdcType ldcType)
    {
        // Turns StepCount back into the ring count from GetScaleForCoordsys; each call decrements
        // it again.
        StepCount--;
        // Example: MaxIntensity 350 over 7 rings gives labels 100, 150 … 350 at 2 × StepSize and
        // beyond.
        var intensitieStepToDraw = MaxIntensity / StepCount;
        var doIndirectDirectMultiplier = ldcType == LdcType.Down ? 1 : -1;
        var dgAngleToUse = ldcType == LdcType.Down ? 0.0 : 180.0;
        // Intensity on the vertical axis (C 0, gamma 0 or 180), where the curve crosses the
        // labels.
        var imaxIntensity = Data.Calculations.GetIntensity(InterpolationType.Interpolate, 0, dgAngleToUse, false) *
                            IntensityFactor;

        var intensityTextStyle = new TextStyle(_normalTextStyle)
        {
            Background = StdTransparent
        };

        if (_settings.ShowIntensitiesInBold)
            intensityTextStyle.FontWeight = FontWeight.Bold;

        // Starts at the second ring, so the first ring is never labelled.
        for (var i = 2; i < StepCount + 1.0; i++)
        {
            var intensity = intensitieStepToDraw * i;

            // A label within 20 % of a step of the axis intensity is left out; with a step of 50,
            // a 205 cd axis value hides the 200 label.
            if (imaxIntensity > intensity + 0.2 * intensitieStepToDraw ||
                imaxIntensity < intensity - 0.2 * intensitieStepToDraw)
            {
                var stepY = i * StepSize;
                var pos = new PointF(AoI.Centre.X, Convert.ToInt32(AoI.Centre.Y + stepY * doIndirectDirectMultiplier));
                var textSize = MeasureText($"{intensity:F0}", intensityTextStyle.FontName, intensityTextStyle.FontSize,
                    intensityTextStyle.FontType, intensityTextStyle.FontWeight);
                // The test against the 0° and 180° labels applies only when ShowIntensities is
                // true; otherwise every label in this loop is added.
                if (!_settings.ShowIntensities || !IsBoundingBoxCollidingForIntensity(ldcType, pos, textSize))
                    Canvas.Childrens.Add(Gfx.Text($"{intensity:F0}", pos.X, pos.Y, textBoxWidth: 120,
                        textStyle: intensityTextStyle));
            }
        }
    }

    private bool GetAngleDrawingPosition(LdcType ldcType, ref double angle, ref double pX, ref double pY)
    {
        var hypotenuse = 0.0;
        var rad = angle.ToRadian();

        switch (ldcType)
        {
            case LdcType.Down:
                // Distance along the ray to the top or bottom inset line; it grows without bound
                // near 90° and 270°.
                hypotenuse = _radiusForDirectHalfSpace / Math.Cos(rad);
                // Down charts drop angles pointing into the upper half; Up charts drop those
                // pointing into the lower half.
                if (angle > 105 && angle < 255)
                    return true;
                break;
            case LdcType.Up:
                hypotenuse = _radiusForIndirectHalfSpace / Math.Cos(rad);
                if (angle > 285 || angle < 75)
                    return true;
                break;
            case LdcType.Both:
                hypotenuse = _radiusForBothHalfSpaces / Math.Cos(rad);
                break;
        }

        // Distance along the ray to the left or right inset line.
        var horizontalValue = _longestHorizontalDistance / Math.Cos(rad - _halfPI);
        GetAngles(angle, rad, horizontalValue, hypotenuse, ref pX, ref pY);
        // false means the label is kept and pX, pY hold its position.
        return false;
    }

    private double GetRadiusForIMaxAccordingToHalfSphere(AoI aoi, LdcType ldcType)
    {
        // Distance from the centre down to the bottom of the area.
        var radiusInPx = aoi.Extension.Height - aoi.Centre.Y;
        if (ldcType is not (LdcType.Down or LdcType.Up))
            return radiusInPx;

        // Example: height 400, Centre.Y 200 gives correction 138 and radius 338; a Down chart
        // moves the centre to 62, leaving 338 px below it, and an Up chart moves it to 338.
        var dependingCorrection = (int)Math.Floor(factor * aoi.Centre.Y);
        // This reduces to Centre.Y plus the correction.
        radiusInPx = aoi.Extension.Height - (aoi.Extension.Height - (aoi.Centre.Y + dependingCorrection));
        if (ldcType == LdcType.Down)
            aoi.Centre.Y -= dependingCorrection;
        else
            aoi.Centre.Y += dependingCorrection;

        return radiusInPx;
    }

    private PointF[] GetPointsForPlane(double cInDegree, double radiusForIMaxInPx)
    {
        var cOne = Std.CheckAngleRangeForC(cInDegree);
        // Opposite half-plane, drawn mirrored to the left of the centre.
        var cTwo = Std.CheckAngleRangeForC(cInDegree + Std.C180Degree);
        var dgLoopMax = Std.G180Degree / Std.SampleStep;
        // One ring less than the full radius, matching the scale where MaxIntensity sits StepCount
        // - 1 rings out.
        var radius = radiusForIMaxInPx - StepSize;

        var pOne = new List<PointF>();
        for (var dg = 0; dg < dgLoopMax + 1.0; dg++)
        {
            // Example: 175 cd with MaxIntensity 350 and radius 262.5 px lies 131.25 px from the
            // centre.
            var iMaxValue = Data.Calculations.GetIntensity(InterpolationType.Interpolate, cOne, dg, false) *
                            IntensityFactor / MaxIntensity * radius;
            var hDistance = Math.Sin(((double)dg).ToRadian()) * iMaxValue;
            var vDistance = Math.Cos(((double)dg).ToRadian()) * iMaxValue;
            // The sign of the vertical offset depends on dgLoopMax, so gamma 0 points along +y
            // when it exceeds 90 and along -y otherwise.
            pOne.Add(dgLoopMax > 90.0
                ? new PointF((int)(AoI.Centre.X + hDistance),
                    (int)(AoI.Centre.Y + vDistance))
                : new PointF((int)(AoI.Centre.X + hDistance),
                    (int)(AoI.Centre.Y - vDistance)));
        }

        var pTwo = new List<PointF>();
        // Stops one short, so the final gamma, shared by both half-planes, comes only from pOne.
        for (var dg = 0; dg < dgLoopMax; dg++)
        {
            var iMaxValue = Data.Calculations.GetIntensity(InterpolationType.Interpolate, cTwo, dg, false) *
                            IntensityFactor / MaxIntensity * radius;
            var hDistance = Math.Sin(((double)dg).ToRadian()) * iMaxValue;
            var vDistance = Math.Cos(((double)dg).ToRadian()) * iMaxValue;
            pTwo.Add(dgLoopMax > 90.0
                ? new PointF((int)(AoI.Centre.X - hDistance),
                    (int)(AoI.Centre.Y + vDistance))
                : new PointF((int)(AoI.Centre.X - hDistance),
                    (int)(AoI.Centre.Y - vDistance)));
        }

        // Reversing pTwo makes one continuous outline through gamma 0; the polygon then closes
        // from pOne's last point back to pTwo's first.
        pTwo.Reverse();
        return pTwo.Concat(pOne).ToArray();
    }

    /// <summary>
    /// Puts the label on the ray at whichever is shorter, the distance to the horizontal border or
    /// to the vertical one, so it lands on the inset rectangle; the sign tests choose the direction
    /// along the ray. If both distances are exactly equal, no branch matches and pX, pY keep their
    /// incoming values.
    /// </summary>
    private void GetAngles(double angle, double rad, double horizontal, double vertical, ref double pX, ref double pY)
    {
        var absHori = Math.Abs(horizontal);
        var absVert = Math.Abs(vertical);

        if (vertical < 0 && absHori > absVert)
        {
            pX = AoI.Centre.X - vertical * Math.Sin(rad);
            pY = AoI.Centre.Y - vertical * Math.Cos(rad);
        }
        else if ((vertical > 0 || horizontal < 0) && absHori > absVert)
        {
            pX = AoI.Centre.X + vertical * Math.Sin(rad);
            pY = AoI.Centre.Y + vertical * Math.Cos(rad);
        }
        else if (horizontal > 0 && absHori < absVert)
        {
            pX = horizontal * Math.Sin(rad) + AoI.Centre.X;
            pY = horizontal * Math.Cos(rad) + AoI.Centre.Y;
        }
        else if (horizontal < 0 && absHori < absVert)
        {
            pX = AoI.Centre.X - horizontal * Math.Sin(rad);
            pY = AoI.Centre.Y - horizontal * Math.Cos(rad);
        }

        AdjustAnglePosition(rad, horizontal, vertical, ref pX, ref pY);
    }

    /// <summary>
    /// A point past an inset border is pulled onto it; since horizontal × sin(rad) equals
    /// _longestHorizontalDistance and vertical × cos(rad) equals the half-space radius, pX becomes
    /// centre ± that distance and pY centre ± that radius.
    /// </summary>
    private void AdjustAnglePosition(double rad, double horizontal, double vertical, ref double pX, ref double pY)
    {
        if (pX < _distanceToHorizontalBorder)
        {
            pX = AoI.Centre.X - horizontal * Math.Sin(rad);
        }
        else if (pX > AoI.RightBorderCorner.X - _distanceToHorizontalBorder)
        {
            pX = AoI.Centre.X + horizontal * Math.Sin(rad);
        }

        if (pY < _distanceToVerticalBorder)
        {
            pY = AoI.Centre.Y - vertical * Math.Cos(rad);
        }
        else if (pY > AoI.RightBorderCorner.Y - _distanceToVerticalBorder)
        {
            pY = AoI.Centre.Y + vertical * Math.Cos(rad);
        }
    }

    /// <summary>
    /// Returns the ring count for the rounded maximum, writes the rounded value, and may shrink
    /// radiusInPx so the widest lobe fits across.
    /// </summary>
    private int GetScaleForCoordsys(double maxIntensity, ref double scaledMaxIntensity, ref double radiusInPx)
    {
        // Zero intensity gives 5 rings and leaves both ref values untouched.
        if (maxIntensity.IsZero())
            return 5;

        var index = 0;
        // Example: 347 gives log10 2.54, pow 1, division 34.7, so index 12 is chosen: scaled
        // maximum 350 with 7 rings.
        var pow = Convert.ToInt32(Math.Floor(Math.Log10(maxIntensity) - 1));
        var division = maxIntensity / Math.Pow(10, pow);
        while (index < _maxIndex && _values[index] < division)
        {
            index++;
        }

        scaledMaxIntensity = _values[index] * Math.Pow(10, pow);
        var intensityDivideStep = _steps[index];
        var radiusStep = radiusInPx / intensityDivideStep;
        var gImaxFromCalc = GetMaximumGAngleForPlaneConfiguration(Data.Calculations);
        // Pixel length of the true maximum; radiusStep × intensityDivideStep is just radiusInPx.
        var lengthOfCorrectStep = radiusStep * intensityDivideStep *
                                  maxIntensity / scaledMaxIntensity;
        var angleDiff = Std.G90Degree - gImaxFromCalc;
        // With the maximum at gamma g this is length × sin(g), the sideways reach of the peak.
        var verticalDistance = lengthOfCorrectStep * Math.Cos(angleDiff.ToRadian());
        if (verticalDistance > AoI.Centre.X && AoI.Centre.X > 0)
        {
            // Example: radius 300, length 297.4, g 60° gives 257.6 px; with Centre.X 200 the
            // radius shrinks to about 232.9.
            radiusInPx = radiusInPx * (AoI.Centre.X / verticalDistance);
        }

        return intensityDivideStep;
    }

    private double GetMaximumGAngleForPlaneConfiguration(ILightDistributionCalculator ld)
    {
        // Each plane adds its own C angle and the opposite one, 180° further on.
        var cAnglesOfPlanes = new double[PlanesToDraw.Count * 2];
        for (var i = 0; i < PlanesToDraw.Count; i++)
        {
            cAnglesOfPlanes[i] = PlanesToDraw[i].Angle;
            cAnglesOfPlanes[i + PlanesToDraw.Count] = PlanesToDraw[i].Angle + Std.C180Degree;
        }

        var intensity = GetGAngleAndIMaxForHalfPlanes(ld, cAnglesOfPlanes);
        return GetBestGAngleForScale(intensity);
    }

    private Dictionary<double, double> GetGAngleAndIMaxForHalfPlanes(ILightDistributionCalculator ld,
        double[] cAngles)
    {
        var localMaxIntensityInCd = 0.0;
        var lampFlux = new CgDirection();
        var intensitiesForAngles = new Dictionary<double, double>();
        for (var i = 0; i < cAngles.Length; i++)
        {
            ld.TryGetCgOfMaxIntensityForSpecificCAngle(cAngles[i], out var dg);
            var intensity = ld.GetIntensity(InterpolationType.Interpolate, cAngles[i], dg.G);
            // Tracks a running maximum across planes, and the entry below is keyed by the gamma of
            // that running maximum, not of this plane's own peak. Example: peaks 300@30°, 250@40°,
            // 320@35° give {30: 300, 35: 320}.
            if (intensity > localMaxIntensityInCd)
            {
                lampFlux = dg;
                localMaxIntensityInCd = intensity;
            }

            if (intensitiesForAngles.ContainsKey(lampFlux.G))
            {
                if (intensitiesForAngles[lampFlux.G] < localMaxIntensityInCd)
                    intensitiesForAngles[lampFlux.G] = localMaxIntensityInCd;
            }
            else
            {
                intensitiesForAngles.Add(lampFlux.G, localMaxIntensityInCd);
            }
        }

        return intensitiesForAngles;
    }

    private double GetBestGAngleForScale(Dictionary<double, double> intensitiesForAngles)
    {
        // With no planes the dictionary is empty and Min throws InvalidOperationException.
        var min = intensitiesForAngles.Values.Min();
        var max = intensitiesForAngles.Values.Max();

        var tolerance = 0.1;
        // If all maxima are within 10 % of each other the smallest one's gamma is used; for 300
        // and 320 the ratio is 0.94, so gamma 30 is returned.
        if (Math.Abs(min / max - 1) <= tolerance)
        {
            return intensitiesForAngles.FirstOrDefault(x => x.Value == min).Key;
        }

        return intensitiesForAngles.FirstOrDefault(x => x.Value == max).Key;
    }

    private void DrawAnglesWithoutCollisions(Dictionary<double, IText> texts)
    {
        foreach (var currentItem in texts)
        {
            var currentItemTextSize = MeasureText($"{currentItem.Key:F0}°", _settings.FontName,
                _settings.FontSizeNormalInPt,
                FontType.Normal, FontWeight.Normal);
            // The first and last labels are always added.
            if (currentItem.Key < _settings.GammaStepSize || currentItem.Key >= 360 - _settings.GammaStepSize)
            {
                Canvas.Childrens.Add(currentItem.Value);
                continue;
            }

            // In these quadrants a label is checked against the one before it, in the others
            // against the one after it; it is dropped on overlap even if that neighbour was itself
            // dropped.
            if (currentItem.Key >= _settings.GammaStepSize && currentItem.Key < 90 ||
                currentItem.Key >= 180 && currentItem.Key < 270)
            {
                var left = currentItem.Value;
                // A neighbour that was skipped for the half-space cannot collide, so the label is
                // added.
                if (!texts.ContainsKey(currentItem.Key - _settings.GammaStepSize))
                {
                    Canvas.Childrens.Add(left);
                    continue;
                }

                var leftComparted = texts[currentItem.Key - _settings.GammaStepSize];
                var stepTextSizeLeft = MeasureText($"{currentItem.Key - _settings.GammaStepSize:F0}°",
                    _settings.FontName,
                    _settings.FontSizeNormalInPt,
                    FontType.Normal, FontWeight.Normal);
                if (!IsColliding(left, currentItemTextSize, leftComparted, stepTextSizeLeft))
                {
                    Canvas.Childrens.Add(left);
                }
            }
            else if (currentItem.Key >= 90 && currentItem.Key < 180 ||
                     currentItem.Key >= 270 && currentItem.Key < 360 - _settings.GammaStepSize)
            {
                var right = currentItem.Value;
                if (!texts.ContainsKey(currentItem.Key + _settings.GammaStepSize))
                {
                    Canvas.Childrens.Add(right);
                    continue;
                }

                var rightComparted = texts[currentItem.Key + _settings.GammaStepSize];
                var stepTextSizeRight = MeasureText($"{currentItem.Key + _settings.GammaStepSize:F0}°",
                    _settings.FontName,
                    _settings.FontSizeNormalInPt,
                    FontType.Normal, FontWeight.Normal);
                if (!IsColliding(right, currentItemTextSize, rightComparted,
                        stepTextSizeRight))
                {
                    Canvas.Childrens.Add(right);
                }
            }
        }
    }

    private bool IsColliding(IText currentItem, SKSize textSize,
        IText otherItem, SKSize otherTextSize)
    {
        // Two space widths are taken off each box, so labels may touch slightly without counting
        // as a collision.
        var paddingTextSize = MeasureText(" ", _settings.FontName, _settings.FontSizeNormalInPt,
            FontType.Normal, FontWeight.Normal);
        var boundingBoxCurrent = new BoundingBox2D(currentItem.X, currentItem.Y,
            textSize.Width - 2 * paddingTextSize.Width,
            textSize.Height);
        var boundingBoxOther = new BoundingBox2D(otherItem.X, otherItem.Y,
            otherTextSize.Width - 2 * paddingTextSize.Width,
            otherTextSize.Height);
        return boundingBoxCurrent.IsCollidingWith(boundingBoxOther);
    }

    private bool IsBoundingBoxCollidingForIntensity(LdcType ldcType, PointF position, SKSize size)
    {
        var angleTextSize = MeasureText("360°", _settings.FontName, _settings.FontSizeNormalInPt,
            FontType.Normal,
            FontWeight.Normal);

        // Positions of the 0° and 180° labels; if GetAngleDrawingPosition rejects an angle for
        // this chart type, it returns before writing and that position stays at (0, 0).
        var zeroDegreePos = GetAnglePosition(ldcType, 0.0, angleTextSize);
        var oneHundredEightyDegreePos = GetAnglePosition(ldcType, 180.0, angleTextSize);

        // Intensity labels are boxed around their centre point.
        var collidingBox = new BoundingBox2D(position.X - size.Width / 2.0f, position.Y - size.Height / 2.0f,
            size.Width, size.Height);
        var zeroBox = new BoundingBox2D(zeroDegreePos[0] - angleTextSize.Width / 2,
            zeroDegreePos[1] - angleTextSize.Height / 2, angleTextSize.Width, angleTextSize.Height);
        var oneHundredEightyBox = new BoundingBox2D(oneHundredEightyDegreePos[0] - angleTextSize.Width / 2,
            oneHundredEightyDegreePos[1] - angleTextSize.Height / 2, angleTextSize.Width, angleTextSize.Height);
        return collidingBox.IsCollidingWith(zeroBox) || collidingBox.IsCollidingWith(oneHundredEightyBox);
    }

    private double[] GetAnglePosition(LdcType ldcType, double angle, SKSize collidingSize)
    {
        // Overwrites the shared margin and radius fields, which DrawAngles also initialises from
        // the same "360°" size.
        InitializeAngleCalculation(collidingSize);
        var positions = new double[2];
        GetAngleDrawingPosition(ldcType, ref angle, ref positions[0], ref positions[1]);
        return positions;
    }

    private void InitializeAngleCalculation(SKSize size)
    {
        // Example: a 30 × 16 label in a 400 px high area centred at (200, 200) gives margins of 16
        // and 20, half-space radii of 184 and a horizontal distance of 180.
        _distanceToVerticalBorder = size.Height;
        _distanceToHorizontalBorder = size.Width * 2.0 / 3.0;
        _radiusForIndirectHalfSpace = AoI.Centre.Y - _distanceToVerticalBorder;
        _radiusForBothHalfSpaces = AoI.Centre.Y - _distanceToVerticalBorder;
        _radiusForDirectHalfSpace = AoI.Extension.Height - AoI.Centre.Y - _distanceToVerticalBorder;
        _longestHorizontalDistance = AoI.Centre.X - _distanceToHorizontalBorder;
    }
}
