/*
 * Builds an xCount by yCount grid of evenly spaced points from 0 to xLength and 0 to yLength, with
 * a parallel Values array. Both arrays are row-major, so column x, row y sits at y * XCount + x.
 * The copy constructor clones Values but shares Points. Rotate90Degrees returns a new grid with
 * the axes swapped and each value moved to its rotated cell.
 */
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.BaseFormat
{
  internal class CalculationGrid : ICalculationGrid
  {
    public CalculationGrid(double xLength, double yLength, int xCount, int yCount)
    {
      XCount = xCount;
      YCount = yCount;
      XLength = xLength;
      YLength = yLength;

      // Spacing divides by the number of gaps, not points: xLength 10 with xCount 5 gives 2.5, so
      // X runs 0, 2.5, 5, 7.5, 10.
      DistanceInX = xLength / (xCount - 1);
      DistanceInY = yLength / (yCount - 1);

      Values = new double[xCount * yCount];
      Points = new Vector3D[xCount * yCount];
      for (int y = 0; y < yCount; y++)
      {
        for (int x = 0; x < xCount; x++)
        {
          Points[(y * xCount) + x].X = x * DistanceInX;
          Points[(y * xCount) + x].Y = y * DistanceInY;
        }
      }
    }

    public CalculationGrid(CalculationGrid calculationGrid)
    {
      XCount = calculationGrid.XCount;
      YCount = calculationGrid.YCount;
      XLength = calculationGrid.XLength;
      YLength = calculationGrid.YLength;

      DistanceInX = calculationGrid.DistanceInX;
      DistanceInY = calculationGrid.DistanceInY;

      Values = (double[])calculationGrid.Values.Clone();
      // Points is the source's array object, so a point changed through either grid shows in both.
      Points = calculationGrid.Points;
    }

    public int XCount { get; }

    public int YCount { get; }

    public double XLength { get; }

    public double YLength { get; }

    public double DistanceInX { get; }

    public double DistanceInY { get; }

    public Vector3D[] Points { get; private set; }

    public double[] Values { get; }

    public ICalculationGrid DeepCopy()
    {
      return new CalculationGrid(this);
    }

    public ICalculationGrid Rotate90Degrees()
    {
      var grid = new CalculationGrid(YLength, XLength, YCount, XCount);
      for (int y = 0; y < YCount; y++)
      {
        for (int x = 0; x < XCount; x++)
        {
          // Column x, row y moves to column (new XCount - 1 - y), row x. In a 3 by 2 grid, old
          // (0,0) lands at new (1,0) and old (2,1) at new (0,2).
          int newX = (grid.XCount - 1) - y;
          int newY = x;
          grid.Values[(newY * grid.XCount) + newX] = Values[(y * XCount) + x];
        }
      }

      return grid;
    }
  }
}
