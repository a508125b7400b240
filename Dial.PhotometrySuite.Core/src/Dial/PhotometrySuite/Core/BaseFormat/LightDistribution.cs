/*
 * Holds a photometric intensity table as C-plane halfplanes that share one G-angle list, and
 * answers intensity, peak, beam-angle and flux queries from it. The halfplanes are the editable
 * data. RecalculateLightDistribution flattens them into the C-major IValues vector and derives C
 * widths, increments, the peak, the zero-intensity cut-off band, the quarter-plane indices and the
 * integrated fluxes, so it must run after any change to halfplanes, G angles or total flux.
 * Constructors that take angle data split a flat intensity array into halfplanes, set the G angles
 * and then recalculate, in that order. GetIntensity is the common lookup: it interpolates
 * bilinearly or with three-point Lagrange weights, either on the measured table or, once
 * RecalculateLightDistribution has been called with true, on a resampled one-degree grid. Flux
 * zones sum, per G band, the C-weighted average intensity times the band's cosine difference, and
 * multiply the total by 2π.
 */
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using static Dial.PhotometrySuite.Core.Module;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Core.Serializable;
using Dial.PhotometrySuite.ErrorHandling;
using Dial.PhotometrySuite.ErrorHandling.Public;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dial.PhotometrySuite.Core.BaseFormat;

/// <summary>
/// Convenient class for access lamp datas inside a photometry file.
/// </summary>
internal class LightDistribution : ILightDistribution, IMessageable, ILightDistributionCalculator, IChangeableLightDistribution, ILightDistributionImportExport
{
    /// <summary>
    /// Constructors overwrite this default with the caller's threshold.
    /// RecalculateLightDistribution hands it to CalculateFlux, which passes it on to
    /// IntegratedFluxes.
    /// </summary>
    public double LdcTypeThreshold { get; } = Std.PercentageTreshold;
    /// <summary>
    /// Rebuilt from Halfplanes by RecalculateLightDistribution, so it follows the list order of the
    /// halfplanes; SortHalfplanes and RotateZAxisBy put that list in ascending angle order.
    /// </summary>
    public double[] CAngles { get; private set; } = Array.Empty<double>();
    public double[] GAngles { get; private set; } = Array.Empty<double>();
    /// <summary>
    /// Flattened C-major copy of all halfplane intensities: the value for plane c and G index g
    /// sits at c * GAngles.Length + g. With 24 planes and 37 G angles the vector holds 888 values,
    /// and plane 2, G index 5 is entry 79.
    /// </summary>
    public double[] IValues { get; private set; } = Array.Empty<double>();
    /// <summary>
    /// The halfplanes are the editable source. Every change to them must be followed by
    /// RecalculateLightDistribution, because CAngles, IValues, the weights and the fluxes are
    /// cached copies.
    /// </summary>
    public List<Halfplane> Halfplanes { get; private set; } = new();
    private readonly IMessageHandler _msgHandler;
    /// <summary>
    /// Indices of the planes at or near C90, C180 and C270, set by FindIndicesForC90C180C270. They
    /// bound the index search for irregular C spacing and define the mirror pairs in the symmetrize
    /// methods.
    /// </summary>
    private int _c180Idx;
    private int _c270Idx;
    private int _c90Idx;

    /// <summary>
    /// GetIntensity and TryGetGAngleForXPercentOfMaxIntensity treat any G strictly between
    /// _cutOffBelowAngle and _cutOffAboveAngle as zero intensity. RecalculateLightDistribution
    /// derives both and clamps them, so the lower one stays at most Std.G90Degree and the upper one
    /// at least Std.G90Degree.
    /// </summary>
    private double _cutOffAboveAngle;
    private double _cutOffBelowAngle;
    /// <summary>
    /// True once CreateIValuesForFastInterpolation has built the one-degree grid. GetIntensity,
    /// GetMaxIntensity, GetCgOfMaxIntensity and the per-plane maximum searches then read the grid
    /// instead of the measured table.
    /// </summary>
    private bool _doFastInterpolation;
    /// <summary>
    /// Resampled intensities on a 360 × 181 one-degree grid, in the same C-major layout as IValues
    /// with stride GCount, so C degree c and G degree g sit at c * 181 + g. Values are stored
    /// without absolute-photometry scaling.
    /// </summary>
    private double[] _fastIValues = Array.Empty<double>();
    /// <summary>
    /// _fastIValuesMax is the maximum of the grid. _maxIntensity is the maximum of IValues and is
    /// never below zero, because 0 is prepended before Max is taken.
    /// </summary>
    private double _fastIValuesMax;
    private double _maxIntensity;
    /// <summary>
    /// Grid sizes: G runs over whole degrees 0 to 180 inclusive and C over 0 to 359, with C 360
    /// wrapping to index 0.
    /// </summary>
    private const int GCount = 181;
    private const int CCount = 360;
    /// <summary>
    /// Whole-degree G sample list 0 to 180, filled once in the static constructor. The maximum
    /// searches use it in place of GAngles while the fast grid is active.
    /// </summary>
    private static readonly double[] FastGAngles;

    /// <summary>
    /// Azimuth width in degrees that each C plane stands for: half the gap to each neighbour, with
    /// the first and last plane reaching to 360. For planes 0, 90, 180 and 270 each width is 45 +
    /// 45 = 90, summing to 360; a single plane gets the full 360.
    /// </summary>
    private double[] _cAngleDeltas = Array.Empty<double>();
    /// <summary>
    /// For each G angle, |cos(upper band edge) − cos(lower band edge)|. The edges are the midpoints
    /// to the neighbouring angles, and at the two ends the end angles themselves. Recomputed on
    /// every recalculation.
    /// </summary>
    private double[] _gAngleCosWeights = Array.Empty<double>();

    static LightDistribution()
    {
        FastGAngles = new double[GCount];
        for (var i = 0; i < GCount; ++i)
            FastGAngles[i] = i;
    }

    /// <summary>
    ///     Creates a new light distribution parameterized by the supplied <see cref="ILightDistribution" />.
    /// </summary>
    /// <param name="ld">Provided <see cref="ILightDistribution" />.</param>
    public LightDistribution(ILightDistribution ld)
    {
        // Scalar settings are copied first; the table itself is split into halfplanes below.
        TotalFlux = ld.TotalFlux;
        LdtSymmetry = ld.LdtSymmetry;
        IsAbsolutePhotometry = ld.IsAbsolutePhotometry;
        LdcTypeThreshold = ld.LdcTypeThreshold;

        _msgHandler = ld.MsgHandler;

        // The flat source array is read C-major: plane i takes the countOf180 values starting at i
        // * countOf180. With 3 planes and 4 G angles, plane 1 gets entries 4 to 7. Skip and Take
        // simply yield fewer values when the array is short.
        var countOfC = ld.CAngles.Length;
        var countOf180 = ld.GAngles.Length;

        for (int i = 0; i < countOfC; i++)
        {
            var intensities = new List<double>();
            intensities.AddRange(ld.IValues.Skip(i * countOf180).Take(countOf180));
            Halfplanes.Add(new(ld.CAngles[i], intensities));
        }
        // G angles must be set before recalculating, because flattening, band weights, cut-offs
        // and flux integration all use GAngles.Length and its values.
        SetGAngles(ld.GAngles);

        // _doFastInterpolation is still false during construction, so no one-degree grid is built
        // here; a later RecalculateLightDistribution(true) call enables it.
        RecalculateLightDistribution(_doFastInterpolation);
    }

    public LightDistribution(PhotometrySerializable ld)
    {
        TotalFlux = ld.TotalFlux;
        LdtSymmetry = ld.LdtSymmetry;
        IsAbsolutePhotometry = ld.IsAbsolutePhotometry;
        LdcTypeThreshold = ld.LdcTypeThreshold;

        // Unlike the other constructors, the message handler is not taken from the source but
        // newly created through the error-handling module.
        _msgHandler = ErrorHandling.Module.CreateMessageHandler();

        var countOfC = ld.CAngles.Length;
        var countOf180 = ld.GAngles.Length;

        for (int i = 0; i < countOfC; i++)
        {
            var intensities = new List<double>();
            intensities.AddRange(ld.IValues.Skip(i * countOf180).Take(countOf180));
            Halfplanes.Add(new(ld.CAngles[i], intensities));
        }
        SetGAngles(ld.GAngles);

        RecalculateLightDistribution(_doFastInterpolation);
    }

    public LightDistribution(IDxLightDistribution dxLd)
    {
        // Called before any arrays are read, so the CAngles, GAngles and IValues copied below
        // reflect whatever the call changed on the source object.
        dxLd.ExtendITableIfRotationally();

        LdtSymmetry = dxLd.LdtSymmetry;
        TotalFlux = dxLd.TotalFlux;
        IsAbsolutePhotometry = dxLd.IsAbsolutePhotometry;
        // LdcTypeThreshold is read through the ILightDistribution interface, hence the cast.
        LdcTypeThreshold = ((ILightDistribution)dxLd).LdcTypeThreshold;

        _msgHandler = dxLd.MsgHandler;

        var countOfC = dxLd.CAngles.Length;
        var countOf180 = dxLd.GAngles.Length;

        for (int i = 0; i < countOfC; i++)
        {
            var intensities = new List<double>();
            intensities.AddRange(dxLd.IValues.Skip(i * countOf180).Take(countOf180));
            Halfplanes.Add(new(dxLd.CAngles[i], intensities));
        }
        SetGAngles(dxLd.GAngles);

        RecalculateLightDistribution(_doFastInterpolation);
    }

    public LightDistribution(
        IMessageHandler msgHandler,
        double totalFlux,
        bool isAbsolute,
        double ldcTypeThreshold)
    {
        // Leaves all angle arrays empty and skips RecalculateLightDistribution. Halfplanes have to
        // be added, G angles set through SetGAngles and the distribution recalculated before any
        // query, since the queries index GAngles and CAngles directly and throw on empty arrays.
        _msgHandler = msgHandler;
        TotalFlux = totalFlux;
        IsAbsolutePhotometry = isAbsolute;
        LdcTypeThreshold = ldcTypeThreshold;
    }

    public LightDistribution(
        IMessageHandler msgHandler,
        double[] cAngles,
        double[] gAngles,
        double[] iValues,
        LdtSymmetry symmetry,
        double totalFlux,
        bool isAbsolute,
        double ldcTypeThreshold)
    {
        _msgHandler = msgHandler;

        // Init vales
        TotalFlux = totalFlux;
        LdtSymmetry = symmetry;
        IsAbsolutePhotometry = isAbsolute;
        LdcTypeThreshold = ldcTypeThreshold;

        // Same C-major split as the other constructors: plane i receives gAngles.Length values
        // from offset i * gAngles.Length.
        for (var i = 0; i < cAngles.Length; i++)
        {
            var ids = new List<double>();
            ids.AddRange(iValues.Skip(i * gAngles.Length).Take(gAngles.Length));
            Halfplanes.Add(new(cAngles[i], ids));
        }
        SetGAngles(gAngles);

        RecalculateLightDistribution(_doFastInterpolation);
    }

    public double TotalFlux { get; private set; }

    public double CIncrement { get; private set; }

    public double GIncrement { get; private set; }

    public LdtSymmetry LdtSymmetry { get; private set; }

    public bool IsAbsolutePhotometry { get; private set; }

    public IMessageHandler MsgHandler => _msgHandler;
   
    /// <summary>
    /// Only replaces the flag; nothing is recalculated. The flag still takes effect at once in
    /// GetLinearInterpolated, which drops the C fraction for Rotation, and in
    /// GetSymmetryAfterRotationPreview.
    /// </summary>
    public void SetSymmetry(LdtSymmetry symmetry)
    {
        LdtSymmetry = symmetry;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void CreateIValuesForFastInterpolation(InterpolationType iType)
    {
        // Cleared first, so the GetIntensity calls below interpolate from the measured table
        // rather than from the grid being replaced.
        _doFastInterpolation = false;
        var iValues = new double[CCount * GCount];
        for (int cIdx = 0; cIdx < CCount; ++cIdx)
        {
            for (int gIdx = 0; gIdx < GCount; ++gIdx)
            {
                // The loop indices double as angles because the grid step is one degree. The last
                // argument skips absolute scaling, so the grid holds raw table values, and
                // GetIntensity and GetMaxIntensity apply the scaling when reading. Each sample
                // passes the cut-off and range checks of GetIntensity, so a G beyond the last
                // measured angle is stored as zero.
                iValues[cIdx * GCount + gIdx] = GetIntensity(iType, cIdx, gIdx, true);
            }
        }
        _fastIValues = iValues;
        _fastIValuesMax = iValues.Max();
        // Set only after the grid and its maximum are complete, so every later GetIntensity call
        // reads a finished grid.
        _doFastInterpolation = true;
    }

    /// <summary>
    /// Recomputed at the end of each RecalculateLightDistribution; until that first runs it holds
    /// its default value.
    /// </summary>
    public IntegratedFluxes IntegratedFluxes { get; private set; }

    public double GetLightOutputRatio()
    {
        // With zero TotalFlux the ratio falls back to the normalized integrated sum over
        // Std.ReferenceFlux. Otherwise it is the integrated sum over the lamp flux, for example
        // 850 / 1000 = 0.85.
        if (TotalFlux.Equals(0)) return (IntegratedFluxes.NormalizedSum / Std.ReferenceFlux);
        return (IntegratedFluxes.Sum / TotalFlux);
    }

    public double GetIntensityFactor()
    {
        // Relative tables are scaled by TotalFlux / Std.ReferenceFlux; absolute ones return 1.
        if (IsAbsolutePhotometry) return 1;
        return TotalFlux / Std.ReferenceFlux;
    }

    /// <summary>
    /// Calculates flux of a specific zone.
    /// The zone is defined by <see cref="Cone3D"/>.
    /// </summary>
    /// <param name="cone">Supplies the requirements like min and max g-Angle for this zone; <see cref="Cone3D"/> .</param>
    /// <returns>The luminous flux for the given zone.</returns>
    public double GetFluxZone(Cone3D cone)
    {
        // Integrates over G bands. Each measured G angle owns the band from the midpoint with its
        // lower neighbour to the midpoint with its upper one, clipped to the requested range. The
        // band's cosine difference times the cone-restricted C average is summed over all bands
        // and multiplied by 2π.
        var gAngles = GAngles;
        var gLength = GAngles.Length;
        var minG = cone.StartGAngleInDegree;
        var maxG = cone.TargetGAngleInDegree;
        // Requests lying wholly outside the measured G range contribute nothing; partial overlaps
        // are clamped to the measured ends below.
        if (minG > gAngles[gLength - 1])
        {
            return 0;
        }
        if (maxG < gAngles[0])
        {
            return 0;
        }

        if (maxG > gAngles[gLength - 1])
        {
            maxG = gAngles[gLength - 1];
        }
        if (minG < gAngles[0])
        {
            minG = gAngles[0];
        }

        // Find idx for minG
        var minGLowerIdx = 0;
        // First index whose angle is at least minG; the clamping above guarantees that the loop
        // stops inside the array.
        while (minG > gAngles[minGLowerIdx])
        {
            ++minGLowerIdx;
        }
        // Find idx for maxG
        var maxGHigherIdx = gLength - 1;
        // Last index whose angle is at most maxG, again kept in range by the clamping.
        while (maxG < gAngles[maxGHigherIdx])
        {
            --maxGHigherIdx;
        }
        // Take the correct idx for minG
        var iterator = minGLowerIdx;
        // When minG falls between two samples, the sample below it is included as well, because
        // its band reaches past minG. With G angles 0, 10 and 20 and minG 4, the first index is 1,
        // so iteration starts at 0 and that band is clipped to 4 to 5.
        if (minG < gAngles[minGLowerIdx])
        {
            iterator = minGLowerIdx - 1;
        }

        var fluxTotal = 0.0;
        for (; iterator <= maxGHigherIdx; iterator++)
        {
            double minGAngle;
            if (iterator == 0)
            {
                minGAngle = minG;
            }
            else
            {
                // Band edges are the midpoints between neighbouring samples. At the first and last
                // sample the range bound itself is used, and both edges are then clipped to [minG,
                // maxG]. With samples 0, 10 and 20 the middle one covers 5 to 15.
                minGAngle = (gAngles[iterator] + gAngles[iterator - 1]) / 2.0;
            }
            if (minG > minGAngle) minGAngle = minG;

            double maxGAngle;
            if (iterator == gLength - 1)
            {
                maxGAngle = maxG;
            }
            else
            {
                maxGAngle = (gAngles[iterator] + gAngles[iterator + 1]) / 2.0;
            }
            if (maxG < maxGAngle) maxGAngle = maxG;

            // Derive the average intensity on the current cut
            var ie = GetAverageIntensity(cone, gAngles[iterator]);

            // Integration of the G-domain (not the C-domain) from minGAngle to maxGAngle
            fluxTotal += ie * Math.Abs(Math.Cos(maxGAngle.ToRadian()) - Math.Cos(minGAngle.ToRadian()));
        }
        fluxTotal *= 2.0 * Math.PI;

        return fluxTotal;
    }

    /// <summary>
    /// Calculates the average intensity for the given <see cref="Cone3D"/>.
    /// </summary>
    /// <param name="cone">Supplies the requirements like min and max C-Angle; <see cref="Cone3D"/> .</param>
    /// <param name="gInDegree">Value of G-Angle.</param>
    /// <returns>Average intensity for the special cone.</returns>
    private double GetAverageIntensity(Cone3D cone, double gInDegree)
    {
        // Weights each C plane by its azimuth width, counting only planes whose direction at this
        // G lies inside the cone, and divides by 360. Planes outside the cone still count in the
        // divisor, so the result is an average over the full circle.
        var averageIntensity = 0.0;

        var cAngles = CAngles;
        for (int idxC = 0; idxC < cAngles.Length; idxC++)
        {
            double cAngleMin;
            double cAngleMax;
            // A single plane gets both half widths set to Std.C180Degree and so stands for the
            // whole circle.
            if (cAngles.Length == 1)
            {
                cAngleMin = cAngleMax = Std.C180Degree;
            }
            else
            {
                if (idxC == 0)
                {
                    // The first plane's lower half width uses the gap to the second plane, and its
                    // upper half the gap from the last plane to 360; the last plane's upper half
                    // also runs to 360. These match the widths cached in _cAngleDeltas.
                    cAngleMin = 0.5 * (cAngles[idxC + 1] - cAngles[idxC]);
                }
                else
                {
                    cAngleMin = 0.5 * (cAngles[idxC] - cAngles[idxC - 1]);
                }

                if (idxC == 0)
                {
                    cAngleMax = 0.5 * (360.0 - cAngles[cAngles.Length - 1]);
                }
                else if (idxC < cAngles.Length - 1)
                {
                    cAngleMax = 0.5 * (cAngles[idxC + 1] - cAngles[idxC]);
                }
                else
                {
                    cAngleMax = 0.5 * (360 - cAngles[idxC]);
                }
            }

            var intensity = 0.0;
            var point = new SpherePoint3D(cAngles[idxC], gInDegree, 1.0);
            var vector = point.ToVector3D();
            // The angle between the cone direction and the unit vector of this point is the
            // arccosine of their dot product, converted to degrees; the cone decides whether that
            // angle lies inside it.
            if (cone.IsInsideCone((Math.Acos(cone.DirectionAsVector3D * vector)).ToDegree()))
            {
                // Uses linear interpolation with the default scaling, so absolute tables are
                // scaled by TotalFlux / Std.ReferenceFlux here.
                intensity = GetIntensity(InterpolationType.Linear, cAngles[idxC], gInDegree);
            }

            averageIntensity += intensity * (cAngleMin + cAngleMax);
        }
        return averageIntensity / 360.0;
    }

    /// <summary>
    /// Splits the total flux into the part below and the part above 90° G. A table ending at or
    /// below 90 counts wholly downward, and one starting at or above 90 wholly upward.
    /// </summary>
    public IntegratedFluxes CalculateFlux(double totalFlux, double ldcTypeThreshold = 0.05)
    {
        double up = 0;
        double down = 0;

        var gAngleCount = GAngles.Length;
        // doNormalize false lets GetIntensity apply absolute scaling, so in absolute mode the
        // fluxes come out in scaled units.
        var flux = GetFluxZone(0.0, GAngles[gAngleCount - 1], false);
        if (GAngles[gAngleCount - 1] <= Std.G90Degree)
        {
            down = flux;
            up = 0.0;
        }
        else if (GAngles[0] >= Std.G90Degree)
        {
            down = 0.0;
            up = flux;
        }
        else
        {
            var idx = 0;
            // Leaves idx one past the first angle not below 90. For G angles 0, 45, 90, 135 and
            // 180 the loop stops with idx 3, so the downward zone ends at GAngles[2] = 90 and the
            // upward part is the rest of the total.
            while (GAngles[idx++] < Std.G90Degree) { }
            down = GetFluxZone(0.0, GAngles[idx - 1], false);
            up = flux - down;
        }
        // The default threshold of 0.05 applies only to direct callers;
        // RecalculateLightDistribution always passes LdcTypeThreshold.
        return new(totalFlux, flux, down, up, IsAbsolutePhotometry, ldcTypeThreshold);
    }

    /// <summary>
    /// Same band integration as the cone overload, but the C average uses the cached _cAngleDeltas
    /// for all planes. doNormalize is forwarded as GetIntensity's ignoreAbsPhotometry, so true
    /// integrates raw table values.
    /// </summary>
    public double GetFluxZone(double gStartAngleInDegree, double gTargetAngleInDegree, bool doNormalize)
    {
        // TryGetIndizes clamps only its own copies of the bounds; GetGAnglesForFluxZone clips the
        // first and last band against the bounds as passed in.
        if (!TryGetIndizes(gStartAngleInDegree, gTargetAngleInDegree, out var gIndexStart, out var gIndexTarget))
            return 0;

        var fluxTotal = 0.0;
        for (var gIdx = gIndexStart; gIdx <= gIndexTarget; gIdx++)
        {
            GetGAnglesForFluxZone(gIdx, gStartAngleInDegree, gTargetAngleInDegree, out var g1, out var g2);

            var ie = GetAverageIntensity(GAngles[gIdx], doNormalize);
            fluxTotal += ie * Math.Abs(Math.Cos(g2.ToRadian()) - Math.Cos(g1.ToRadian()));
        }
        fluxTotal *= 2.0 * Math.PI;

        return fluxTotal;
    }

    /// <summary>
    /// Restricts the C average to the planes between cStartAngleInDegree and cTargetAngleInDegree
    /// through GetAverageIntensityForCRange; the G integration is the same as in the overload
    /// above.
    /// </summary>
    public double GetFluxZone(double gStartAngleInDegree, double gTargetAngleInDegree, double cStartAngleInDegree, double cTargetAngleInDegree, bool doNormalize)
    {
        if (!TryGetIndizes(gStartAngleInDegree, gTargetAngleInDegree, out var gIndexStart, out var gIndexTarget))
            return 0;

        var fluxTotal = 0.0;
        for (var gIdx = gIndexStart; gIdx <= gIndexTarget; gIdx++)
        {
            GetGAnglesForFluxZone(gIdx, gStartAngleInDegree, gTargetAngleInDegree, out var g1, out var g2);

            var ie = GetAverageIntensityForCRange(GAngles[gIdx], cStartAngleInDegree, cTargetAngleInDegree, doNormalize);
            fluxTotal += ie * Math.Abs(Math.Cos(g2.ToRadian()) - Math.Cos(g1.ToRadian()));
        }
        fluxTotal *= 2.0 * Math.PI;

        return fluxTotal;
    }

    /// <summary>
    /// Sums each plane's interpolated intensity times its azimuth width and divides by 360. With
    /// four planes of width 90 this is the plain mean of the four intensities.
    /// </summary>
    private double GetAverageIntensity(double gInDegree, bool doNormalize)
    {
        var it = 0.0;

        var cAngles = CAngles;
        var cDeltas = _cAngleDeltas;
        for (var idxC = 0; idxC < cAngles.Length; idxC++)
        {
            var intensity = GetIntensity(InterpolationType.Linear, cAngles[idxC], gInDegree, doNormalize);
            it += intensity * cDeltas[idxC];
        }
        return it / 360.0;
    }

    /// <summary>
    /// Averages over the planes from the start angle up to the target angle, weighting each by its
    /// half gaps and the last one only up to the target, then divides by 360, so the result is a
    /// share of the full circle.
    /// </summary>
    private double GetAverageIntensityForCRange(double gInDegree, double cStartAngleInDegree, double cTargetAngleInDegree, bool doNormalize)
    {
        var cAngles = CAngles;
        var cCount = CAngles.Length;
        // Ranges lying wholly outside the measured planes yield zero.
        if (cStartAngleInDegree > cAngles[cCount - 1])
            return 0;

        if (cTargetAngleInDegree < cAngles[0])
            return 0;

        // startIdx becomes the first plane at or above the start angle; the check above keeps it
        // in range.
        var startIdx = 0;
        while (cStartAngleInDegree > cAngles[startIdx]) startIdx++;

        int endIdx, iterator;
        // endIdx is exclusive. A target of exactly 360 takes every plane from the start onward.
        // Otherwise endIdx is the last plane at or below the target, which is left out, and the
        // plane before it gets a half width reaching to the target.
        if (cTargetAngleInDegree.Equals(Std.C360Degree))
        {
            endIdx = cCount;
            iterator = startIdx;
            // If the target lies below the plane found for the start, iteration begins one plane
            // earlier.
            if (cTargetAngleInDegree < cAngles[startIdx]) iterator = startIdx - 1;
        }
        else
        {
            endIdx = cCount - 1;
            while (cTargetAngleInDegree < cAngles[endIdx]) endIdx--;
            iterator = startIdx;
            if (cTargetAngleInDegree < cAngles[startIdx]) iterator = startIdx - 1;
        }

        var it = 0.0;
        // Worked case with planes 0, 90, 180 and 270 and range 0 to 180: startIdx is 0 and endIdx
        // is 2, so planes 0 and 90 are summed. Plane 0 gets 45 + 45, and plane 90, the last one,
        // gets 45 + 0.5 * (180 − 90), giving (90 I0 + 90 I90) / 360.
        var num = endIdx - iterator;
        for (var i = 0; i < num; i++)
        {
            double cAngleMin;
            double cAngleMax;
            var idx = (iterator + i);

            if (idx == 0)
            {
                cAngleMin = 0.5 * (cAngles[idx + 1] - cAngles[idx]);
            }
            else
            {
                cAngleMin = 0.5 * (cAngles[idx] - cAngles[idx - 1]);
            }

            if (idx == 0)
            {
                cAngleMax = 0.5 * (360.0 - cAngles[cAngles.Length - 1]);
            }
            else if (idx < endIdx - 1)
            {
                cAngleMax = 0.5 * (cAngles[idx + 1] - cAngles[idx]);
            }
            else
            {
                // The last summed plane's upper half width reaches only as far as the target
                // angle.
                cAngleMax = 0.5 * (cTargetAngleInDegree - cAngles[idx]);
            }

            var intensity = GetIntensity(InterpolationType.Linear, cAngles[idx], gInDegree, doNormalize);

            it += intensity * (cAngleMin + cAngleMax);
        }
        return it / 360.0;
    }

    /// <summary>
    /// Clamps the G range to the measured angles and returns the first and last sample index whose
    /// bands touch it; gTargetCount receives that last index, inclusive. Returns false when the
    /// range misses the measured angles entirely.
    /// </summary>
    private bool TryGetIndizes(double gStartAngleInDegree, double gTargetAngleInDegree, out int gStartIdx, out int gTargetCount)
    {
        gStartIdx = 0;
        gTargetCount = 0;
        var gAngles = GAngles;
        var gCount = GAngles.Length;
        if (gStartAngleInDegree > gAngles[gCount - 1])
            return false;

        if (gTargetAngleInDegree < gAngles[0])
            return false;

        if (gTargetAngleInDegree > gAngles[gCount - 1])
            gTargetAngleInDegree = gAngles[gCount - 1];

        if (gStartAngleInDegree < gAngles[0])
            gStartAngleInDegree = gAngles[0];

        var g1LowerIdx = 0;
        while (gStartAngleInDegree > gAngles[g1LowerIdx])
            g1LowerIdx++;

        var g2HigherIdx = gCount - 1;
        while (gTargetAngleInDegree < gAngles[g2HigherIdx])
            g2HigherIdx--;

        var iterator = g1LowerIdx;
        // As in the cone overload, a start that falls between two samples also includes the sample
        // below.
        if (gStartAngleInDegree < gAngles[g1LowerIdx])
            iterator = g1LowerIdx - 1;

        gStartIdx = iterator;
        gTargetCount = g2HigherIdx;
        return true;
    }

    /// <summary>
    /// Band edges for sample idx: the midpoints with its neighbours, or the given bounds at the
    /// array ends, with both edges clipped to the requested range. With samples 0, 10 and 20 and
    /// range 0 to 12, sample 10 yields 5 to 12.
    /// </summary>
    private void GetGAnglesForFluxZone(int idx, double gStartAngleInDegree, double gTargetAngleInDegree, out double g1, out double g2)
    {
        var gAngles = GAngles;
        var gCount = GAngles.Length;
        if (idx == 0)
        {
            g1 = gStartAngleInDegree;
        }
        else
        {
            g1 = (gAngles[idx] + gAngles[idx - 1]) / 2.0;
        }

        if (gStartAngleInDegree > g1) g1 = gStartAngleInDegree;

        if (idx == gCount - 1)
        {
            g2 = gTargetAngleInDegree;
        }
        else
        {
            g2 = (gAngles[idx] + gAngles[idx + 1]) / 2.0;
        }

        if (gTargetAngleInDegree < g2) g2 = gTargetAngleInDegree;
    }

    /// <summary>
    /// Finds the 50 % angle in the given plane and in the opposite plane C + 180. Angles above 90
    /// are folded to 180 − g, so 120 becomes 60, and both are doubled into a full opening angle.
    /// beamAngle keeps the requested plane's value even when the result is false; the return value
    /// reports whether both sides match under IsEqual with a double.Epsilon tolerance.
    /// </summary>
    public bool TryGetBeamAngleForCPlane(double cInDegree, out double beamAngle, LdcType halfSphere = LdcType.Full)
    {
        if (!TryGetGAngleForXPercentOfMaxIntensity(cInDegree, 0.5, out beamAngle, halfSphere))
        {
            return false;
        }

        var check = cInDegree + Std.C180Degree;
        check = Std.CheckAngleRangeForC(check);
        if (!TryGetGAngleForXPercentOfMaxIntensity(check, 0.5, out var checkAngle, halfSphere))
        {
            return false;
        }

        if (beamAngle > 90) beamAngle = Std.G180Degree - beamAngle;
        if (checkAngle > 90) checkAngle = Std.G180Degree - checkAngle;

        beamAngle *= 2;
        checkAngle *= 2;

        return beamAngle.IsEqual(checkAngle, double.Epsilon);
    }

    /// <summary>
    /// Same procedure as the beam angle, but at 10 % of the plane's maximum.
    /// </summary>
    public bool TryGetFieldAngleForCPlane(double cInDegree, out double fieldAngle, LdcType halfSphere = LdcType.Full)
    {
        if (!TryGetGAngleForXPercentOfMaxIntensity(cInDegree, 0.1, out fieldAngle, halfSphere))
        {
            return false;
        }

        var check = cInDegree + Std.C180Degree;
        check = Std.CheckAngleRangeForC(check);
        if (!TryGetGAngleForXPercentOfMaxIntensity(check, 0.1, out var checkAngle, halfSphere))
        {
            return false;
        }

        if (fieldAngle > 90) fieldAngle = Std.G180Degree - fieldAngle;
        if (checkAngle > 90) checkAngle = Std.G180Degree - checkAngle;

        checkAngle *= 2;
        fieldAngle *= 2;
        return fieldAngle.IsEqual(checkAngle, double.Epsilon);
    }

    /// <summary>
    /// Calculates the G-Angle where the brightness is x% of the max intensity.
    /// </summary>
    /// <param name="cInDegree">Supplies value of C-Angle to calculate G-Angle for.</param>
    /// <param name="percentage">Supplies value for x% of the max intensity.</param>
    /// <param name="gInDegree">Supplies processed G-Angle.</param>
    /// <param name="halfSphere">Supplies which half sphere is added or not into calculation.</param>
    /// <returns><see cref="bool"/> if there was success or not.</returns>
    public bool TryGetGAngleForXPercentOfMaxIntensity(double cInDegree, double percentage, out double gInDegree, LdcType halfSphere = LdcType.Full)
    {
        // Samples the plane on a fine G grid over a quarter circle, takes the maximum, then walks
        // from 90 toward the pole of the chosen hemisphere and stops at the first sample reaching
        // percentage × maximum. Returns false only when the requested hemisphere contradicts the
        // integrated-flux classification.
        gInDegree = 0;
        if (!IsHalfSphereAvailable(ref halfSphere))
            return false;

        // C is normalised through Std.CheckAngleRangeForC before any sampling.
        cInDegree = Std.CheckAngleRangeForC(cInDegree);

        var maxIntensity = 0.0;
        // Number of fine steps in 90°; the array holds one more slot so both ends of the quarter
        // are included.
        var zeroDegreeOffset = Convert.ToInt32(Std.G90Degree / Std.FinerSampleStep);
        var intensityArray = new double[zeroDegreeOffset + 1];

        // For the upper hemisphere the sample angles start at index zeroDegreeOffset, that is at
        // 90, so the array covers 90 upward; otherwise it covers 0 to 90.
        var loopStartIdx = halfSphere == LdcType.UpperHemisphere
            ? zeroDegreeOffset
            : 0;

        // collect all intensities and search for max intensity 
        for (var idx = 0; idx <= zeroDegreeOffset; idx++)
        {
            // Sample angle for this slot. Samples inside the cut-off band are skipped, stay zero
            // in the array and are left out of the maximum.
            gInDegree = (loopStartIdx + idx) * Std.FinerSampleStep;

            // search only in areas of intensity > 0
            if (gInDegree > _cutOffBelowAngle &&
                gInDegree < _cutOffAboveAngle) continue;

            intensityArray[idx] = GetIntensity(InterpolationType.Linear, cInDegree, gInDegree);

            if (intensityArray[idx] > maxIntensity)
                maxIntensity = intensityArray[idx];
        }

        // The threshold, for example 0.5 × 2000 = 1000 for a beam-angle query.
        maxIntensity *= percentage;

        // define loop startangle and sampel angle
        gInDegree = halfSphere == LdcType.UpperHemisphere
            ? Std.G90Degree - Std.FinerSampleStep
            : Std.G90Degree + Std.FinerSampleStep;

        // The start is one step inside and the first iteration adds one step, so the scan begins
        // exactly at 90. It moves toward 180 for the upper hemisphere and toward 0 otherwise.
        var sinAngle = halfSphere == LdcType.UpperHemisphere
            ? Std.FinerSampleStep
            : -Std.FinerSampleStep;

        // find angle at which falls under our target intensity -> max opening angle found
        int idxFromAngle;
        do
        {
            gInDegree += sinAngle;
            // Converts the current angle back to an array position with the factor 10 and the
            // start offset. The loop ends when that position drops below zero or its stored sample
            // reaches the threshold, leaving gInDegree at that angle.
            idxFromAngle = (int)Math.Floor(Math.Floor(gInDegree * 10) - loopStartIdx);
        } while (idxFromAngle >= 0 && intensityArray[idxFromAngle] < maxIntensity);

        return true;
    }

    /// <summary>
    /// An explicit hemisphere is refused when the integrated fluxes classify the distribution as
    /// the opposite one. Any other value is replaced through the ref parameter by that
    /// classification, so the later range selection works on the classified hemisphere.
    /// </summary>
    private bool IsHalfSphereAvailable(ref LdcType halfSphere)
    {
        // selected halfsphere -> check if available
        if (halfSphere == LdcType.LowerHemisphere || halfSphere == LdcType.UpperHemisphere)
        {
            if (halfSphere == LdcType.LowerHemisphere && IntegratedFluxes.LdcType == LdcType.UpperHemisphere)
                return false;
            if (halfSphere == LdcType.UpperHemisphere && IntegratedFluxes.LdcType == LdcType.LowerHemisphere)
                return false;
        }
        // not selected -> select ldt type
        else
            halfSphere = IntegratedFluxes.LdcType;

        return true;
    }

    /// <summary>
    /// Calculates the peak intensity.
    /// </summary>
    /// <returns>double, peak intensity.</returns>
    public double GetMaxIntensity()
    {
        // The fast grid and IValues both hold unscaled values, so absolute photometry applies
        // TotalFlux / Std.ReferenceFlux here, as GetIntensity does.
        var intensity = (_doFastInterpolation) ? _fastIValuesMax : _maxIntensity;

        if (IsAbsolutePhotometry)
        {
            return intensity * (TotalFlux / Std.ReferenceFlux);
        }
        return intensity;
    }

    /// <summary>
    /// Calculates the direction of the center of gravity for the most intense light emitting area.
    /// </summary>
    /// <returns>returns direction struct, contains a CgDirection with the cgDirection which is mostly equivalent to the peak intensity direction</returns>
    public CgDirection GetCgOfMaxIntensity()
    {
        // Returns the C and G of the first cell holding the maximum, read from the measured table
        // or from the one-degree grid.
        return !_doFastInterpolation 
            ? GetDirectionOfIMaxImpl(CAngles, GAngles, IValues, _maxIntensity)
            : GetDirectionOfIMaxFastImpl(_fastIValues, _fastIValuesMax);
    }

    /// <summary>
    /// Calculates the peak intensity for a given CLine.
    /// </summary>
    /// <param name="cInDegree">Defines the CLine to search for peak intensity.</param>
    /// <param name="maxIntensity">Is peak intensity value.</param>
    /// <param name="halfSphere">Defines which half of the polar intensity distribution should be searched (up or down);
    /// the defined half is independent from <see cref="LdcType"/>; 0 == full sphere.</param>
    /// <returns>True if there was success.</returns>
    public bool TryGetMaxIntensityForSpecificCAngle(double cInDegree, out double maxIntensity, LdcType halfSphere = LdcType.Full)
    {
        // Searches only sampled G angles, the measured ones or whole degrees in fast mode, within
        // the chosen hemisphere. The lower half ends at the last angle ≤ 90 and the upper half
        // starts at the first angle ≥ 90, so a sample at exactly 90 belongs to both. The result is
        // scaled like any GetIntensity call and stays 0 when every sample is zero.
        maxIntensity = default;
        if (!IsHalfSphereAvailable(ref halfSphere)) return false;

        var gAngles = _doFastInterpolation ? FastGAngles : GAngles;
        var rangeStart = 0;
        var rangeEnd = gAngles.Length - 1;
        if (halfSphere == LdcType.LowerHemisphere)
            rangeEnd = Array.FindLastIndex(gAngles, angle => angle <= 90.0);
        else if (halfSphere == LdcType.UpperHemisphere)
            rangeStart = Array.FindIndex(gAngles, angle => angle >= 90.0);

        for (var idx = rangeStart; idx <= rangeEnd; ++idx)
        {
            var intensity = GetIntensity(InterpolationType.Linear, cInDegree, gAngles[idx]);
            if (intensity > maxIntensity)
            {
                maxIntensity = intensity;
            }
        }

        return true;
    }

    /// <summary>
    /// Calculates the direction of the center gravity of the brightest area for a given C-Angle.
    /// </summary>
    /// <param name="cInDegree">Defines the C-Angle to search for.</param>
    /// <param name="direction">Is direction struct, contains a CgDirection with the cgDirection of the brightest intensity area.</param>
    /// <param name="halfSphere">Defines which half of the polar intensity distribution should be searched (up or down);
    /// the defined half is independent from <see cref="LdcType"/>; 0 == full sphere.</param>
    /// <returns>True if there was success.</returns>
    public bool TryGetCgOfMaxIntensityForSpecificCAngle(double cInDegree, out CgDirection direction, LdcType halfSphere = LdcType.Full)
    {
        direction = default;
        if (!IsHalfSphereAvailable(ref halfSphere)) return false;

        // Same sampling as TryGetMaxIntensityForSpecificCAngle. The strict comparison keeps the
        // first G angle reaching the maximum, and the angle stays 0 when no sample is positive.
        var gAngles = _doFastInterpolation ? FastGAngles : GAngles;
        var rangeStart = 0;
        var rangeEnd = gAngles.Length - 1;
        if (halfSphere == LdcType.LowerHemisphere)
            rangeEnd = Array.FindLastIndex(gAngles, angle => angle <= 90.0);
        else if (halfSphere == LdcType.UpperHemisphere)
            rangeStart = Array.FindIndex(gAngles, angle => angle >= 90.0);

        var maxIntensity = 0.0;
        var angle = 0.0;
        for (var idx = rangeStart; idx <= rangeEnd; ++idx)
        {
            var intensity = GetIntensity(InterpolationType.Linear, cInDegree, gAngles[idx]);
            if (intensity > maxIntensity)
            {
                maxIntensity = intensity;
                angle = gAngles[idx];
            }
        }

        direction = new(cInDegree, angle);
        return true;
    }

    /// <summary>
    /// The first occurrence of the maximum in the flattened vector gives the cell: dividing by the
    /// G count gives the plane, and the remainder gives the G index. With 37 G angles, index 80 is
    /// plane 2, G index 6.
    /// </summary>
    private CgDirection GetDirectionOfIMaxImpl(double[] cPlanes, double[] gAngles, double[] iValues, double maxIntensity)
    {
        // get position of the value in the vector
        var idx = iValues.ToList().IndexOf(maxIntensity);

        // position of the value in the structure must be the same as in the vector
        var g = gAngles[idx % gAngles.Length];

        return new(cPlanes[idx / gAngles.Length], g);
    }

    /// <summary>
    /// On the grid the plane index equals the C degree and the G index the G degree, because both
    /// steps are one degree: index 400 gives C 2 and G 38. The local c holds the G value.
    /// </summary>
    private CgDirection GetDirectionOfIMaxFastImpl(double[] iValues, double maxIntensity)
    {
        // get position of the value in the vector
        var idx = iValues.ToList().IndexOf(maxIntensity);

        // position of the value in the structure must be the same as in the vector
        var c = idx % GCount;

        return new(idx / GCount, c);
    }

    /// <summary>
    /// Returns zero inside the cut-off band, for G below 0 or past the last measured angle, and for
    /// C outside 0 to 360. Otherwise it interpolates from the one-degree grid when that is active,
    /// or from the measured table. Negative results are clamped to zero, and unless
    /// ignoreAbsPhotometry is set, absolute tables are scaled by TotalFlux / Std.ReferenceFlux.
    /// </summary>
    public double GetIntensity(InterpolationType iType, double cInDegree, double gInDegree, bool ignoreAbsPhotometry = false)
    {
            // The range where the angel is within should be per def.
            // out of the lineare range.
            // Beacause of we do not calculate the value of the intensity.
            if ((gInDegree > _cutOffBelowAngle && gInDegree < _cutOffAboveAngle) ||
                (gInDegree < 0 || cInDegree < 0 || cInDegree > 360 ||
                    gInDegree > GAngles[GAngles.Length - 1]))
            {
                return 0.0;
            }

            // For the linear interpolation we need the axies related indices of the span with the searching angles through.
            var Interpolated = 0.0;
            if (_doFastInterpolation)
            {
                if (iType == InterpolationType.Linear)
                {
                    Interpolated = GetFastLinearInterpolated(cInDegree, gInDegree);
                }
                else
                {
                    Interpolated = GetFastQuadraticInterpolation(cInDegree, gInDegree);
                }
            }
            else
            {
                // The measured table needs the surrounding plane and angle indices; the grid path
                // derives them from the integer parts of the angles instead.
                GetIdxPairForC(cInDegree, out var cIdxBelow, out var cIdxAbove);
                GetIdxPairForG(gInDegree, out var gIdxBelow, out var gIdxAbove);

                // For the quadratic interpolation we need the previous and the next plane and angle.
                // Than we can calculate a and b faktors for a & b of the function f(c,g) = (c-a)(g-b).
                if (iType == InterpolationType.Linear)
                    Interpolated = GetLinearInterpolated(cIdxBelow, cIdxAbove, gIdxBelow, gIdxAbove, cInDegree, gInDegree);
                else
                    Interpolated = GetQuadraticInterpolated(cIdxBelow, cIdxAbove, gIdxBelow, gIdxAbove, cInDegree, gInDegree);
            }

            Interpolated = Math.Max(Interpolated, 0);
            if (!ignoreAbsPhotometry && IsAbsolutePhotometry)
            {
                return Interpolated * (TotalFlux / Std.ReferenceFlux);
            }
            return Interpolated;
    }

    /// <summary>
    /// Divides the raw intensity by the object's projected area scaled down by 1,000,000, then
    /// scales by flux / Std.ReferenceFlux. A zero flux argument is replaced by the object's own
    /// TotalFlux, and a zero area skips the division.
    /// </summary>
    public double GetLuminance(ILightEmittingObject leo, InterpolationType pType, double cInDegree, double gInDegree, double flux)
    {
        // I_21
        var iop = GetIntensity(pType, cInDegree, gInDegree, true);

        // A_source,proj,LumMax
        if(flux.IsZero())
            flux = ((ILightDistribution)leo).TotalFlux;

        var area = leo.GetProjectedArea(cInDegree, gInDegree) / 1000000;
        var luminace = (!area.IsZero() ? iop / area * flux : iop * flux) / Std.ReferenceFlux;
        return luminace;
    }

    /// <summary>
    /// Bilinear interpolation on the one-degree grid: the integer parts pick the cell and the
    /// fractional parts weight it. For C 10.25 and G 30.5 the cell is C 10–11 and G 30–31, with
    /// weights 0.25 and 0.5. From C 359 upward the upper plane wraps to 0, and G 180 uses the
    /// 179–180 cell with a G weight of 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double GetFastLinearInterpolated(double cInDegree, double gInDegree)
    {
        var cIdxLow = (int)cInDegree;
        var cIdxHigh = cIdxLow + 1;
        if (cIdxLow >= 359)
        {
            cIdxLow = 359;
            cIdxHigh = 0;
        }

        var gIdxLow = (int)gInDegree;
        var gIdxHigh = gIdxLow + 1;
        if (gIdxLow >= 180)
        {
            gIdxLow = 179;
            gIdxHigh = gIdxLow + 1;
        }

        var cDivId = cInDegree - cIdxLow;
        var gDivId = gInDegree - gIdxLow;
        var low = cIdxLow * GCount;
        var high = cIdxHigh * GCount;
        var minToMin = _fastIValues[low + (gIdxLow)];
        var minToMax = _fastIValues[low + (gIdxHigh)];
        var maxToMin = _fastIValues[high + (gIdxLow)];
        var maxToMax = _fastIValues[high + (gIdxHigh)];

        // Blends along C first for both G rows, then along G between the two results.
        var valueGmin = minToMin - cDivId * (minToMin - maxToMin);
        var valueGmax = minToMax - cDivId * (minToMax - maxToMax);

        return valueGmin - gDivId * (valueGmin - valueGmax);
    }

    /// <summary>
    /// Bilinear interpolation on the measured table: a C fraction between the two surrounding
    /// planes and a G fraction between the two surrounding angles, applied C first and then G.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double GetLinearInterpolated(int cIdxBelow, int cIdxAbove, int gIdxBelow, int gIdxAbove, double cInDegree, double gInDegree)
    {
        // Rundung auf 2 relevante Nachkommastellen alle Winkelgrößenein (2,5°)
        cInDegree = Math.Floor((100 * cInDegree) + 0.5) / 100;
        // Same rounding for G: floor(100 · 12.3456 + 0.5) / 100 gives 12.35.
        gInDegree = Math.Floor((100 * gInDegree) + 0.5) / 100;

        double div_C;
        // American method -> smaller C angle with the greatest C angle
        if (this.LdtSymmetry != LdtSymmetry.Rotation)
        {
            // Ursprüngliche Version entnommen aus der IES-File-Format-Dokumentation
            // Wird der kleinere und der größere C-Winkel genommen
            double cAboveInDegree = CAngles[cIdxBelow];
            double cBelowInDegree = CAngles[cIdxAbove];

            // When the lower-index plane has the larger angle, the pair straddles 360 and 360 is
            // added to the span. Planes 345 and 0 with C 350 give (350 − 345) / (360 − 345) = 1/3.
            if (cAboveInDegree < cBelowInDegree)
            {
                div_C = (cInDegree - cAboveInDegree) / (cBelowInDegree - cAboveInDegree);
            }
            else
            {
                div_C = (cInDegree - cAboveInDegree) / ((cBelowInDegree + 360) - cAboveInDegree);
            }
        }
        else
        {
            // For Rotation symmetry the C fraction is zero, so only the values of plane cIdxBelow
            // are used.
            div_C = 0;
        }

        // Offset zwischen unterem und oberem g-Winkel
        var div_g = (GAngles[gIdxBelow] - gInDegree) / (GAngles[gIdxBelow] - GAngles[gIdxAbove]);

        // Die Startindexe in dem Array für den unteren und oberen C-Winkel
        var cIndArrayTop = cIdxBelow * GAngles.Length;
        var cIndArrayBot = cIdxAbove * GAngles.Length;

        // Lineare Interpolation
        var minCTopIndex = IValues[cIndArrayTop + gIdxBelow];
        var minCBotIndex = IValues[cIndArrayTop + gIdxAbove];
        var maxCTopIndex = minCTopIndex - div_C * (minCTopIndex - IValues[cIndArrayBot + gIdxBelow]);
        var maxCBotIndex = minCBotIndex - div_C * (minCBotIndex - IValues[cIndArrayBot + gIdxAbove]);

        return maxCTopIndex - div_g * (maxCTopIndex - maxCBotIndex);
    }

    /// <summary>
    /// Interpolates with a quadratic function of the form f(c, g) = (c - a) * (g - b).
    /// </summary>
    /// <param name="cBelowIdx">Index of the c-angle just below the query c-value.</param>
    /// <param name="cAboveIdx">Index of the c-angle just above the query c-value.</param>
    /// <param name="gBelowIdx">Index of the g-angle just below the query g-value.</param>
    /// <param name="gAboveIdx">Index of the g-angle just above the query g-value.</param>
    /// <param name="cInDegree">Interpolation c-value.</param>
    /// <param name="gInDegree">Interpolation g-value.</param>
    /// <returns>the interpolated photometric value.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double GetQuadraticInterpolated(int cBelowIdx, int cAboveIdx, int gBelowIdx, int gAboveIdx, double cInDegree, double gInDegree)
    {
        // Round radius of 2 to relevant decimal points for 2.5 steps.
        cInDegree = Math.Floor((100 * cInDegree) + 0.5) / 100;
        gInDegree = Math.Floor((100 * gInDegree) + 0.5) / 100;

        // Quadratic interpolation of the form
        //   f(c, g) = (c - a) (g - b) h
        // with h as a constant for each combination of polynomials.
        // For this we need the previous and the next plane and angle,
        // to get a and b.

        if (gBelowIdx == 0 || gBelowIdx == GAngles.Length - 2
         || cBelowIdx == 0 || cBelowIdx == Halfplanes.Count - 2)
        {
            // At the first or second-to-last sample in G or C these cases are handed to bilinear
            // interpolation instead of picking a three-point neighbourhood.
            return GetLinearInterpolated(cBelowIdx, cAboveIdx, gBelowIdx, gAboveIdx, cInDegree, gInDegree);
        }

        // Picks three consecutive planes: the two around C plus the one beyond the nearer of them.
        // Indices past the last plane wrap by modulo, and an index below 0 wraps to the last
        // plane.
        var absBelowInDegree = Math.Abs(cInDegree - Halfplanes[cBelowIdx].Angle);
        var absAboveInDegree = Math.Abs(cInDegree - Halfplanes[cAboveIdx].Angle);
        int cIdx_h1, cIdx_h2, cIdx_h3;
        if (absBelowInDegree < absAboveInDegree)
        {
            // value is closer to the lower c-plane
            cIdx_h1 = cBelowIdx - 1;
            if (cIdx_h1 < 0)
            {
                // the previous plane is actually the last plane,
                // since we come from 350 and would go to 360 (which is plane 0)
                cIdx_h1 = Halfplanes.Count - 1;
            }
            cIdx_h2 = cBelowIdx;
            cIdx_h3 = cAboveIdx;
        }
        else
        {
            // value is closer to the upper c-plane
            cIdx_h1 = cBelowIdx;
            cIdx_h2 = cAboveIdx;
            if (cIdx_h2 > Halfplanes.Count - 1)
            {
                cIdx_h2 = cIdx_h2 % Halfplanes.Count;
            }
            cIdx_h3 = cAboveIdx + 1;
            if (cIdx_h3 > Halfplanes.Count - 1)
            {
                cIdx_h3 = cIdx_h3 % Halfplanes.Count;
            }
        }

        // The G triple is chosen the same way, but at the ends it is shifted to the first or last
        // three angles instead of wrapping.
        int gIdx_g1, gIdx_g2, gIdx_g3;
        var absBelowGAngle = Math.Abs(GAngles[gBelowIdx] - gInDegree);
        var absAboveGAngle = Math.Abs(GAngles[gAboveIdx] - gInDegree);
        if (absBelowGAngle < absAboveGAngle)
        {
            // value is closer to the lower g-plane
            gIdx_g1 = gBelowIdx - 1;
            gIdx_g2 = gBelowIdx;
            gIdx_g3 = gAboveIdx;
            if (gIdx_g1 < 0)
            {
                // we're between 0 and -10 degree, just correct this to be 0 and 10 degree
                gIdx_g1 = 0;
                gIdx_g2 = 1;
                gIdx_g3 = 2;
            }
        }
        else
        {
            // value is closer to the upper g-plane
            gIdx_g1 = gBelowIdx;
            gIdx_g2 = gAboveIdx;
            gIdx_g3 = gAboveIdx + 1;
            if (gIdx_g3 >= GAngles.Length)
            {
                // we're between 170 and 180, correct this to be 160 and 170 degree
                gIdx_g3 = GAngles.Length - 1;
                gIdx_g2 = GAngles.Length - 2;
                gIdx_g1 = GAngles.Length - 3;
            }
        }

        // quadratic interpolation weights along the c-direction
        double a, n, p;

        // With regular spacing d these are the Lagrange coefficients for three equally spaced
        // points: a for the middle plane, n for the far plane, and p for the first. Planes 0, 10
        // and 20 with C 5 give a = 5 · 15 / 100 = 0.75, n = 5 · (−5) / 200 = −0.125 and p = 0.375.
        if (CIncrement > 0)
        {
            // We can do much better, using the earlier-written Y = (x-a)(x-b) formula
            a = (cInDegree - Halfplanes[cIdx_h1].Angle) * (Halfplanes[cIdx_h3].Angle - cInDegree) / (CIncrement * CIncrement);
            n = (cInDegree - Halfplanes[cIdx_h1].Angle) * (cInDegree - Halfplanes[cIdx_h2].Angle) / (2.0 * CIncrement * CIncrement);
        }
        else
        {
            // But if there is no regular sampling for c, we fall back to "as good as possible, but slower".
            a = (cInDegree - Halfplanes[cIdx_h1].Angle) * (cInDegree - Halfplanes[cIdx_h3].Angle) / ( (Halfplanes[cIdx_h2].Angle - Halfplanes[cIdx_h3].Angle) * (Halfplanes[cIdx_h2].Angle - Halfplanes[cIdx_h1].Angle) );
            n = (cInDegree - Halfplanes[cIdx_h1].Angle) * (cInDegree - Halfplanes[cIdx_h2].Angle) / ( (Halfplanes[cIdx_h3].Angle - Halfplanes[cIdx_h2].Angle) * (Halfplanes[cIdx_h3].Angle - Halfplanes[cIdx_h1].Angle));
        }
        // The irregular branch puts the actual plane gaps into the same coefficients. In either
        // case p completes the weights to sum 1, so a constant table is reproduced exactly.
        p = 1.0 - a - n;

        // Each of the three G rows is first interpolated across the three planes; the three
        // results are then combined along G with weights built the same way.
        var cPlane1 = cIdx_h1 * GAngles.Length;
        var cPlane2 = cIdx_h2 * GAngles.Length;
        var cPlane3 = cIdx_h3 * GAngles.Length;

        // Find value for next c-Angle smaller g-Angle, for all three.
        var ie_cHSmallerg_gLSmaller = p * IValues[cPlane1 + gIdx_g1] + a * IValues[cPlane2 + gIdx_g1] + n * IValues[cPlane3 + gIdx_g1];
        var ie_cHSmallerg_gHSmaller = p * IValues[cPlane1 + gIdx_g2] + a * IValues[cPlane2 + gIdx_g2] + n * IValues[cPlane3 + gIdx_g2];
        var ie_cHSmallerg_gHHigher = p * IValues[cPlane1 + gIdx_g3] + a * IValues[cPlane2 + gIdx_g3] + n * IValues[cPlane3 + gIdx_g3];

        var distGLSmaller = gInDegree - GAngles[gIdx_g1];
        var distGHSmaller = gInDegree - GAngles[gIdx_g2];
        double b, v;
        // b and v are the Lagrange coefficients for the middle and the far G angle, for regular or
        // irregular spacing, and 1 − b − v weights the first angle.
        if (GIncrement > 0)
        {
            b = distGLSmaller * (GAngles[gIdx_g3] - gInDegree) / (GIncrement * GIncrement);
            v = distGHSmaller * distGLSmaller / (2 * GIncrement * GIncrement);
        }
        else
        {
            // Fall back and use the hard divisions...
            var gSpanHSmaller = GAngles[gIdx_g3] - GAngles[gIdx_g2];
            b = (distGLSmaller) * (GAngles[gIdx_g3] - gInDegree) / (gSpanHSmaller * (GAngles[gIdx_g2] - GAngles[gIdx_g1]));
            v = distGHSmaller * (distGLSmaller) / (gSpanHSmaller * (GAngles[gIdx_g3] - GAngles[gIdx_g1]));
        }

        var quadraticallyInterpolatedValue = (1 - b - v) * ie_cHSmallerg_gLSmaller + b * ie_cHSmallerg_gHSmaller + v * ie_cHSmallerg_gHHigher;
        // The Lagrange weights can be negative, so negative results are clamped to zero.
        return Math.Max(Convert.ToDouble(quadraticallyInterpolatedValue), 0);
    }

    /// <summary>
    /// Three-point interpolation on the one-degree grid. Because the spacing is one degree, a plane
    /// or angle index equals its angle and the Lagrange denominators reduce to 1 and 2. Samples
    /// within one degree of the G ends, C below 1, and C from 358 on fall back to bilinear.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double GetFastQuadraticInterpolation(double cInDegree, double gInDegree)
    {
        // Bottom C-plane index
        var cIdxLow = (int)cInDegree;
        var cIdxHigh = cIdxLow + 1;
        if (cIdxLow >= 359)
        {
            cIdxLow = 359;
            cIdxHigh = 0;
        }

        // Lower G-angle index
        var gIdxLow = (int)gInDegree;
        var gIdxHigh = gIdxLow + 1;
        if (gIdxLow >= 180)
        {
            gIdxLow = 179;
            gIdxHigh = gIdxLow + 1;
        }

        if (gIdxLow == 0 || gIdxLow >= 179 || cIdxLow == 0 || cIdxLow >= 358)
        {
            return GetFastLinearInterpolated(cInDegree, gInDegree);
        }

        GetPlaneIndices(cInDegree, cIdxLow, cIdxHigh, out var c0, out var c1, out var c2);
        GetAngleIndices(gInDegree, gIdxLow, gIdxHigh, out var g0, out var g1, out var g2);

        // For C 10.3 the planes are 9, 10 and 11: v = 1.3 · 0.7 = 0.91, w = 1.3 · 0.3 · 0.5 =
        // 0.195 and u = −0.105.
        var v = (cInDegree - c0) * (c2 - cInDegree);
        var w = (cInDegree - c0) * (cInDegree - c1) * 0.5;
        var u = 1.0 - v - w;

        var p0 = c0 * GCount;
        var p1 = c1 * GCount;
        var p2 = c2 * GCount;
        var vg0low = u * _fastIValues[p0 + g0] + v * _fastIValues[p1 + g0] + w * _fastIValues[p2 + g0];
        var vg1low = u * _fastIValues[p0 + g1] + v * _fastIValues[p1 + g1] + w * _fastIValues[p2 + g1];
        var vg2low = u * _fastIValues[p0 + g2] + v * _fastIValues[p1 + g2] + w * _fastIValues[p2 + g2];

        // The G weights follow the same pattern with the three angles g0, g1 and g2.
        var dist01 = gInDegree - g0;
        var dist11 = gInDegree - g1;
        var r = dist01 * (g2 - gInDegree);
        var s = dist11 * dist01 * 0.5;

        return Math.Max((1 - r - s) * vg0low + r * vg1low + s * vg2low, 0.0);
    }

    /// <summary>
    /// Chooses three consecutive grid planes around C, extending toward the side of the nearer
    /// neighbour. Indices past 359 wrap, and index −1 becomes 359.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void GetPlaneIndices(double cInDegree, int cIdxBelow, int cIdxAbove, out int c0, out int c1, out int c2)
    {
        if (Math.Abs(cInDegree - cIdxBelow) < Math.Abs(cInDegree - cIdxAbove))
        {
            c0 = cIdxBelow - 1;
            c1 = cIdxBelow;
            c2 = cIdxAbove;
            if (c0 < 0)
            {
                c0 = CCount - 1;
            }
        }
        else
        {
            c0 = cIdxBelow;
            c1 = cIdxAbove;
            c2 = cIdxAbove + 1;
            if (c1 > CCount - 1) c1 = c1 % CCount;
            if (c2 > CCount - 1) c2 = c2 % CCount;
        }
    }

    /// <summary>
    /// Same choice for G, but G does not wrap, so at the ends the triple is shifted to 0–2 or
    /// 178–180.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void GetAngleIndices(double gInDegree, int gIdxBelow, int gIdxAbove, out int g0, out int g1, out int g2)
    {
        if (Math.Abs(gInDegree - gIdxBelow) < Math.Abs(gInDegree - gIdxAbove))
        {
            g0 = gIdxBelow - 1;
            g1 = gIdxBelow;
            g2 = gIdxAbove;
            if (g0 < 0)
            {
                g0 = 0;
                g1 = 1;
                g2 = 2;
            }
        }
        else
        {
            g0 = gIdxBelow;
            g1 = gIdxAbove;
            g2 = gIdxAbove + 1;
            if (g2 >= GCount)
            {
                g2 = GCount - 1;
                g1 = g2 - 1;
                g0 = g1 - 1;
            }
        }
    }

    /// <summary>
    /// At or past the last plane the pair becomes the last plane and plane 0, so interpolation runs
    /// across 360 back to the first plane.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void GetIdxPairForC(double cInDegree, out int idxBelow, out int idxAbove)
    {
        // Initial position
        idxBelow = idxAbove = GetLowIdxForC(cInDegree);
        // We went beyond the last index -> take 0 and count - 1
        if (idxBelow >= CAngles.Length - 1)
        {
            idxBelow = CAngles.Length - 1;
            idxAbove = 0;
        }
        else
        {
            ++idxAbove;
        }
    }

    /// <summary>
    /// G has no wrap: at or past the last angle the last two angles are used.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void GetIdxPairForG(double gInDegree, out int idxBelow, out int idxAbove)
    {
        idxAbove = idxBelow = GetLowIdxForG(gInDegree);
        // We went beyond the last index -> take count - 2 and count - 1
        if (idxBelow >= GAngles.Length - 1)
        {
            idxBelow = GAngles.Length - 2;
            idxAbove = GAngles.Length - 1;

        }
        else
        {
            ++idxAbove;
        }
    }

    /// <summary>
    /// For equidistant planes the index is floor(C / CIncrement), treating plane i as lying at i ·
    /// CIncrement; with a 15° step, C 37 gives index 2. Otherwise the search bound is narrowed to
    /// the first of the C90, C180 or C270 indices whose angle exceeds C before
    /// MathToolBox.SearchIdx is called.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int GetLowIdxForC(double cInDegree)
    {
        if (CIncrement > 0.01)
        {
            return (int)Math.Floor(cInDegree / CIncrement);
        }

        var endIdxCSearch = CAngles.Length - 1;
        if (cInDegree < CAngles[_c90Idx]) 
        {
            endIdxCSearch = _c90Idx;
        }
        else if (cInDegree < CAngles[_c180Idx])
        {
            endIdxCSearch = _c180Idx;
        }
        else if (cInDegree < CAngles[_c270Idx])
        {
            endIdxCSearch = _c270Idx;
        }

        return MathToolBox.SearchIdx(CAngles, cInDegree, 0, endIdxCSearch);
    }

    /// <summary>
    /// Same shortcut for G: with a 5° step, G 42.5 gives index 8. Irregular angles go through
    /// MathToolBox.SearchIdx over the whole array.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int GetLowIdxForG(double gInDegree)
    {
        if (GIncrement > 0.01)
        {
            return (int)Math.Floor(gInDegree / GIncrement);
        }

        return MathToolBox.SearchIdx(GAngles, gInDegree, 0, GAngles.Length - 1);
    }

    #region Symmetrize methods

    /// <summary>
    /// Simplified current rotation symmerty for all C angles
    /// </summary>
    public void SymmetrizeInC0()
    {
        // Replaces every G row by its mean over all planes; CAngles.Length equals Halfplanes.Count
        // after the last recalculation. With plane values 100, 80, 60 and 40 at one G angle, every
        // plane gets 70.
        var idx = 0;
        while (idx < GAngles.Length)
        {
            var idxAverage = Halfplanes.Sum(hp => hp.Intensities[idx]) / CAngles.Length;

            foreach (var halfplane in Halfplanes) {
                halfplane.Intensities[idx] = idxAverage;
            }
            idx++;
        }
        LdtSymmetry = LdtSymmetry.Rotation;
        RecalculateLightDistribution(_doFastInterpolation);
    }

    /// <summary>
    /// Symmerty for only C0C90 and C90C270
    /// </summary>
    public void SymmetrizeInC090()
    {
        // Each of the two calls recalculates on its own; the flag is then set to C0C90 and the
        // distribution recalculated again so that the flag and the caches agree.
        SymmetrizeInC0180();
        SymmetrizeInC90270();

        LdtSymmetry = LdtSymmetry.C0C90;
        RecalculateLightDistribution(_doFastInterpolation);
    }

    /// <summary>
    /// Symmerty for only C0 and C180
    /// </summary>
    public void SymmetrizeInC0180()
    {
        // Averages plane c with its mirror CAngles.Length − c for every plane below C180, and
        // plane 0 pairs with itself. With 24 planes in 15° steps, plane 1 (15°) pairs with plane
        // 23 (345°). The index arithmetic matches mirror angles when the planes are evenly spaced
        // over the full circle.
        for (var c = 0; c < _c180Idx; ++c)
        {
            var idxLower = c;
            var idxUpper = (c == 0) ? 0 : (CAngles.Length - c);

            for (var g = 0; g < GAngles.Length; ++g)
            {
                var symmetricValue = (Halfplanes[idxLower].Intensities[g] + Halfplanes[idxUpper].Intensities[g]) / 2.0;

                Halfplanes[idxLower].Intensities[g] = symmetricValue;
                Halfplanes[idxUpper].Intensities[g] = symmetricValue;
            }
        }
        LdtSymmetry = LdtSymmetry.C0C180;
        RecalculateLightDistribution(_doFastInterpolation);
    }

    /// <summary>
    /// Symmerty for only C90 and C270
    /// </summary>
    public void SymmetrizeInC90270()
    {
        // The first pass mirrors about C90, pairing plane _c90Idx + c with plane _c90Idx − c. With
        // 24 planes, _c90Idx is 6 and c = 1 pairs 105° with 75°.
        for (var c = 0; c < _c90Idx; ++c)
        {
            var idxLower = c;
            var idxUpper = _c90Idx - c;

            for (var g = 0; g < GAngles.Length; ++g)
            {
                var symmetricValue = (Halfplanes[c + _c90Idx].Intensities[g] + Halfplanes[idxUpper].Intensities[g]) / 2.0;

                Halfplanes[idxLower + _c90Idx].Intensities[g] = symmetricValue;
                Halfplanes[idxUpper].Intensities[g] = symmetricValue;
            }
        }

        // The second pass mirrors about C270, pairing plane _c180Idx + c with CAngles.Length − c,
        // and for c = 0 plane C180 with plane 0. With 24 planes, c = 1 pairs 195° with 345°.
        for (var c = 0; c < _c90Idx; ++c)
        {
            var idxLower = c;
            var idxUpper = (c == 0) ? 0 : (CAngles.Length - c);

            for (var g = 0; g < GAngles.Length; ++g)
            {
                var symmetricValue = (Halfplanes[c + _c180Idx].Intensities[g] + Halfplanes[idxUpper].Intensities[g]) / 2.0;

                Halfplanes[idxLower + _c180Idx].Intensities[g] = symmetricValue;
                Halfplanes[idxUpper].Intensities[g] = symmetricValue;
            }
        }
        LdtSymmetry = LdtSymmetry.C90C270;
        RecalculateLightDistribution(_doFastInterpolation);
    }

    #endregion

    #region Changeable methods

    /// <summary>
    /// TotalFlux feeds the absolute scaling and the flux integration, hence the recalculation.
    /// </summary>
    public void SetNewTotalFlux(double flux)
    {
        TotalFlux = flux;
        RecalculateLightDistribution(_doFastInterpolation);
    }

    /// <summary>
    /// Nothing is recalculated: IntegratedFluxes keeps the absolute flag it was built with until
    /// the next RecalculateLightDistribution.
    /// </summary>
    public void SetAbsoluteIndicator(bool value)
    {
        IsAbsolutePhotometry = value;
    }

    /// <summary>
    /// New plane i at i · increment takes the old values at (angle + i · increment) mod 360, where
    /// a positive rotation r gives angle 360 − r and a negative one |r|. Rotating by 90 with 15°
    /// planes, new plane 0 takes old 270 and new plane 15 takes old 285. All sampling reads the old
    /// halfplanes, or in fast mode the old grid, because they are replaced only after the loop.
    /// </summary>
    public void RotateZAxisBy(double rotationInDegree)
    {
        double angle;
        // +ve values
        if (rotationInDegree >= 0) angle = 360.0 - rotationInDegree;
        // -ve values
        else angle = Math.Abs(rotationInDegree);

        var increment = CIncrement;
        var countOfC = CAngles.Length;

        // Irregular C spacing is resampled onto 2.5° steps, giving 144 planes.
        if (increment.Equals(0)) // c is not equidistant
        {
            increment = 2.5;
            countOfC = (int)(360.0 / increment);
        }

        //Erste Anlegung neuer Halbebenen mit Rotationswinkel (angle)
        var tHalfplanes = new List<Halfplane>();
        for (var i = 0; i < countOfC; i++)
        {
            var cRot = (angle + (i * increment)) % 360.0;
            var intensities = new double[GAngles.Length];
            for (var j = 0; j < GAngles.Length; j++)
            {
                // Samples without absolute scaling, so the stored table stays in raw units.
                intensities[j] = GetIntensity(InterpolationType.Linear, cRot, GAngles[j], ignoreAbsPhotometry: true);
            }
            tHalfplanes.Add(new Halfplane(i * increment, intensities));
        }

        // Derived from the old symmetry before the table is replaced.
        LdtSymmetry = GetSymmetryAfterRotationPreview(rotationInDegree);
        Halfplanes = tHalfplanes.OrderBy(p => p.Angle).ToList();
        RecalculateLightDistribution(_doFastInterpolation);
    }

    /// <summary>
    /// Multiplies the complete I-Table with the given factor
    /// </summary>
    public void MultiplyITableWithFactor(double factor)
    {
        // Scales every stored intensity in place.
        for (var c = 0; c < Halfplanes.Count; c++)
        {
            for (var g = 0; g < Halfplanes[c].Intensities.Count; g++)
            {
                Halfplanes[c].Intensities[g] *= factor;
            }
        }
        // An existing grid is scaled directly instead of being rebuilt. The recalculation below is
        // called with false, so it keeps that scaled grid, and _doFastInterpolation keeps its
        // value.
        if (_fastIValues.Length != 0) MultiplyFastIValuesWithFactor(factor);
        RecalculateLightDistribution(false);
    }

    /// <summary>
    /// Checks within a certain range if the id differs
    /// </summary>
    public bool DoesIdOmegaDifferFromLampFlux(double range = 0.005)
    {
        // Relative tables always report a difference. For absolute ones, an integrated sum of 1010
        // against a TotalFlux of 1000 deviates by 0.01, which exceeds the default 0.005.
        if (!IsAbsolutePhotometry) return true;
        return (Math.Abs(1 - (IntegratedFluxes.Sum / TotalFlux)) > range);
    }

    /// <summary>
    /// Corrects the I-Table values with regard to the lampflux only in the case of absolut photometry.
    /// </summary>
    /// <param name="range">is the range the error will get corrected</param>
    /// <returns>the idOmega</returns>
    public double CorrectITableInCaseOfAbsPhotometry(double range = 0.005)
    {
        // Scales the table by 1 / (Sum / TotalFlux) when the deviation exceeds range: a Sum of 980
        // and a TotalFlux of 1000 give a factor of about 1.0204. The multiplication recalculates
        // IntegratedFluxes, so the returned ratio reflects the corrected table.
        if (!IsAbsolutePhotometry) return GetLightOutputRatio();
        
        var flux = TotalFlux;
        var idOmega = IntegratedFluxes.Sum / flux;
        var factor = 1.0 / idOmega;

        // check deviation
        if (Math.Abs(1 - idOmega) > range)
        {
            // correct I-Table with factor 
            MultiplyITableWithFactor(factor);
        }
        return GetLightOutputRatio();
    }

    /// <summary>
    /// Rebuilds every cached value from Halfplanes and GAngles, in an order where each step uses
    /// only earlier results. The order is: flat vector and C angles, C widths, G weights,
    /// increments, maximum, cut-off band, quarter indices, the optional grid, and last the
    /// integrated fluxes, whose calculation calls GetIntensity and needs all the rest.
    /// </summary>
    public void RecalculateLightDistribution(bool doFastInterpolation = false)
    {
        // The flattening uses GAngles.Length as its stride, so each halfplane has to hold exactly
        // that many values.
        IValues = GetHalfplaneIntensitiesAsVector();

        var cAngles = new double[Halfplanes.Count];
        for (var i = 0; i < Halfplanes.Count; i++) cAngles[i] = Halfplanes[i].Angle;
        CAngles = cAngles;

        var cCount = CAngles.Length;
        var cDeltas = new double[cCount];
        if (cCount == 1)
        {
            cDeltas[0] = 360.0;
        }
        else
        {
            for (var idxC = 0; idxC < cCount; idxC++)
            {
                var cAngleMin = (idxC == 0) 
                    ? 0.5 * (CAngles[1] - CAngles[0]) 
                    : 0.5 * (CAngles[idxC] - CAngles[idxC - 1]);

                var cAngleMax = (idxC == 0) 
                    ? 0.5 * (360.0 - CAngles[cCount - 1]) 
                    : (idxC < cCount - 1) 
                        ? 0.5 * (CAngles[idxC + 1] - CAngles[idxC]) 
                        : 0.5 * (360.0 - CAngles[idxC]);

                cDeltas[idxC] = cAngleMin + cAngleMax;
            }
        }
        _cAngleDeltas = cDeltas;

        var gAngles = GAngles;
        var gCount = gAngles.Length;
        var gWeights = new double[gCount];
        for (var idxG = 0; idxG < gCount; idxG++)
        {
            var angleStart = (idxG == 0) ? gAngles[0] : (gAngles[idxG] + gAngles[idxG - 1]) * 0.5;
            var angleTarget = (idxG == gCount - 1) ? gAngles[gCount - 1] : (gAngles[idxG] + gAngles[idxG + 1]) * 0.5;
            gWeights[idxG] = Math.Abs(Math.Cos(angleTarget * (Math.PI / 180.0)) - Math.Cos(angleStart * (Math.PI / 180.0)));
        }
        _gAngleCosWeights = gWeights;

        CIncrement = MathToolBox.GetEquidistance(CAngles);
        GIncrement = MathToolBox.GetEquidistance(GAngles);

        // Prepending 0 keeps the maximum at least zero and gives 0 for an empty table instead of
        // throwing.
        var maxIntensity = IValues.Prepend(0.0).Max();
        _maxIntensity = maxIntensity;
        // Außerhalb der Bereiche kann es auch Werte > 0 geben, allerdings dürfen diese nicht mit einbezogen werden,
        // Vorgehen bei Berechnung -> finde die Eckwinkel in dem es schon 0 angeigt (+9°) also unten und oben bei 90°.
        // Dann spanne mit diesen Winkelnübergänge zu den 0° Bereichen, muss man doch noch überprüfen, dass diese auch größer/ kleiner
        // als die 0° Bereiche sind.
        var j = 0;
        // Positive samples below 90 plus one fine step push _cutOffBelowAngle up to the next G
        // angle, with the index wrapping to 0 after the last. Positive samples above 90 minus one
        // step pull _cutOffAboveAngle down to the previous angle. The clamps after the loop keep
        // the lower end at most, and the upper end at least, Std.G90Degree.
        var finerSampleStepCheckBelow = Std.G90Degree + Std.FinerSampleStep;
        var finerSampleStepCheckAbove = Std.G90Degree - Std.FinerSampleStep;

        foreach (var h in Halfplanes)
        {
            for (j = 0; j < GAngles.Length; j++)
            {
                var zeroIntensityCheckGreaterThan90 = h.Intensities[j];
                // from 90° to g sample step;
                if (GAngles[j] < finerSampleStepCheckBelow && zeroIntensityCheckGreaterThan90 > 0)
                {
                    _cutOffBelowAngle = Math.Max(_cutOffBelowAngle, GAngles[(j + 1) % GAngles.Length]);
                }

                var zeroIntensityCheckLessThan90 = h.Intensities[j];
                // from 90° to -g sample step;
                if (GAngles[j] > finerSampleStepCheckAbove && zeroIntensityCheckLessThan90 > 0)
                {
                    _cutOffAboveAngle = Math.Min(_cutOffAboveAngle, GAngles[(j - 1 + GAngles.Length) % GAngles.Length]);
                }
            }
        }
        _cutOffBelowAngle = Math.Min(_cutOffBelowAngle, Std.G90Degree);
        _cutOffAboveAngle = Math.Max(_cutOffAboveAngle, Std.G90Degree);

        // Refreshed before the grid and the fluxes, because both interpolate through
        // GetLowIdxForC, which reads these indices.
        FindIndicesForC90C180C270(CAngles.Length, out _c90Idx, out _c180Idx, out _c270Idx);

        // The grid is built before the flux, so CalculateFlux already reads the new grid when fast
        // mode is requested.
        if (doFastInterpolation) CreateIValuesForFastInterpolation(InterpolationType.Linear);
        IntegratedFluxes = CalculateFlux(TotalFlux, LdcTypeThreshold);
    }

    #endregion

    /// <summary>
    /// Only whole multiples of 90 keep a named symmetry. Even multiples such as 0, 180 or −360 keep
    /// the current one. Odd ones such as 90 or −270 swap C0C180 and C90C270 and keep C0C90 and
    /// Rotation. A rotation of 45 gives None.
    /// </summary>
    public LdtSymmetry GetSymmetryAfterRotationPreview(double rotationInDegree)
    {
        var divResult = rotationInDegree / Std.C90Degree;
        if (divResult % 1.0 != 0)
        {
            return LdtSymmetry.None;
        }

        return ((divResult) % 2.0 == 0) ? LdtSymmetry : LdtSymmetry switch
        {
            LdtSymmetry.C90C270 => LdtSymmetry.C0C180,
            LdtSymmetry.C0C180 => LdtSymmetry.C90C270,
            LdtSymmetry.C0C90 => LdtSymmetry.C0C90,
            LdtSymmetry.Rotation => LdtSymmetry.Rotation,
            _ => LdtSymmetry.None
        };
    }

    /// <summary>
    /// The stride per plane is GAngles.Length, and the planes are copied in list order.
    /// </summary>
    private double[] GetHalfplaneIntensitiesAsVector()
    {
        var size = GAngles.Length;
        double[] intensityVector = new double[Halfplanes.Count * size];
        var offset = 0;
        foreach (var p in Halfplanes)
        {
            p.Intensities.CopyTo(intensityVector, offset);
            offset += size;
        }
        return intensityVector;
    }

    /// <summary>
    /// Keeps the grid and its maximum in step with a scaled table without resampling.
    /// </summary>
    private void MultiplyFastIValuesWithFactor(double factor)
    {
        for (var i = 0; i < _fastIValues.Length; i++)
        {
            _fastIValues[i] *= factor;
        }
        _fastIValuesMax *= factor;
    }

    /// <summary>
    /// The defaults are quarter positions of the plane count, so 24 planes give 6, 12 and 18. Each
    /// is replaced by the first plane whose angle lies within Std.PercentageTreshold of
    /// Std.C90Degree, Std.C180Degree or Std.C270Degree.
    /// </summary>
    private void FindIndicesForC90C180C270(int cCount, out int c90Idx, out int c180Idx, out int c270Idx)
    {
        c90Idx = cCount / 4;
        c180Idx = cCount / 2;
        c270Idx = 3 * cCount / 4;
        var idx = Halfplanes.FindIndex(p => Math.Abs(p.Angle - Std.C90Degree) < Std.PercentageTreshold);
        if (idx > -1) c90Idx = idx;
        idx = Halfplanes.FindIndex(p => Math.Abs(p.Angle - Std.C180Degree) < Std.PercentageTreshold);
        if (idx > -1) c180Idx = idx;
        idx = Halfplanes.FindIndex(p => Math.Abs(p.Angle - Std.C270Degree) < Std.PercentageTreshold);
        if (idx > -1) c270Idx = idx;
    }

    /// <summary>
    /// Set by AddGAnglesForLowerHemisphere once it has prepended angles.
    /// </summary>
    public bool IgnoreLowerHemisphere { get; private set; }
    /// <summary>
    /// Number of prepended G angles; SetIntensitiesToZeroForLowerHemisphere pads each halfplane
    /// with this many zeros.
    /// </summary>
    public int AddedGAnglesForLowerHemisphere { get; private set; }

    /// <summary>
    /// Only reorders the list; CAngles and IValues follow after the next
    /// RecalculateLightDistribution.
    /// </summary>
    public void SortHalfplanes()
    {
        Halfplanes = Halfplanes.OrderBy(p => p.Angle).ToList();
    }

    /// <summary>
    /// Updates GIncrement and nothing else. Halfplane lengths have to match the new angles, and a
    /// recalculation is needed before any query.
    /// </summary>
    public void SetGAngles(double[] angles)
    {
        GAngles = angles;
        GIncrement = MathToolBox.GetEquidistance(angles);
    }

    /// <summary>
    /// When the first G angle is above 0, prepends angles from 0. With a regular step the count is
    /// first angle / GIncrement, so a first angle of 10 with step 5 adds 0 and 5. Otherwise five
    /// angles are added at first / 5 spacing, so 20 adds 0, 4, 8, 12 and 16. Intensities are
    /// untouched; SetIntensitiesToZeroForLowerHemisphere must follow to keep halfplane lengths
    /// equal to GAngles.Length.
    /// </summary>
    public void AddGAnglesForLowerHemisphere(ref int iterator)
    {
        // Collections is emtpy 
        if (GAngles == null || GAngles.Length < 1)
        {
            // An empty list is reported through the message handler with the iterator position,
            // and nothing is added.
            MsgHandler.SendMessage(typeof(LightDistribution), new MessageEventArgs(MessageType.Error,
                new ParsingError(iterator, string.Empty, $"Amount of Angles isn't correct!")));
            return;   
        }

        // no increment because G0 was not in the file -> we dont need to add sth
        var increment = GAngles[0];
        // A first angle of 0 or less means there is nothing to add.
        if (!(increment > 0)) return;

        // used GAngle increment
        double angleIncrement;
        if (GIncrement.Equals(0))
        {
            angleIncrement = increment / 5;
            AddedGAnglesForLowerHemisphere = 5;
        }
        else
        {
            AddedGAnglesForLowerHemisphere = Convert.ToInt32(increment / GIncrement);
            angleIncrement = GIncrement;
        }

        List<double> tempList = new List<double>();
        for (var i = 0; i < AddedGAnglesForLowerHemisphere; i++)
        {
            tempList.Add(i * angleIncrement);
        }
        tempList.AddRange(GAngles);
        SetGAngles(tempList.ToArray());
        IgnoreLowerHemisphere = true;
    }

    public void SetIntensitiesToZeroForLowerHemisphere(ref int iterator)
    {
        // Missing halfplanes are reported, but the method continues, and the loop below then has
        // nothing to pad.
        if (Halfplanes.Count < 1)
        {
            MsgHandler.SendMessage(typeof(LightDistribution), new MessageEventArgs(MessageType.Error,
                new ParsingError(iterator, string.Empty, "Amount of Angles isn't correct!")));
        }

        if (AddedGAnglesForLowerHemisphere <= 0) return;

        // Each halfplane gets AddedGAnglesForLowerHemisphere leading zeros, matching the prepended
        // G angles one to one.
        foreach (var halfplane in Halfplanes)
        {
            var tList = new List<double>();
            // Fill in the rear for untouched G-Angle list where 0 was never in the list given by a file.
            for (var i = 0; i < AddedGAnglesForLowerHemisphere; i++) tList.Add(0.0);
            tList.AddRange(halfplane.Intensities);
            halfplane.SetIntensities(tList);
        }
    }
}
