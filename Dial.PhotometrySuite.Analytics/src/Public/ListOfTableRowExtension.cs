namespace Dial.PhotometrySuite.Analytics.Public;

using System;
using System.Collections.Generic;

public static class ListOfTableRowExtension
{
    /// <summary>
    /// The rows must be sorted by Interval in ascending order. A value below the first interval is
    /// extrapolated from the first two rows.
    /// </summary>
    public static double GetLmf(this List<LmfTableRow> table, DoublePositive value, int idx)
    {
        // The LMF tables found in tasks have to be evaluated 
        // at least for two dimensions
        if (table == null)
            throw new Exception("No matching entry found.");

        // If only one entry, maintenance did not depend on
        // dimension
        if (table.Count == 1)
            return table[0].Values[idx];

        double x1;
        double x2;
        double y1;
        double y2;

        // Find interval
        var lastIdx = table.FindLastIndex((e) => e.Interval <= value);

        // If no element is found smaller than value 
        // choose the first element as interval start
        if (lastIdx < 0)
            lastIdx = 0;

        // Past the last row, the line from the first row to the last row is extended. With rows at
        // 1→0.9 and 3→0.7, the value 4 gives 0.6.
        if(lastIdx == table.Count - 1)
        {
            x1 = table[0].Interval;
            y1 = table[0].Values[idx];
            x2 = table[lastIdx].Interval;
            y2 = table[lastIdx].Values[idx];
        }
        else
        {
            x1 = table[lastIdx].Interval;
            y1 = table[lastIdx].Values[idx];
            x2 = table[lastIdx + 1].Interval;
            y2 = table[lastIdx + 1].Values[idx];
        }

        return Interpolate(value, x1, x2, y1, y2);
    }

    private static double Interpolate(DoublePositive value, double x1, double x2, double y1, double y2)
    {
        // Equal intervals divide by zero here.
        var k = (y2 - y1) / (x2 - x1);
        var m = y1 - k * x1;
        var y = k * (double)value + m;

        // Extrapolation is clamped so the LMF never drops below 0.
        return Math.Max(y, 0);
    }
}
