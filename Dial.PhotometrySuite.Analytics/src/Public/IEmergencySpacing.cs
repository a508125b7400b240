/*
 * Declares two emergency lighting spacing calculators. The first holds state: photometry is added
 * beforehand, and each call then computes a table entry, escape route distance or anti-panic
 * distances for one light point height, some of them at one C angle.
 */
using Dial.PhotometrySuite.Core.Public;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IEmergencySpacingTableMethod
    {
        SpacingTableInputParams InputParams { get; }

        void AddPhotometryData(IPhotometryData photometryData);

        void AddPhotometryData(IList<IPhotometryData> photometryDataList);

        SpacingTableEntry CalculateEntry(double lightPointHeight);

        SpacingEscapeRoute CalculateDistance(double lightPointHeight, double cAngleInDeg);

        SpacingAntiPanic CalculateAntiPanicDistances(double lightPointHeight, double cAngleInDeg);

        SpacingAntiPanic CalculateAntiPanicDistancesAlternativeLuminaireLuminaireDistances(double lightPointHeight);
    }

    /// <summary>
    /// The second takes everything per call, including a list of light point heights and the
    /// limits, and returns an EmergencyDistances array, with separate methods for the DIN EN 1838
    /// editions named.
    /// </summary>
    public interface IEmergencySpacingTableMethodV2
    {
        EmergencyDistances[] CalculateEmergencyDistancesDinEn1838_2019(IPhotometryData photometryData, double[] lightPointHeights, double eminCenterLine, double eminHalfWidth, double maxDiversity, double escapeRouteWidth);

        EmergencyDistances[] CalculateAntiPanicDistancesDinEn1838(IPhotometryData photometryData, double[] lightPointHeights, double eminCoreArea, double maxDiversity);

        EmergencyDistances[] CalculateEmergencyDistancesDinEn1838_2025(IPhotometryData photometryData, double[] lightPointHeights, double eminEmergencyRoute, double maxDiversity, double escapeRouteWidth);
    }
}
