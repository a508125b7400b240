/*
 * Classifies an outdoor luminaire into a NEMA beam type. It measures the field angle of the first
 * Leos entry's light distribution, in the C-plane holding its peak intensity, and maps that angle
 * onto fixed ranges.
 */
using System.Linq;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.NEMA;

internal class NemaMethod : INemaMethod
{
    public bool TryGetOutdoorNEMAClassification(IPhotometryData data, out OutdoorLuminaireClassificationNEMA classification)
    {
        // The out value is set first so both false returns leave it Undefined.
        classification = OutdoorLuminaireClassificationNEMA.Undefined;
        if (data == null)
        {
            return false;
        }

        // First throws if Leos is empty.
        var ld = (ILightDistributionCalculator)data.ReadModel.Leos.First().Photometry.LightDistribution;

        double fa = 0;
        // Only the C-plane of maximum intensity is measured; other planes do not affect the
        // result.
        var c = ld.GetCgOfMaxIntensity().C;
        if (!ld.TryGetFieldAngleForCPlane(c, out fa, LdcType.ImitateGoniometer))
        {
            return false;
        }

        // Each upper bound is inclusive, so 18 gives BeamType1 and 18.5 gives BeamType2. Angles
        // below 10 match no range and return true with Undefined.
        if (fa >= 10 && fa <= 18)
        {
            classification = OutdoorLuminaireClassificationNEMA.BeamType1;
            
        }

        if (fa > 18 && fa <= 29)
        {
            classification = OutdoorLuminaireClassificationNEMA.BeamType2;
            
        }

        if (fa > 29 && fa <= 46)
        {
            classification = OutdoorLuminaireClassificationNEMA.BeamType3;

        }

        if (fa > 46 && fa <= 70)
        {
            classification = OutdoorLuminaireClassificationNEMA.BeamType4;
            
        }

        if (fa > 70 && fa <= 100)
        {
            classification = OutdoorLuminaireClassificationNEMA.BeamType5;

        }

        if (fa > 100 && fa <= 130)
        {
            classification = OutdoorLuminaireClassificationNEMA.BeamType6;

        }

        if (fa > 130)
        {
            classification = OutdoorLuminaireClassificationNEMA.BeamType7;
        }

        return true;
    }
}
