/*
 * Derives a DIN classification string, reporting success through a bool.
 */
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IDinMethod
    {
        bool TryGetDINClass(IPhotometryData data, out string classification);
    }
}
