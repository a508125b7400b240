namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Triangle given by three indices into a shared array of directions (vertices); the array is
/// referenced, not copied.
/// </summary>
public class Triangle3D
{
    public Triangle3D(int index1, int index2, int index3, Vector3D[] directions)
    {
        Indexes = new[] { index1, index2, index3 };
        Directions = directions ?? throw new ArgumentNullException(nameof(directions));
    }

    /// <summary>
    /// The three vertex indices into Directions, in the order given.
    /// </summary>
    public int[] Indexes { get; }

    public Vector3D[] Directions { get; }
}
