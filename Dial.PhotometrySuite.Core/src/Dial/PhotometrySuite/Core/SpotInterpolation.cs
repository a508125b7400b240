/*
 * Synthesizes a rotationally symmetric spot distribution for a requested beam angle from two or
 * more sample photometries. Samples are keyed by their C0 beam angle and sorted. Requests outside
 * the sampled range return the nearest end sample, and whole-degree matches return that sample.
 * Otherwise the two neighbouring samples are made absolute, their deviation from an ideal
 * cosine-power spot is interpolated, and a new 24 by 91 intensity table is built. Its peak follows
 * an exponential trend fitted through both samples' peaks.
 */
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core;

/// <summary>
/// SpotInterpolation
/// </summary>
internal static class SpotInterpolation
{
    /// <summary>
    /// Gamma angles 0 to 90 in one-degree steps, so index and angle coincide.
    /// </summary>
    const int GCOUNT = 91;
    const int MinCountOfSamples = 2;

    public static DialRange GetBeamAngleRange(IList<IPhotometryData> samples)
    {
        if (samples == null || !samples.Any()) throw new ArgumentOutOfRangeException(nameof(samples), "Empty list of samples");
        if (samples.Count < MinCountOfSamples) throw new ArgumentOutOfRangeException(nameof(samples), "Two samples are minimum");
        if (samples.Any(s => s.Symmetry != LdtSymmetry.Rotation)) throw new ArgumentOutOfRangeException(nameof(samples), "All samples must be rotationally");

        // Samples whose beam angle cannot be determined are skipped; if none succeed, the range
        // stays at MaxValue to MinValue.
        var min = double.MaxValue;
        var max = double.MinValue;
        foreach (var sample in samples)
        {
            if (sample.Calculations.TryGetBeamAngleForCPlane(0.0, out var ba))
            {
                if (ba < min) min = ba;
                if (ba > max) max = ba;
            }
        }
        return new(min, max);
    }

    public static IPhotometryData CreateSpotLightdistribution(IList<IPhotometryData> samples, double beamAngle)
    {
        if (samples == null || !samples.Any()) throw new ArgumentOutOfRangeException(nameof(samples), "Empty list of samples");
        if (samples.Count < MinCountOfSamples) throw new ArgumentOutOfRangeException(nameof(samples), "Two samples are minimum");
        if (samples.Any(s => s.Symmetry != LdtSymmetry.Rotation)) throw new ArgumentOutOfRangeException(nameof(samples), "All samples must be rotationally");

        // Samples without a beam angle are dropped here, and two samples sharing a rounded angle
        // make the dictionary insertion throw.
        var orderdSamples = OrderByBeamAngles(samples).ToList();

        // Rounded to 0.1 so it compares on the same scale as the keys.
        beamAngle = Math.Round(beamAngle, 1);
        var ofs = orderdSamples.First();
        if (beamAngle < ofs.Key) return ofs.Value;

        var ole = orderdSamples.Last();
        if (beamAngle > ole.Key) return ole.Value;

        // Matching is by whole degrees with default banker's rounding, so 24.6 matches a sample
        // keyed 25.3, and 24.5 rounds to 24.
        if (DoesBeamAngleFitsToAsample(orderdSamples, beamAngle, out var fit)) return fit;

        // Converts the caller's own sample objects in place, so the inputs stay absolute after
        // this call.
        foreach (var f in orderdSamples)
        {
            if (!f.Value.IsAbsolutePhotometry)
            {
                f.Value.ConvertFromRelativeToAbsolute();
            }
        }

        // x2 is the closest sample at or below the request and x1 the closest at or above;
        // whole-degree matches were already returned, so they are distinct samples.
        var x2 = orderdSamples.FindLast(s => s.Key <= beamAngle);
        var x1 = orderdSamples.Find(s => s.Key >= beamAngle);

        var scatteredLightVector = GetScatteredLightVector(x2.Value, x1.Value, beamAngle);

        return CreateSpotLightdistributionImpl(x2.Value, x1.Value, scatteredLightVector, beamAngle);
    }

    /// <summary>
    /// The first argument receives the lower-angle sample and the second the higher.
    /// </summary>
    static IPhotometryData CreateSpotLightdistributionImpl(IPhotometryData x1, IPhotometryData x2, double[] scatteredLightVector, double xBeamAngle)
    {
        var x1MaxI = x1.Calculations.GetMaxIntensity();
        var x2MaxI = x2.Calculations.GetMaxIntensity();

        x1.Calculations.TryGetBeamAngleForCPlane(Std.C0Degree, out var x1BeamAngle);
        x2.Calculations.TryGetBeamAngleForCPlane(Std.C0Degree, out var x2BeamAngle);

        // Fits peak intensity as c2 * exp(c1 * beamAngle) through both samples' (beam angle, peak)
        // points.
        CalculateTrendParameters(x1BeamAngle, x1MaxI, x2BeamAngle, x2MaxI, out var trendParam1, out var trendParam2);

        var cAngles = new double[24];
        var gAngles = new double[GCOUNT];
        var iValues = new double[cAngles.Length * GCOUNT];

        // Exponent n with cos(beam/2)^n = 0.5, so intensity halves at half the beam angle; for 60
        // degrees n = ln 0.5 / ln cos 30 ≈ 4.82.
        var exponent = Math.Log(.5, Math.Cos((xBeamAngle / 2).ToRadian()));
        var c = trendParam2 * Math.Exp(trendParam1 * xBeamAngle);
        for (int ci = 0; ci < cAngles.Length; ci++)
        {
            cAngles[ci] = ci * 15.0;
            for (int gi = 0; gi < gAngles.Length; gi++)
            {
                // The ideal profile is identical on all 24 C-planes; only the interpolated
                // scattered light varies with gamma. Values are stored C-plane by C-plane at index
                // ci * 91 + gi.
                var iFluxInCd = Math.Pow(Math.Cos(((double)gi).ToRadian()), exponent) * c;

                iValues[ci * GCOUNT + gi] = iFluxInCd + scatteredLightVector[gi];
                gAngles[gi] = gi;
            }
        }

        IDxLightDistribution dx = Module.CreateDxLightDistribution();
        dx.CAngles = cAngles;
        dx.GAngles = gAngles;
        dx.IValues = iValues;
        dx.IsAbsolutePhotometry = x1.IsAbsolutePhotometry;
        dx.LdtSymmetry = LdtSymmetry.Rotation;
        dx.TotalFlux = 1000;
        
        ILightDistribution ld = Module.CreateLightDistribution((ILightDistribution)dx);
        ((IChangeableLightDistribution)ld).RecalculateLightDistribution(false);

        // The lower sample serves as a template; its first emitting object gets the new
        // distribution and its first equipment the new integrated flux.
        IPhotometryData pd = Module.CreatePhotometryData(x1);
        pd.ChangeModel.Leos[0].Photometry.LightDistribution = ld;
        pd.ChangeModel.Equipments[0].LuminousFlux = ((ILightDistributionCalculator)ld).IntegratedFluxes.Sum;

        return pd;
    }
    
    static double[] GetPerfectSpotVector(double iMax, double beamAngleInDegree)
    {
        var iVector = new double[GCOUNT];

        var exponent = Math.Log(.5, Math.Cos((beamAngleInDegree / 2).ToRadian()));
        for (int gi = 0; gi < iVector.Length; gi++)
        {
            iVector[gi] = Math.Pow(Math.Cos(((double)gi).ToRadian()), exponent) * iMax;
        }
        return iVector;
    }

    private static double[] GetDifferenceVector(IPhotometryData ld, double beamAngleInDegree)
    {
        // Ideal spot profile scaled to the sample's own peak and beam angle; subtracting it from
        // the measured C0 curve leaves the light outside the ideal shape.
        var perfectI = GetPerfectSpotVector(ld.Calculations.GetMaxIntensity(), beamAngleInDegree);
        var differentI = new double[perfectI.Length];

        for (int i = 0; i < differentI.Length; i++)
        {
            var perfect = perfectI[i];
            var measured = ld.Calculations.GetIntensity(InterpolationType.Linear, Std.C0Degree, i, false);
            differentI[i] = measured - perfect;
        }
        return differentI;
    }

    static double[] GetScatteredLightVector(IPhotometryData x1, IPhotometryData x2, double beamAngleInDegree)
    {
        x1.Calculations.TryGetBeamAngleForCPlane(Std.C0Degree, out var x1BeamAngle);
        x2.Calculations.TryGetBeamAngleForCPlane(Std.C0Degree, out var x2BeamAngle);

        var x1DI = GetDifferenceVector(x1, x1BeamAngle);
        var x2DI = GetDifferenceVector(x2, x2BeamAngle);

        var scVector = new double[x1DI.Length];
        for (int i = 0; i < x1DI.Length; i++)
        {
            // Per gamma, linear interpolation over beam angle: differences 5 at 20 degrees and 15
            // at 40 degrees give 10 at 30 degrees.
            var m = (x2DI[i] - x1DI[i]) / (x2BeamAngle - x1BeamAngle);
            scVector[i] = x1DI[i] + (m * (beamAngleInDegree - x1BeamAngle));
        }

        return scVector;
    }

    /// <summary>
    /// Treats ln(peak) as linear in beam angle; b is the slope and c is e raised to the intercept.
    /// Both peaks must be positive for the logarithms.
    /// </summary>
    private static void CalculateTrendParameters(double x1BeamAngle, double x1MaxI, double x2BeamAngle, double x2MaxI, out double b, out double c)
    {
        //=(LN($H$5)*C17-LN($H$8)*C18)/(C17-C18)
        //=(LN($H$8)-LN($H$5))/(C18-C17)
        var x1 = Math.Log(x1MaxI);
        var x2 = Math.Log(x2MaxI);
        var div = x2BeamAngle - x1BeamAngle;

        // Peaks 1000 at 20 degrees and 250 at 40 degrees give b ≈ -0.0693 and c ≈ 4000, predicting
        // 500 at 30 degrees.
        var lna = (x1 * x2BeamAngle - x2 * x1BeamAngle) / div;
        b = (x2 - x1) / div;
        c = Math.Exp(lna);
    }

    static bool DoesBeamAngleFitsToAsample(List<KeyValuePair<double, IPhotometryData>> samples, double beamAngle, out IPhotometryData fit)
    {
        foreach (var sample in samples)
        {
            if (Math.Round(beamAngle).Equals(Math.Round(sample.Key)))
            {
                fit = sample.Value;
                return true;
            }
        }

        fit = null;
        return false;
    }

    private static IOrderedEnumerable<KeyValuePair<double, IPhotometryData>> OrderByBeamAngles(IList<IPhotometryData> samples)
    {
        Dictionary<double, IPhotometryData> ordereds = new Dictionary<double, IPhotometryData>();
        foreach (var sample in samples)
        {
            if (sample.Calculations.TryGetBeamAngleForCPlane(0.0, out var ba))
            {
                // Duplicate rounded angles throw ArgumentException from Add.
                ordereds.Add(Math.Round(ba, 1), sample);
            }
        }
        return ordereds.OrderBy(kvp => kvp.Key);
    }
}
