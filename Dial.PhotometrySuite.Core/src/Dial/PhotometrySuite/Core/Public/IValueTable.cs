/*
 * Lookup in a two-dimensional table by an x and y value, lookups in caller-supplied header and
 * value arrays, and header values by index.
 */
namespace Dial.PhotometrySuite.Core.Public;

public interface IValueTable
{
    public double GetValueFromTable(double x, double y);
    public double GetValueFromParams(double[] headerValues, double[] values, int count, double headerValue);
    public double GetValueFromParams(int[] headerValues, double[] values, int count, int headerValue);
    public double GetColumnHeaderValueByIndex(int index);
    public double GetRowHeaderValueByIndex(int index);
}
