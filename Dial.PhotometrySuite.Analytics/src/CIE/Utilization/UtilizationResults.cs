using System;
using System.Diagnostics;

using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    /// <summary>
    /// Read-only snapshot of one luminaire layout and its new and maintained illuminance.
    /// </summary>
    internal class UtilizationGridResult : IUtilizationGridResult
    {
        public UtilizationGridResult(IFieldArrangement arrangement, IlluminanceResultPair results)
        {
            Arrangement = arrangement;
            IlluminanceNewValue = results.NewValue;
            IlluminanceMaintenanceValue = results.MaintenanceValue;
        }

        public IFieldArrangement Arrangement { get; }
        public double IlluminanceNewValue { get; }
        public double IlluminanceMaintenanceValue { get; }

        public override string ToString()
        {
            var ar = Arrangement;
            // Spacing is the extent divided by the luminaire count, e.g. 12 m with 4 luminaires
            // gives 3.00. A zero count divides by zero in double arithmetic and does not throw.
            var distanceWidth = ar.ArrangementWidth / ar.LuminaireCountInWidth;
            var distanceLength = ar.ArrangementLength / ar.LuminaireCountInLength;

            // Length comes before width in both the count part and the spacing part.
            return $"#{ar.LuminaireCount} ({ar.LuminaireCountInLength}x{ar.LuminaireCountInWidth}) > {IlluminanceMaintenanceValue:F0} lx > Distance: [{distanceLength:F2} {distanceWidth:F2}]";
        }
    }


    /// <summary>
    /// Luminaire colection hélper class
    /// </summary>
    [DebuggerDisplay("PHI {" + nameof(TotalLuminousFlux) + "}[lm], S {" + nameof(Height) + "}[m], MF {" + nameof(MaintenanceFactor) + "}")]
    internal class UtilizationLeo
    {
        /// <summary>
        /// Create new instance (via light distribution)
        /// </summary>
        /// <param name="maintenance">Maintenance factor</param>
        /// <param name="totalFlux">Total luminous flux [lm]</param>
        /// <param name="height">Luminaire height [m]</param>
        /// <param name="ld">Light distribution object</param>
        public UtilizationLeo(
            double maintenance,
            double totalFlux,
            double height,
            ILightDistribution ld)
        {
            // All properties must be assigned before CalculateStandardFluxes, which reads
            // LightDistribution, TotalLuminousFlux and MaintenanceFactor.
            Height = height;
            LightDistribution = ld;
            MaintenanceFactor = maintenance;
            TotalLuminousFlux = totalFlux;

            CalculateStandardFluxes();
        }


        /// <summary>
        /// Create new instance (via flux code leo)
        /// </summary>
        /// <param name="maintenance"></param>
        /// <param name="height"></param>
        /// <param name="fcLeo"></param>
        public UtilizationLeo(
            double maintenance,
            double height,
            FluxCodeLeo fcLeo)
        {
            Height = height;
            // This path has no light distribution. The flux sets come from the flux code instead
            // of from CalculateStandardFluxes, which would throw on null.
            LightDistribution = null;
            MaintenanceFactor = maintenance;
            TotalLuminousFlux = fcLeo.Flux;
            FluxCodeLeo = fcLeo;

            // The new flux set uses a factor of 1.0 and the second set uses the maintenance
            // factor. Both are built from the same flux code and total flux.
            FluxesNew = CieFluxes.GetFromFluxCode(fcLeo.FluxCode, TotalLuminousFlux, 1.0);
            FluxesMultipliedWithMf = CieFluxes.GetFromFluxCode(fcLeo.FluxCode, TotalLuminousFlux, maintenance);
        }


        /// <summary>
        /// Luminaire suspension height
        /// </summary>
        public double Height { get; set; }


        /// <summary>
        /// Maintenance factor
        /// </summary>
        public double MaintenanceFactor { get; }


        /// <summary>
        /// Total luminous flux [lm]
        /// </summary>
        public double TotalLuminousFlux { get; }


        /// <summary>
        /// Standarized CIE flux set for New Lamp Lighting LOR
        /// </summary>
        public CieFluxes FluxesNew { get; private set; }


        /// <summary>
        /// Standarized CIE flux set wt. maintenance factor multiplier
        /// </summary>
        public CieFluxes FluxesMultipliedWithMf { get; private set; }


        /// <summary>
        /// Luminaire flux code
        /// </summary>
        public FluxCodeLeo? FluxCodeLeo { get; }


        /// <summary>
        /// Light distribution data
        /// </summary>
        public ILightDistribution LightDistribution { get; }


        /// <summary>
        /// Scales the CIE flux set, which is given per reference flux, to the actual luminaire
        /// flux. It builds both the new set and the maintenance-reduced set.
        /// </summary>
        private void CalculateStandardFluxes()
        {
            if (LightDistribution == null) { throw new ArgumentNullException(nameof(LightDistribution)); }

            var ldCal = Core.Module.CreateLightDistribution(LightDistribution);
            var fc = Module.CreateCieCalculator().GetCieFluxes(ldCal, true);

            // flMf differs from fl only by MaintenanceFactor, e.g. MF 0.8 makes every maintained
            // flux 0.8 of the new one.
            var flMf = TotalLuminousFlux * MaintenanceFactor / Core.MathFunctions.Std.ReferenceFlux;
            FluxesMultipliedWithMf = new CieFluxes
            {
                Fc = fc.Fc * flMf,
                Fc1 = fc.Fc1 * flMf,
                Fc2 = fc.Fc2 * flMf,
                Fc3 = fc.Fc3 * flMf,
                Fc4 = fc.Fc4 * flMf
            };

            var fl = TotalLuminousFlux / Core.MathFunctions.Std.ReferenceFlux;
            FluxesNew = new CieFluxes
            {
                Fc = fc.Fc * fl,
                Fc1 = fc.Fc1 * fl,
                Fc2 = fc.Fc2 * fl,
                Fc3 = fc.Fc3 * fl,
                Fc4 = fc.Fc4 * fl
            };
        }
    }
}
