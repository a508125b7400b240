/*
 * Derives a BZ classification string, reporting success through a bool.
 */
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface ICibseMethod
    {
        bool TryGetBZClass(IPhotometryData data, out string classification);
    }
}
