/*
 * Describes a product placed at a 3D point, with an axis-aligned bounding box centred on that
 * point whose extents are computed once in the constructor. Equality uses only Index and Position,
 * and Intersects tests box overlap on all three axes.
 */
using System;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Core.Calculation
{
  /// <summary>
  /// Prototypical stuct for a product position.
  /// </summary>
  public readonly struct ProductPosition : IEquatable<ProductPosition>
  {

    public ProductPosition(Point3D p, int index, double boundingBoxLength, double boundingBoxWidth, double boundingBoxHeight)
    {
      Position = p;
      Index = index;

      // Length spans X, width spans Y and height spans Z, each split evenly around the centre: X
      // 10 with length 4 gives MinX 8 and MaxX 12.
      MinX = p.X - boundingBoxLength / 2;
      MinY = p.Y - boundingBoxWidth / 2;
      MinZ = p.Z - boundingBoxHeight / 2;

      MaxX = p.X + boundingBoxLength / 2;
      MaxY = p.Y + boundingBoxWidth / 2;
      MaxZ = p.Z + boundingBoxHeight / 2;

      BoundingBoxLength = boundingBoxLength;
      BoundingBoxWidth = boundingBoxWidth;
      BoundingBoxHeight = boundingBoxHeight;
    }

    public int Index { get; }

    public Point3D Position { get; }

    public double BoundingBoxLength { get; }

    public double BoundingBoxWidth { get; }

    public double BoundingBoxHeight { get; }

    public double MinX { get; }

    public double MinY { get; }

    public double MinZ { get; }

    public double MaxX { get; }

    public double MaxY { get; }

    public double MaxZ { get; }

    public bool Equals(ProductPosition other)
    {
      // Box sizes are ignored, so the same index and point compare equal even when the boxes
      // differ.
      if (Index != other.Index)
      {
        return false;
      }

      return Position.Equals(other.Position);
    }

    public override bool Equals(object obj)
    {
      if (obj is ProductPosition productPosition)
      {
        return Equals(productPosition);
      }

      return false;
    }

    public override int GetHashCode()
    {
      // The hash uses only Index and Position, matching what Equals compares.
      return (Index * 397) ^ Position.GetHashCode();
    }

    public bool Intersects(ProductPosition other)
    {
      // Boxes are disjoint only when separated on some axis. Strict comparisons mean boxes that
      // just touch (MaxX equal to the other's MinX) count as intersecting.
      return !(MaxX < other.MinX || MinX > other.MaxX || MaxY < other.MinY
                || MinY > other.MaxY || MaxZ < other.MinZ || MinZ > other.MaxZ);
    }

    public static bool operator ==(ProductPosition left, ProductPosition right) => left.Equals(right);

    public static bool operator !=(ProductPosition left, ProductPosition right) => !left.Equals(right);
  }
}
