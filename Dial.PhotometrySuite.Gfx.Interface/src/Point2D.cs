namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A point in whole pixels. A class: a point reached through a get-only property can still be
/// moved (AoI.Centre.X += ...).
/// </summary>
public class Point2D
{
    public Point2D()
    {
    }

    public Point2D(int x, int y)
    {
        X = x;
        Y = y;
    }

    public int X { get; set; }

    public int Y { get; set; }
}
