/*
 * One LMF table row: an Interval key and its column values, which GetLmf interpolates between.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

public struct LmfTableRow
{
    public LmfTableRow(double interval, double[] values)
    {
        Values = values;
        Interval = interval;
    }

    public double Interval { get; }
    public double[] Values { get; }

    public override string ToString() => $"{Interval} {Values}";
}
