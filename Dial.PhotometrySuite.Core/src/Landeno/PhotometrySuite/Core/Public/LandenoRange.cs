/*
 * Holds an immutable Start and End pair, stored as given with no ordering check; ToString prints
 * both with two decimals, e.g. "1.00 ... 2.50".
 */
using System.Globalization;

namespace Dial.PhotometrySuite.Core.Public;

public struct DialRange
{
    public DialRange(double start, double end)
    {
        this.Start = start;
        this.End = end;
    }

    public double Start { get; }
    public double End { get; }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "{0:f2} ... {1:f2}", this.Start, this.End);
    }
}
