/*
 * Holds a chart's canvas size in whole units as a mutable value type, and prints it as "width x
 * height".
 */
namespace Dial.PhotometrySuite.Charts.DataInterface;

public struct CanvasSize
{
    /// <summary>
    /// Builds a square canvas because the one argument sets both sides, so new CanvasSize(300)
    /// prints "300 x 300".
    /// </summary>
    public CanvasSize(int height)
    {
        Width = height;
        Height = height;
    }

    public CanvasSize(int width, int height)
    {
        Width = width;
        Height = height;
    }

    public int Width       { get; set; }
    public int Height      { get; set; }

    public override string ToString()
    {
        return $"{Width} x {Height}";
    }
}
