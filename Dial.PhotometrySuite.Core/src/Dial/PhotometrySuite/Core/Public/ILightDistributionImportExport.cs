/*
 * Import and export hooks over a distribution held as half-planes, including lower-hemisphere
 * padding; both lower-hemisphere methods take the iterator by ref, so they can move the caller's
 * position.
 */
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.Public;

public interface ILightDistributionImportExport : IMessageable
{
    public List<Halfplane> Halfplanes { get; }
    public bool IgnoreLowerHemisphere { get; }
    public int AddedGAnglesForLowerHemisphere { get; }

    public void SortHalfplanes();
    public void SetGAngles(double[] angles);
    public void SetSymmetry(LdtSymmetry symmetry);
    public void AddGAnglesForLowerHemisphere(ref int iterator);
    public void SetIntensitiesToZeroForLowerHemisphere(ref int iterator);
}
