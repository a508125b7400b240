/*
 * Declares BUG rating output, produced by TryGetTable for one photometry set: the rating text,
 * cutoff type, transverse and longitudinal classes, and per-solid-angle results.
 */
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IBUGRatingTableResult
    {
        string BUGRating { get; }

        CutoffType CutoffType { get; }

        Transverse Transverse { get; }

        Longitudinal Longitudinal { get; }

        System.Collections.Generic.IList<SolidAngleResult> SolidAngleResults { get; }
    }

    public interface IBugRatingMethod
    {
        bool TryGetTable(IPhotometryData data, out IBUGRatingTableResult tableResult);
    }
}
