/*
 * Try-pattern lookup: the returned bool reports success, and the class comes back through the out
 * string.
 */
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IUteMethod
    {
        bool TryGetUTEClass(IPhotometryData data, out string classification);
    }
}
