/*
 * Derives a backlight-uplight-glare rating and a zonal lumen table from the first light emitting
 * object of a photometry data set. TryGetTable asks GetFluxOfZone for each front, back and upward
 * zone. Each zone is a band of gamma angles over a range of C planes, converted to lumens when the
 * photometry is relative. Each zone flux is then turned into a fraction of the luminaire's total.
 * AddRating splits those zone results into backlight, uplight and glare groups, rates each flux
 * against a threshold table through TableLookup and keeps the highest rating per group. The cutoff
 * type, taken from the above-horizontal flux ratio, and the roadway transverse and longitudinal
 * classes complete the result.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.IESNA;

/// <summary>Calculates the BUG Rating per 2018 IES-LEEDv4 TM-15 </summary>
/// <remarks>
///     The methodology used here generalizes that of the PSD BUG Classification whereby many of the values for various
///     clauses and sub-clauses of the TM-15 standard are set constant as the standard assumes the reference plane, its
///     Gamma angle measurements and how it is rotated to result in the backlight, forward light (these are generalized to
///     up and down for generality), uplight and front-uplight, as well as back-uplight solid angles results in a
///     mathematically viable representation of the classification.
///     <para>
///         THIS IS NOT AN OFFICIAL IMPLEMENTATION OF THE ALGORITHM!
///     </para>
/// </remarks>
internal class BUGRatingMethod : IBugRatingMethod
{
    /// <inheritdoc />
    public bool TryGetTable(IPhotometryData data, out IBUGRatingTableResult tableResult)
    {
        // Assigned before any check so that every false return still hands back a default result,
        // with rating "-" and undefined classes.
        tableResult = new BUGRatingTableResult();
        
        if (data is null)
        {
            return false;
        }

        // Get the light distribution of the first light emitting object
        var ld = data.ReadModel.Leos.First().Photometry.LightDistribution;
        // The explicit cast needs the distribution object to also implement the calculator
        // interface, and First() needs at least one light emitting object.
        var ldCalc = (ILightDistributionCalculator)ld;

        // The four front bands (gamma 0-30, 30-60, 60-80 and 80-90) tile the downward front half,
        // so their sum is all the downward front flux; the back bands below do the same for the
        // back half.
        var flFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.FL);
        var fmFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.FM);
        var fhFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.FH);
        var fvhFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.FVH);
        var fTotalFlux = flFlux + fmFlux + fhFlux + fvhFlux;
        
        // BL + BM + BH + BVH = 180 deg
        var blFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.BL);
        var bmFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.BM);
        var bhFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.BH);
        var bvhFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.BVH);
        var bTotalFlux = blFlux + bmFlux + bhFlux + bvhFlux;
        
        // UL + UH
        var ulFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.UL);
        var uhFlux = GetFluxOfZone(ldCalc, ld, SolidAngleType.UH);
        var uTotalFlux = ulFlux + uhFlux;
        
        // SS and HS results
        var upwardSsFlux = ldCalc.GetFluxZone(90, 180, Std.C270Degree, Std.C360Degree, false);
        // With the line above, the upward front half is gamma 90-180 over C270-360 and C0-90, the
        // same C ranges the front zones use; the back half on the next line uses C90-270.
        upwardSsFlux += ldCalc.GetFluxZone(90, 180, Std.C0Degree, Std.C90Degree, false);
        var upwardHsFlux = ldCalc.GetFluxZone(90, 180, Std.C90Degree, Std.C270Degree, false);
        // These two fluxes come straight from the calculator rather than through GetFluxOfZone, so
        // they need the relative-to-lumen scaling here.
        if (!ld.IsAbsolutePhotometry)
        {
            upwardSsFlux *= ld.TotalFlux / Std.ReferenceFlux;
            upwardHsFlux *= ld.TotalFlux / Std.ReferenceFlux;
        }
        // This is the denominator for every fraction below: integrated lumens for absolute
        // photometry, the declared total flux otherwise. For example, an FL flux of 300 lm over
        // 6000 lm gives 0.05.
        var totalFlux = ld.IsAbsolutePhotometry ? ldCalc.IntegratedFluxes.Sum : ld.TotalFlux;

        // DownwardSS and DownwardHS repeat the front and back totals. The list holds every zone
        // type that AddRating filters for, so none of its groups is empty when Max is taken.
        var results = new List<SolidAngleResult>
        {
            // DOWNWARD RESULTS
            new(SolidAngleType.FL, flFlux, flFlux / totalFlux),
            new(SolidAngleType.FM, fmFlux, fmFlux / totalFlux),
            new(SolidAngleType.FH, fhFlux, fhFlux / totalFlux),
            new(SolidAngleType.FVH, fvhFlux, fvhFlux / totalFlux),
            new(SolidAngleType.FTotal, fTotalFlux, fTotalFlux / totalFlux),
            
            new(SolidAngleType.BL, blFlux, blFlux / totalFlux),
            new(SolidAngleType.BM, bmFlux, bmFlux / totalFlux),
            new(SolidAngleType.BH, bhFlux, bhFlux / totalFlux),
            new(SolidAngleType.BVH, bvhFlux, bvhFlux / totalFlux),
            new(SolidAngleType.BTotal, bTotalFlux, bTotalFlux / totalFlux),
            
            // UP RESULTS
            new(SolidAngleType.UL, ulFlux, ulFlux / totalFlux),
            new(SolidAngleType.UH, uhFlux, uhFlux / totalFlux),
            new(SolidAngleType.UTotal, uTotalFlux, uTotalFlux / totalFlux),

            // DOWNWARD LIGHT
            new(SolidAngleType.DownwardSS, fTotalFlux, fTotalFlux / totalFlux),
            new(SolidAngleType.DownwardHS, bTotalFlux, bTotalFlux / totalFlux),
            
            // UPWARD LIGHT
            new(SolidAngleType.UpwardSS, upwardSsFlux, upwardSsFlux / totalFlux),
            new(SolidAngleType.UpwardHS, upwardHsFlux, upwardHsFlux / totalFlux),
        };

        var cutoffType = GetCutOff(data);
        var trlCalc = Module.CreateRoadwayLcsCalculator();
        trlCalc.GetTrlClassification(data, out var t);
        // A failed longitudinal classification ends the call with the default result.
        if (!trlCalc.GetLrlClassification(data, out var l))
        {
            return false;
        }

        // AddRating runs the longitudinal classification again to choose its glare tables.
        if (!AddRating(data, results, out var r))
        {
            return false;
        }

        tableResult = new BUGRatingTableResult(cutoffType, t, l, results, r);
        return true;

    }

    /// <summary>
    /// Builds the rating from the Rating names of each group's maximum, joined by hyphens in
    /// backlight, uplight, glare order. It returns false and leaves "-" when the longitudinal class
    /// can't be obtained.
    /// </summary>
    private bool AddRating(IPhotometryData data, IList<SolidAngleResult> solidAngleResults, out string bugRating)
    {
        bugRating = "-";

        var backlightResults = solidAngleResults.Where(r => r.SolidAngleType is SolidAngleType.BL or SolidAngleType.BM or SolidAngleType.BH).ToList();
        // FVH and BVH feed both the uplight and glare groups, and BH feeds both backlight and
        // glare; each group rates them with its own tables.
        var uplightResults = solidAngleResults.Where(r => r.SolidAngleType is SolidAngleType.UL or SolidAngleType.UH or SolidAngleType.FVH or SolidAngleType.BVH).ToList();
        var glareResults = solidAngleResults.Where(r => r.SolidAngleType is SolidAngleType.FVH or SolidAngleType.BVH or SolidAngleType.FH or SolidAngleType.BH).ToList();

        var lcsCalc = Module.CreateRoadwayLcsCalculator();
        if (!lcsCalc.GetLrlClassification(data, out var lrlClass))
        {
            return false;
        }
        
        var backlightRatings = RateThis(backlightResults);
        var uplightRatings = RateThis(uplightResults);
        // Glare tables depend on the longitudinal class, so this overload takes it as well.
        var glareRatings = RateThis(glareResults, lrlClass);

        // Max on an enum compares underlying values, so the highest shifted table index in each
        // group wins.
        bugRating = $"{backlightRatings.Max()}-{uplightRatings.Max()}-{glareRatings.Max()}";
        return true;
    }
    

    /// <summary>The TM-15 Rating standards BL, BM and BH backlight ratings</summary>
    private static readonly double[] BacklightRatingBH = [110, 500, 1000, 2500, 5000];

    /// <summary>
    /// Each array holds ascending upper bounds in lumens. TableLookup returns how many bounds a
    /// flux exceeds, so a five-entry table yields 0 to 5.
    /// </summary>
    private static readonly double[] BacklightRatingBM = [220, 1000, 2500, 5000, 8500];
    private static readonly double[] BacklightRatingBL = [110, 500, 1000, 2500, 5000];

    // The TM-15 Rating standards UH, UL, FVH and BVH uplight ratings
    private static readonly double[] UplightRatingUH = [0, 10, 100, 500, 1000];
    private static readonly double[] UplightRatingUL = [0, 10, 100, 500, 1000];
    /// <summary>
    /// The very-high front and back uplight tables have three bounds, so their index stops at 3
    /// before the shift of 6.
    /// </summary>
    private static readonly double[] UplightRatingFVH = [10, 75, 150];
    private static readonly double[] UplightRatingBVH = [10, 75, 150];
    
    // The TM-15 Rating standards FVH/BVH and FH/BH glare ratings
    private static readonly double[] AsymmetricalGlareRatingFVH = [10, 250, 375, 500, 750];
    private static readonly double[] AsymmetricalGlareRatingBVH = [10, 250, 375, 500, 750];
    private static readonly double[] AsymmetricalGlareRatingFH = [660, 1800, 5000, 7500, 12000];
    private static readonly double[] AsymmetricalGlareRatingBH = [110, 500, 1000, 2500, 5000];
    private static readonly double[] QuadrilateralGlareRatingFVH = [10, 250, 375, 500, 750];
    private static readonly double[] QuadrilateralGlareRatingBVH = [10, 250, 375, 500, 750];
    private static readonly double[] QuadrilateralGlareRatingFH = [660, 1800, 5000, 7500, 12000];
    /// <summary>
    /// The quadrilateral tables match the asymmetrical ones except for BH, which uses the FH
    /// bounds.
    /// </summary>
    private static readonly double[] QuadrilateralGlareRatingBH = [660, 1800, 5000, 7500, 12000];

    /// <summary>
    /// Rates backlight and uplight zones. Backlight indexes are cast to Rating as they are, and
    /// uplight indexes are shifted by 6 before the cast. Zone types without a case add nothing.
    /// </summary>
    private IEnumerable<Rating> RateThis(IEnumerable<SolidAngleResult> results)
    {
        var ratings = new List<Rating>();
        foreach (var result in results)
        {
            var r = 0;
            switch (result.SolidAngleType)
            {
                case SolidAngleType.BL:
                    r = TableLookup(BacklightRatingBL, result.LuminousFlux);
                    ratings.Add((Rating)r);

                    break;
                case SolidAngleType.BM:
                    r = TableLookup(BacklightRatingBM, result.LuminousFlux);
                    ratings.Add((Rating)r);

                    break;
                case SolidAngleType.BH:
                    r = TableLookup(BacklightRatingBH, result.LuminousFlux);
                    ratings.Add((Rating)r);

                    break;
                case SolidAngleType.UL:
                    r = TableLookup(UplightRatingUL, result.LuminousFlux);
                    ratings.Add((Rating) (r + 6));
                    break;
                case SolidAngleType.UH:
                    r = TableLookup(UplightRatingUH, result.LuminousFlux);
                    ratings.Add((Rating) (r + 6));
                    break;
                
                case SolidAngleType.FVH:
                    r = TableLookup(UplightRatingFVH, result.LuminousFlux);
                    ratings.Add((Rating) (r + 6));
                    break;
                case SolidAngleType.BVH:
                    r = TableLookup(UplightRatingBVH, result.LuminousFlux);
                    ratings.Add((Rating) (r + 6));
                    break;
            }
        }

        return ratings;
    }
    
    /// <summary>
    /// Rates glare zones, shifting each index by 12 before the cast to Rating; any other zone type
    /// is ignored.
    /// </summary>
    private IEnumerable<Rating> RateThis(IEnumerable<SolidAngleResult> results, Longitudinal type)
    {
        var ratings = new List<Rating>();
        // Type V and Type VS longitudinal classes select the quadrilateral tables; all other
        // classes use the asymmetrical ones.
        var t = type == Longitudinal.TypeV || type == Longitudinal.TypeVS;
        foreach (var result in results)
        {
            var r = 0;
            switch (result.SolidAngleType)
            {

                
                case SolidAngleType.FVH:
                    r = TableLookup(t ? QuadrilateralGlareRatingFVH : AsymmetricalGlareRatingFVH, result.LuminousFlux);
                    ratings.Add((Rating) (r + 12));
                    
                    break;
                
                case SolidAngleType.BVH:
                    r = TableLookup(t ? QuadrilateralGlareRatingBVH : AsymmetricalGlareRatingBVH, result.LuminousFlux);
                    ratings.Add((Rating) (r + 12));
                    break;
                
                case SolidAngleType.FH:
                    r = TableLookup(t ? QuadrilateralGlareRatingFH : AsymmetricalGlareRatingFH, result.LuminousFlux);
                    ratings.Add((Rating) (r + 12));
                    break;
                
                case SolidAngleType.BH:
                    r = TableLookup(t ? QuadrilateralGlareRatingBH : AsymmetricalGlareRatingBH, result.LuminousFlux);
                    ratings.Add((Rating) (r + 12));
                    break;
            }
        }

        return ratings;
    }

    /// <summary>
    /// Counts the leading bounds that value strictly exceeds. With [110, 500, 1000, 2500, 5000],
    /// 700 passes 110 and 500 and stops at 1000, giving 2. Exactly 500 gives 1 because each bound
    /// is inclusive. 6000 passes all five and returns 5 before the index would run past the end.
    /// </summary>
    private int TableLookup(IList<double> ratingTable, double value)
    {
        var g = 0;
        while (value > ratingTable[g])
        {
            g++;
            if (g == ratingTable.Count)
            {
                return g;
            }
        }

        return g;
    }

    /// <summary>
    /// Classifies by the share of integrated flux above the horizontal: 0 is full cutoff, up to
    /// 0.20 is cutoff, up to 0.40 is semicutoff, and up to 1 is noncutoff. For example, a ratio of
    /// 0.30 gives Semicutoff.
    /// </summary>
    private CutoffType GetCutOff(IPhotometryData data)
    {
        var upwardFlux = data.Calculations.IntegratedFluxes.Above;
        var totalFlux = data.Calculations.IntegratedFluxes.Sum;
        var ratio = upwardFlux / totalFlux;
        if (ratio.Equals(0))
        {
            return CutoffType.FullCutoff;
        }
        if (ratio <= .20)
        {
            return CutoffType.Cutoff;
        }

        if (ratio <= .40)
        {
            return CutoffType.Semicutoff;
        }

        if (ratio is >= .02 and <= 1)
        {
            return CutoffType.Noncutoff;
        }

        // Reached for ratios above 1 or NaN, such as 0/0 when both fluxes are zero.
        return CutoffType.Undefined;
    }

    /// <summary>
    /// Integrates one zone through the calculator over a gamma band and a range of C planes, then
    /// converts relative photometry to lumens. It throws on null arguments, and a zone type without
    /// a case, such as a total type, yields 0.
    /// </summary>
    private double GetFluxOfZone(ILightDistributionCalculator ldCalc, ILightDistribution ld, SolidAngleType solidAngleType)
    {
        if (ld is null)
        {
            throw new ArgumentNullException(nameof(ld));
        }

        if (ldCalc is null)
        {
            throw new ArgumentNullException(nameof(ldCalc));
        }

        var flux = 0d;
        switch (solidAngleType)
        {
            // Front zones cover the half around C0, built from two calls, C270-360 and C0-90,
            // because that half straddles C0.
            case SolidAngleType.FL:
                flux = ldCalc.GetFluxZone(0, 30, Std.C270Degree, Std.C360Degree, false);
                flux += ldCalc.GetFluxZone(0, 30, Std.C0Degree, Std.C90Degree, false);
                break;
            case SolidAngleType.FM:
                flux = ldCalc.GetFluxZone(30, 60, Std.C270Degree, Std.C360Degree, false);
                flux += ldCalc.GetFluxZone(30, 60, Std.C0Degree, Std.C90Degree, false);
                break;
            case SolidAngleType.FH:
                flux = ldCalc.GetFluxZone(60, 80, Std.C270Degree, Std.C360Degree, false);
                flux += ldCalc.GetFluxZone(60, 80, Std.C0Degree, Std.C90Degree, false);
                break;
            case SolidAngleType.FVH:
                flux = ldCalc.GetFluxZone(80, 90, Std.C270Degree, Std.C360Degree, false);
                flux += ldCalc.GetFluxZone(80, 90, Std.C0Degree, Std.C90Degree, false);
                break;
            // Back zones are the opposite half, covered by a single C90-270 range.
            case SolidAngleType.BL:
                flux = ldCalc.GetFluxZone(0, 30, Std.C90Degree, Std.C270Degree, false);
                break;
            case SolidAngleType.BM:
                flux = ldCalc.GetFluxZone(30, 60, Std.C90Degree, Std.C270Degree, false);
                break;
            case SolidAngleType.BH:
                flux = ldCalc.GetFluxZone(60, 80, Std.C90Degree, Std.C270Degree, false);
                break;
            case SolidAngleType.BVH:
                flux = ldCalc.GetFluxZone(80, 90, Std.C90Degree, Std.C270Degree, false);
                break;
            // Uplight bands span all C planes: low from gamma 90 to 100, high from 100 to 180.
            case SolidAngleType.UL:
                flux = ldCalc.GetFluxZone(90, 100, Std.C0Degree, Std.C360Degree, false);
                break;
            case SolidAngleType.UH:
                flux = ldCalc.GetFluxZone(100, 180, Std.C0Degree, Std.C360Degree, false);
                break;

        }

        // Relative data is scaled by total flux over the reference flux. For example, a total
        // twice the reference doubles each zone's flux.
        if (!ld.IsAbsolutePhotometry)
        {
            flux *= ld.TotalFlux / Std.ReferenceFlux;
        }

        return flux;
    }
}
