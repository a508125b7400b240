using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    /// <summary>
    /// Transverse and longitudinal classification of the luminaire for the lateral placement.
    /// </summary>
    public interface IRoadwayLateralMethod
    {
        /// <summary>
        /// Longitudinal classification. Read it only when the call returns true.
        /// </summary>
        bool GetLrlClassification(IPhotometryData data, out Longitudinal longitudinal);

        /// <summary>
        /// Transverse classification. Read it only when the call returns true.
        /// </summary>
        bool GetTrlClassification(IPhotometryData data, out Transverse transverse);
    }
}
