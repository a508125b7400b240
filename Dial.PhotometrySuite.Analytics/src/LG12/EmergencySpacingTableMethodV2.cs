/*
 * Exposes the EN 1838 emergency distance calculations as a stateless public facade: each method
 * passes its arguments unchanged to the matching static calculator and returns its array of
 * distances for the given light point heights.
 */
namespace Dial.PhotometrySuite.Analytics.LG12
{
    using System.Diagnostics.Contracts;
    using Dial.PhotometrySuite.Core.Public;
    using Dial.PhotometrySuite.Core;
    using Dial.PhotometrySuite.Analytics.Public;
    using Dial.PhotometrySuite.Core.MathFunctions;

    public sealed class EmergencySpacingTableMethodV2 : IEmergencySpacingTableMethodV2
    {
        public EmergencyDistances[] CalculateEmergencyDistancesDinEn1838_2019(
            IPhotometryData photometryData,
            double[] lightPointHeights, 
            double eminCenterLine,
            double eminHalfWidth,
            double maxDiversity,
            double escapeRouteWidth)
        {
            //
            // EN 1838:2019
            //
            return EscapeRouteDistancesDinEn1838_2019.Calculate(
                photometryData, 
                lightPointHeights, 
                eminCenterLine, 
                eminHalfWidth,
                maxDiversity, 
                escapeRouteWidth );
        }

        /// <summary>
        /// Anti-panic areas take one minimum illuminance and no route width, unlike the
        /// escape-route variants.
        /// </summary>
        public EmergencyDistances[] CalculateAntiPanicDistancesDinEn1838(
            IPhotometryData photometryData,
            double[] lightPointHeights, 
            double eMin,
            double maxDiversity)
        {
            //
            // EN 1838:2019
            //
            return AntiPanicDistancesDinEn1838_2019.Calculate(
                photometryData,
                lightPointHeights, 
                eMin,
                maxDiversity);
        }

        /// <summary>
        /// The 2025 escape-route variant takes a single eMin where the 2019 one takes separate
        /// centre-line and half-width minimums.
        /// </summary>
        public EmergencyDistances[] CalculateEmergencyDistancesDinEn1838_2025(
            IPhotometryData photometryData,
            double[] lightPointHeights,
            double eMin,
            double maxDiversity,
            double escapeRouteWidth)
        {
            return EscapeRouteDistancesDinEn1838_2025.Calculate(
                photometryData,
                lightPointHeights,
                eMin,
                maxDiversity,
                escapeRouteWidth);
        }
    }
}
