/*
 * Computes emergency lighting distances for each given light point height from a luminaire's
 * photometry. Illuminance is sampled on a 50 m by 50 m grid of 501 by 501 points, with the
 * coordinate system placed at the grid centre at the mounting height. Two optimal rectangles are
 * then searched in that grid: one with the given minimum illuminance and diversity, and one with
 * half the minimum and twice the diversity. The array overload calls the single-height overload
 * once per height. The rectangle sizes are converted from grid steps to metres, rounded to 0.1 m,
 * and made equal in both directions for photometry symmetric about the vertical axis.
 */
namespace Dial.PhotometrySuite.Analytics.LG12;

using System;
using Dial.PhotometrySuite.Analytics.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling;

/// <summary>
/// Ansatz in Anlehnung an den LG-12-Leitfaden
/// </summary>
internal static class AntiPanicDistancesDinEn1838_2019
{
    internal static Public.EmergencyDistances[] Calculate(IPhotometryData photometryData, double[] lightPointHeights, double eMin, double maxDiversity)
    {
        // Results keep the order of the heights, and an empty height array gives an empty result.
        Public.EmergencyDistances[] emergencyDistancesArray = new Public.EmergencyDistances[lightPointHeights.Length];
        for (int i = 0; i < lightPointHeights.Length; i++)
        {
            emergencyDistancesArray[i] = Calculate(photometryData, lightPointHeights[i], eMin, maxDiversity);
        }

        return emergencyDistancesArray;
    }

    internal static Public.EmergencyDistances Calculate(IPhotometryData photometryData, double lightPointHeight, double eMin, double maxDiversity)
    {
        double width = 50; //adjust according to the expected area size - in <x> direction [m]
        double length = 50; //adjust according to the expected area size - in <y> direction [m]
        const int nrOfValuesPerDirection = 501;
        Vector3D origin = new() { X = width / 2, Y = length / 2, Z = lightPointHeight };
        Vector3D e_Z = new(-90, 1, 0);
        Vector3D e_X = new(0, 0, -1);
        ILightDistributionCalculator calc = photometryData.Calculations;
        double intensityFactor = calc.GetIntensityFactor();
        CoordSys3D coordSys = new(origin, e_Z, e_Z % e_X, e_X);
        ICalculationGrid calcGrid = Core.Module.CreateCalculationGrid(width, length, nrOfValuesPerDirection, nrOfValuesPerDirection);
        SharedMethods.CreateIlluminanceGrid(calcGrid, coordSys, calc, intensityFactor);
        // Both tables are built once from the same grid and shared by the two rectangle searches
        // below.
        SparseTable2D sumX = new(calcGrid.Values, nrOfValuesPerDirection, true);
        SparseTable2D sumY = new(calcGrid.Values, nrOfValuesPerDirection, false);
        // Relaxed criteria: for example, eMin 1 lx and diversity 40 become 0.5 lx and 80.
        OptimalRectangle rectangleE = OptimalRectangleFinder.FindOptimalRectangle(calcGrid.Values, nrOfValuesPerDirection, eMin / 2, maxDiversity * 2, sumX, sumY);
        OptimalRectangle rectangleU = OptimalRectangleFinder.FindOptimalRectangle(calcGrid.Values, nrOfValuesPerDirection, eMin, maxDiversity, sumX, sumY);
        // Rectangle sizes are counts of grid steps, so multiplying by the grid spacing gives
        // metres.
        double totalWidthU = rectangleU.Width * calcGrid.DistanceInX;
        double totalLengthU = rectangleU.Height * calcGrid.DistanceInY;
        double totalWidthE = rectangleE.Width * calcGrid.DistanceInX;
        double totalLengthE = rectangleE.Height * calcGrid.DistanceInY;
        //calc distance from luminaire center
        double distanceWidthU = Math.Round(0.5 + (totalWidthU / 2), 1);
        double distanceLengthU = Math.Round(0.5 + (totalLengthU / 2), 1);
        // U distances are half the rectangle plus 0.5 m (6.4 m wide gives 3.7 m), while E
        // distances keep the full rectangle size.
        double distanceWidthE = Math.Round(totalWidthE, 1);
        double distanceLengthE = Math.Round(totalLengthE, 1);
        //adjust for photometries symmetric about the vertical axis
        if (((IEulumdat)photometryData).Symmetry == LdtSymmetry.SymmetricAboutVerticalAxis)
        {
            // The smaller value is used for both directions, so 3.7 m and 4.1 m both become 3.7 m.
            distanceWidthU = Math.Min(distanceWidthU, distanceLengthU);
            distanceLengthU = distanceWidthU;
            distanceWidthE = Math.Min(distanceWidthE, distanceLengthE);
            distanceLengthE = distanceWidthE;
        }

        // The arguments follow the order width E, width U, length U, length E, which differs from
        // the order in which they are computed.
        return new Public.EmergencyDistances(lightPointHeight, distanceWidthE, distanceWidthU, distanceLengthU, distanceLengthE);
    }
}
