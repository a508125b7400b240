namespace Dial.PhotometrySuite.Analytics.UTE;

using CIE;
using Core.MathFunctions;
using Public;
using Core.Public;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>
///     Calculates the <see cref="IUteMethod"/> from <see cref="IPhotometryData"/>
/// </summary>
class UteMethod : IUteMethod
{
    /// <summary>
    /// Class index 0..9 maps to notation letters 'A'..'J', because GetUteNotation adds 64 to the
    /// 1-based class.
    /// </summary>
    private const int ClassCount = 10; // classe 0..9
    /// <summary>
    /// Index 0 is the top class. Its upper bound is open, so any flux above it still matches.
    /// </summary>
    private const int MaxClassIdx = 0;
    /// <summary>
    /// Index 9 is the bottom class. Any non-zero flux below its lower bound still matches.
    /// </summary>
    private const int MinClassIdx = ClassCount-1;
    /// <summary>
    /// The accumulated F1+F2+F3 value is capped at this level before the F1F2F3 lookup.
    /// </summary>
    private const double MaxRelativeLuminousFlux = 1000.0;

    private readonly CultureInfo _culture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Each row holds {upper, lower} bounds for one class, on the same 0..1000 scale as the UTE
    /// fluxes.
    /// </summary>
    private double[,] RangeForF1 { get; } =
    {
        {970.0, 830.0}, {837.0, 697.0}, {703.0, 563.0}, {603.0, 463.0}, {503.0, 363.0},
        {470.0, 330.0}, {437.0, 297.0}, {403.0, 263.0}, {337.0, 197.0}, {303.0, 163.0},
    };

    private double[,] RangeForF1F2 { get; } =
    {
        {1000.0, 897.0}, {1000.0, 863.0}, {970.0, 830.0}, {903.0, 763.0}, {837.0, 697.0},
        {937.0, 797.0}, {737.0, 597.0}, {670.0, 530.0}, {737.0, 597.0}, {570.0, 430.0},
    };

    private double[,] RangeForF1F2F3 { get; } =
    {
        {1000.0, 930.0}, {1000.0, 930.0}, {1000.0, 897.0}, {1000.0, 897.0}, {1000.0, 897.0},
        {1000.0, 930.0}, {970.0, 830.0}, {903.0, 763.0}, {1000.0, 863.0}, {803.0, 663.0},
    };

    /// <inheritdoc />
    public bool TryGetUTEClass(IPhotometryData data, out string classification)
    {
        // "-" is the result whenever the method returns false.
        classification = "-";
        if (!ValidateData(data))
            return false;
        var ldc = GetLightDistributionCalculator(data);
        var below = ldc.IntegratedFluxes.NormalizedBelow / Std.ReferenceFlux;
        var above = ldc.IntegratedFluxes.NormalizedAbove / Std.ReferenceFlux;
        // If the downward flux is practically zero, the luminaire is classed as indirect only. The
        // result is for example "0.85T".
        if (below.IsZero(0.01))
        {
            classification = GetUteNotationForIndirectOnly(above);
            return true;
        }

        // Read UTE flux from the data according specification 
        // F1, F2, F3 if available otherwise it is empty
        var uteFluxes = GetUteFluxes(data);

        // classvector 1 
        var vector1 = GetClassVector(uteFluxes[0]);
        // If only one vector available go on to notation
        if (vector1.Count == 1)
        {
            // A single matching class settles the classification without looking at F2 or F3.
            classification = GetUteNotation(vector1.Count, vector1[0], ldc.IntegratedFluxes.NormalizedAbove, below, above);
            return true;
        }

        var computeDifference = true;
        // It seams there are contradictions to the given appendix 
        // step 3 should be done if F1 and F2 exists
        // stp 4 should be done if F1, F2 and F3 exists
        // It seams availability of F1 defines the values to add to flux
        // so we should only distinguish between F1, F1F2, F1F2F3
        // stp 2
        var seqVectorCount = vector1.Count;
        // If no class matched F1, all ten classes are tried in step 3. The index then comes from
        // the loop counter and not from vector1.
        if (seqVectorCount == 0)
        {
            seqVectorCount = ClassCount;
            computeDifference = false;
        }

        var flux = uteFluxes[0];
        flux += uteFluxes[1];
        // stp 3
        // Valid ranges for flux 'F1+F2'
        var vector2 = new List<int>();
        for (int k = 0; k < seqVectorCount; k++)
        {
            // vector1 holds 1-based classes, so 1 is subtracted to index the table.
            var classIdx = computeDifference ? vector1[k] - 1 : k;
            if (IsValueInRange(flux, classIdx, RangeForF1F2))
                vector2.Add(classIdx + 1);
        }

        // stp 4
        switch (vector2.Count)
        {
            // special if F1 has entries but F1+F2 not
            case 0 when vector1.Any():
                classification = GetUteNotation(vector1.Count, vector1[0], ldc.IntegratedFluxes.NormalizedAbove, below, above);
                return true;
            case 1:
                // Only one F1-F2 entry
                vector1 = vector2;
                break;
            default:
                // More than one F1-F2 entry
                // Take F3 into account
                flux += uteFluxes[2];
                // The cap keeps the open upper bound of class index 0 reachable.
                if (flux > MaxRelativeLuminousFlux)
                    flux = MaxRelativeLuminousFlux;

                vector1.Clear();
                foreach (var f in vector2)
                {
                    if (IsValueInRange(flux, f - 1, RangeForF1F2F3))
                        vector1.Add(f);
                }

                // If F3 rules out every candidate, the first F1+F2 class is kept.
                if (vector1.Count == 0 && vector2.Count != 0)
                {
                    // We found only the F1-F2 entries beforehand
                    vector1.Add(vector2[0]);
                }

                break;
        }

        // This is reached when neither F1 nor F1+F2 matched any class.
        if (vector1.Count == 0)
        {
            return false;
        }

        classification = GetUteNotation(vector1.Count, vector1[0], ldc.IntegratedFluxes.NormalizedAbove, below, above);

        return true;
    }

    protected virtual double[] GetUteFluxes(IPhotometryData data)
    {
        return Module.CreateCieCalculator().GetCIELuminousFluxesForUTE(data);
    }

    protected virtual ILightDistributionCalculator GetLightDistributionCalculator(IPhotometryData data)
    {
        return (ILightDistributionCalculator) data.ReadModel.Leos[0].Photometry.LightDistribution;
    }

    private static bool ValidateData(IPhotometryData data)
    {
        if (data == null)
            return false;
        // Zero total flux cannot be normalised, so it counts as invalid.
        if (data.Calculations.IntegratedFluxes.Sum.IsZero())
            return false;
        return true;
    }

    private List<int> GetClassVector(double uteFlux)
    {
        var vector = new List<int>();
        for (var k = 0; k < ClassCount; k++)
        {
            if (IsValueInRange(uteFlux, k, RangeForF1))
                vector.Add(k + 1);
        }

        return vector;
    }

    private bool IsValueInRange(double flux, int classIdx, double[,] valueRange)
    {
        if (valueRange == null)
            throw new ArgumentNullException(nameof(valueRange));
        if (classIdx< MaxClassIdx || classIdx > MinClassIdx)
            throw new ArgumentOutOfRangeException(nameof(classIdx));        
        // Both bounds are inclusive.
        var exists = flux <= valueRange[classIdx, 0] && flux >= valueRange[classIdx, 1];
        // Last value '–' is indicated as value between 1..3
        // First value '+' is indicated as value greater '-'
        if ((classIdx == MinClassIdx) && (flux < valueRange[classIdx, 1] && !flux.IsZero()))
            return true;
        if ((classIdx == MaxClassIdx) && (flux > valueRange[classIdx, 0]))
            return true;
        return exists;
    }

    private string GetUteNotationForIndirectOnly(double indirectEffectiveness)
    {
        return string.Format(_culture, "{0:F2}T", indirectEffectiveness);
    }

    private string GetUteNotation(int vectorCount, int vectorItem, double aboveFlux, double directEffectiveness, double indirectEffectiveness)
    {
        if (vectorCount == 0)
            return "";

        var notation = new StringBuilder();
        notation.Append(string.Format(_culture, "{0:F2}", directEffectiveness));
        // The 1-based class is turned into a letter. 1 gives 'A', and 10 gives 'J'.
        notation.Append(Convert.ToChar(vectorItem + 64));
        // is upwards flux
        if (aboveFlux > 0.0)
            notation.Append(string.Format(_culture, "+{0:F2}T", indirectEffectiveness));
        return notation.ToString();
    }
}
