/*
 * Collects CIE results for a luminaire: a class string through the Try pattern, a luminaire class,
 * flux codes, flux arrays and CieFluxes, the last taken from photometry data or a light
 * distribution, optionally as relative values.
 */
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface ICieMethod
    {
        bool TryGetCIEClass(IPhotometryData data, out string classification);

        LuminaireClass GetCIELuminaireClass(IPhotometryData data);

        FluxCode GetFluxCode(IPhotometryData data, double flux = 0.0);

        double[] GetCIELuminousFluxesForUTE(IPhotometryData data);

        double[] GetCIENormalizedLuminousFluxes(IPhotometryData data);

        CieFluxes GetCieFluxes(IPhotometryData data, bool asRelativeValues = false);

        CieFluxes GetCieFluxes(ILightDistribution ld, bool asRelativeValues = false);
    }
}
