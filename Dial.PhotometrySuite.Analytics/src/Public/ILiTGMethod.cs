/*
 * Provides zonal and direct luminous fluxes for photometry data; CibseMethod reads the zonal array
 * in pairs.
 */
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface ILiTGMethod
    {
        double[] GetZonalFluxes(IPhotometryData data);

        DirectLuminousFluxes GetDirectLuminousFluxes(IPhotometryData data);
    }
}
