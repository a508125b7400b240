using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Core.Calculation
{
  /// <summary>
  /// A luminaire's place in an arrangement and its number there.
  /// </summary>
  public readonly struct LuminairePosition
  {
    public LuminairePosition(Point3D position, int index)
    {
      Position = position;
      Index = index;
    }

    public Point3D Position { get; }

    public int Index { get; }
  }
}
