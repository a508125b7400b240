/*
 * Read-only view of one equipment entry that adds ILCOS and ballast designations, a lamp type and
 * a spectrum to the Eulumdat equipment fields.
 */
using Dial.PhotometrySuite.Core.BaseFormat;

namespace Dial.PhotometrySuite.Core.Public;

public interface IEquipmentImmutable : IEulumdatEquipment
{
    public string IlcosDesignation { get; }
    public string BallastDesignation { get; }
    public string BallastArticleNumber { get; }
    public ElxLampType ElxLampType { get; }
    public ISpectrumImmutable Spectrum { get; }
}
