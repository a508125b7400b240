/*
 * Derives a code string from photometry data, reporting success through a bool.
 */
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface ICenCodeMethod
    {
        bool TryGetCode(IPhotometryData data, out string code);
    }
}
