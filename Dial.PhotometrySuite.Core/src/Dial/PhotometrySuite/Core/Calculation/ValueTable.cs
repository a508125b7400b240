/*
 * Looks up values in a flat two-dimensional table by bilinear interpolation over row-header (x)
 * and column-header (y) values. It also provides one-dimensional linear interpolation for int or
 * double headers given as arguments. The table relies on ascending headers and on the flat layout
 * used by GetValueByIndex.
 */
using System;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Calculation
{
  internal class ValueTable : IValueTable
  {
    private readonly double[] _columnHeaderValues;
    private readonly double[] _rowHeaderValues;
    private readonly double[] _values;

    public ValueTable(double[] values, double[] rowHeader, double[] columnHeader)
    {
      _values = values;
      _rowHeaderValues = rowHeader;
      _columnHeaderValues = columnHeader;
    }

    public double GetValueFromTable(double x, double y)
    {
      // Each search returns the lower cell index, at most length - 2. With headers [0,10,20], x 15
      // gives row 1 and upper row 2.
      int rowIdx = LinearSearch(_rowHeaderValues, x, 0, _rowHeaderValues.Length - 1);
      int columnIdx = LinearSearch(_columnHeaderValues, y, 0, _columnHeaderValues.Length - 1);

      // A header with a single entry makes the search return -1, so both indices become 0 and the
      // zero-width checks in InterpolateImpl take effect.
      int xAboveIndex = rowIdx < 0 ? 0 : rowIdx + 1;
      rowIdx = rowIdx < 0 ? 0 : rowIdx;
      int yAboveIndex = columnIdx < 0 ? 0 : columnIdx + 1;
      columnIdx = columnIdx < 0 ? 0 : columnIdx;

      double x1 = _rowHeaderValues[rowIdx];
      double x2 = _rowHeaderValues[xAboveIndex];
      double y1 = _columnHeaderValues[columnIdx];
      double y2 = _columnHeaderValues[yAboveIndex];

      // Values outside the header range are still computed from the nearest cell, so the weights
      // exceed 0 to 1 and the result is extrapolated.
      double x1y1 = GetValueByIndex(rowIdx, columnIdx);
      double x1y2 = GetValueByIndex(rowIdx, yAboveIndex);
      double x2y1 = GetValueByIndex(xAboveIndex, columnIdx);
      double x2y2 = GetValueByIndex(xAboveIndex, yAboveIndex);

      return InterpolateImpl(x, y, x1, y1, x2, y2, x1y1, x1y2, x2y1, x2y2);
    }

    public double GetValueFromParams(int[] headerValues, double[] values, int count, int headerValue)
    {
      if (values.Length == 1)
      {
        return values[0];
      }

      // An exact match on the last header returns the last value directly, since the search below
      // would find no larger header.
      if (headerValue == headerValues[count - 1])
      {
        return values[count - 1];
      }

      int initialFormatTableIndex = 0;
      for (; initialFormatTableIndex < count; initialFormatTableIndex++)
      {
        if (headerValues[initialFormatTableIndex] > headerValue)
        {
          break;
        }
      }

      // Between neighbouring headers the value is values[i-1] plus the proportional step: headers
      // [0,10,20], values [1,3,5] and header 15 give 3 + 5 * 2 / 10 = 4. The header must lie from
      // the first to the last entry, or an index falls outside the arrays.
      return InterpolateImpl(headerValue - headerValues[initialFormatTableIndex - 1],
        headerValues[initialFormatTableIndex] - headerValues[initialFormatTableIndex - 1],
        values[initialFormatTableIndex] - values[initialFormatTableIndex - 1],
        values[initialFormatTableIndex - 1]
      );
    }

    public double GetColumnHeaderValueByIndex(int index)
    {
      return _columnHeaderValues[index];
    }

    public double GetRowHeaderValueByIndex(int index)
    {
      return _rowHeaderValues[index];
    }

    public double GetValueFromParams(double[] headerValues, double[] values, int count, double headerValue)
    {
      if (values.Length == 1)
      {
        return values[0];
      }

      // The last-header shortcut uses exact double equality, so a value just below it still goes
      // through interpolation.
      if (headerValue.Equals(headerValues[count - 1]))
      {
        return values[count - 1];
      }

      int initialFormatTableIndex = 0;
      for (; initialFormatTableIndex < count; initialFormatTableIndex++)
      {
        if (headerValues[initialFormatTableIndex] > headerValue)
        {
          break;
        }
      }

      return InterpolateImpl(headerValue - headerValues[initialFormatTableIndex - 1],
        headerValues[initialFormatTableIndex] - headerValues[initialFormatTableIndex - 1],
        values[initialFormatTableIndex] - values[initialFormatTableIndex - 1],
        values[initialFormatTableIndex - 1]
      );
    }

    private double GetValueByIndex(int columnIdx, int rowIdx)
    {
      // The first argument gets a row index at every call here, and the row index varies fastest:
      // row r, column c is read at c * row count + r.
      return _values[(rowIdx * _rowHeaderValues.Length) + columnIdx];
    }

    private int LinearSearch(double[] values, double value, int idxBelow, int idxAbove)
    {
      if (idxAbove < idxBelow)
      {
        int temp = idxAbove;
        idxAbove = idxBelow;
        idxBelow = temp;
      }

      --idxAbove;

      // The scan walks down from the second-to-last entry until it finds a header no larger than
      // the value, or reaches idxBelow.
      while (idxAbove > idxBelow && values[idxAbove] > value)
      {
        --idxAbove;
      }

      return idxAbove;
    }

    private static double InterpolateImpl(double x, double x1, double y1, double y2)
    {
      return y2 + (x * y1 / x1);
    }

    private double InterpolateImpl(double x, double y,
      double x1, double y1, double x2, double y2,
      double x1y1, double x1y2, double x2y1, double x2y2)
    {
      double px = 0;
      if ((y2 - y1).IsZero() == false)
      {
        // px is the weight of the lower column: y1 0, y2 10 and y 2.5 give 0.75. It stays 0 when
        // both columns coincide, so only the upper column is used.
        px = (y2 - y) / (y2 - y1);
      }

      double px1 = 0;
      if ((x2 - x1).IsZero() == false)
      {
        px1 = (x2 - x) / (x2 - x1);
      }

      double x1y = (px * x1y1) + ((1 - px) * x1y2);
      double x2y = (px * x2y1) + ((1 - px) * x2y2);
      // The two column blends are then mixed by the row weight px1 in the same way.
      return (px1 * x1y) + ((1 - px1) * x2y);
    }
  }
}
