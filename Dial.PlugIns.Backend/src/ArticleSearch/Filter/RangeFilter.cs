/*
 * Tests one int or double value against an optional inclusive range in which either bound may be
 * missing. Each instance keeps only the range type given to its constructor. The other field stays
 * null, so the overload for the other type accepts every value. LampPowerFilter, TotalFluxFilter
 * and TotalPowerFilter each create a new instance per check and call the overload that fits the
 * property's type.
 */
using Dial.PlugIns.Models.Filter;
using Range = Dial.PlugIns.Models.Filter.Range;

namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

internal class RangeFilter
{
    private readonly Range _selectedRangeInt;
    private readonly Range<double> _selectedRangeDouble;

    public RangeFilter(Range selectedRange)
    {
        _selectedRangeInt = selectedRange;
    }

    public RangeFilter(Range<double> selectedRange)
    {
        _selectedRangeDouble = selectedRange;
    }

    public bool IsMatch(int value)
    {
        // Both bounds set to exactly 0 means no range was chosen. A null bound never equals 0
        // here, so Min 0 with Max null still filters.
        if (_selectedRangeInt is null || (_selectedRangeInt.Min == 0 && _selectedRangeInt.Max == 0))
        {
            return true;
        }

        // Example: Min 10 with Max null accepts 10 and 25 but rejects 9. Min null with Max 5
        // accepts only values up to 5.
        switch (_selectedRangeInt.Min)
        {
            case not null when _selectedRangeInt.Max is not null:
                return value >= _selectedRangeInt.Min && value <= _selectedRangeInt.Max;
            case not null when _selectedRangeInt.Max is null:
                return value >= _selectedRangeInt.Min;
            default:
                {
                    if (_selectedRangeInt.Min is null && _selectedRangeInt.Max is not null)
                    {
                        return value <= _selectedRangeInt.Max;
                    }

                    break;
                }
        }

        // This is reached only when both bounds are null, so the value passes.
        return true;
    }

    public bool IsMatch(double value)
    {
        if (_selectedRangeDouble is null
            || (CompareDouble(_selectedRangeDouble.Min, 0) && CompareDouble(_selectedRangeDouble.Max, 0)))
        {
            return true;
        }

        switch (_selectedRangeDouble.Min)
        {
            case not null when _selectedRangeDouble.Max is not null:
                return value >= _selectedRangeDouble.Min && value <= _selectedRangeDouble.Max;
            case not null when _selectedRangeDouble.Max is null:
                return value >= _selectedRangeDouble.Min;
            default:
                {
                    if (_selectedRangeDouble.Min is null && _selectedRangeDouble.Max is not null)
                    {
                        return value <= _selectedRangeDouble.Max;
                    }

                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// Two values count as equal only when both are present and equal, so Min null with Max 0 is
    /// not treated as unset.
    /// </summary>
    private static bool CompareDouble(double? a, double? b)
    {
        return a.HasValue && b.HasValue && Equals(a, b);
    }
}
