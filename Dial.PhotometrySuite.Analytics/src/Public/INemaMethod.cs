using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    /// <summary>
    /// Classification of outdoor luminaires based on NEMA Standards Publication LE 5c-2017
    /// "Classification of the Optical Distribution of Outdoor Luminaires".
    /// </summary>
    public interface INemaMethod
    {
        /// <summary>
        /// Checks the data for an outdoor type luminaire classification and outputs it as NEMA_1, NEMA_2 or NEMA_3.
        /// </summary>
        bool TryGetOutdoorNEMAClassification(IPhotometryData data, out OutdoorLuminaireClassificationNEMA classification);
    }
}
