using System.Globalization;

namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// The number of decimals a table cell shows, used as the composite format of string.Format (its
/// string form is "{0:F<Count>}"). With AutomatedDigitsCalculationActivated the count follows each
/// value through CalculateDigits.
/// </summary>
public class DigitsFormat
{
    /// <summary>
    /// Significant digits that CalculateDigits keeps.
    /// </summary>
    private const int SignificantDigits = 3;

    public DigitsFormat()
    {
    }

    public DigitsFormat(int count, bool automatedDigitsCalculationActivated = false)
    {
        Count = count;
        AutomatedDigitsCalculationActivated = automatedDigitsCalculationActivated;
    }

    public DigitsFormat(DigitsFormat other) : this(other.Count, other.AutomatedDigitsCalculationActivated)
    {
    }

    public int Count { get; set; }

    public bool AutomatedDigitsCalculationActivated { get; set; }

    /// <summary>
    /// Sets Count so that the value shows three significant digits, and no decimals from 100 on:
    /// 0.01234 gives 4 (0.0123), 1.234 gives 2, 12.34 gives 1 and 1234 gives 0. Zero gives 0.
    /// </summary>
    public void CalculateDigits(double value)
    {
        var magnitude = Math.Abs(value);
        if (magnitude == 0 || double.IsNaN(magnitude) || double.IsInfinity(magnitude))
        {
            Count = 0;
            return;
        }

        var integerDigits = (int)Math.Floor(Math.Log10(magnitude)) + 1;
        Count = Math.Max(0, SignificantDigits - integerDigits);
    }

    public override string ToString() => "{0:F" + Count.ToString(CultureInfo.InvariantCulture) + "}";

    public static implicit operator string(DigitsFormat digits) => digits.ToString();
}
