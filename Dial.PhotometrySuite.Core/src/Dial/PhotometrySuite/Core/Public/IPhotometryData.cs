/*
 * Entry point over one photometry record: the Eulumdat fields plus a message handler, separate
 * read and change models of the luminaire, spectral and distribution calculators, and a
 * relative-to-absolute conversion.
 */
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.Public;

public interface IPhotometryData : IEulumdat
{
    public IMessageHandler MsgHandler { get; }
    public ILuminaireMutable ChangeModel { get; }
    public ILuminaireImmutable ReadModel { get; }
    public ISpectralCalculatorCIE15 Cie15SpectralCalculations { get; }
    public ISpectralCalculatorTM30 Tm30SpectralCalculations { get; }
    public ILightDistributionCalculator Calculations { get; }
    public IChangeableLightDistribution ChangeLightDistribution { get; }
    public void ConvertFromRelativeToAbsolute();
}
