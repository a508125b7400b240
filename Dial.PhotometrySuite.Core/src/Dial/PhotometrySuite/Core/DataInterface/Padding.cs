namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// Space between a text and the edges of its cell, in pixels. Left and Top move the text right and
/// down, Right and Bottom move it back.
/// </summary>
public class Padding
{
    public Padding()
    {
    }

    public Padding(double left, double top, double right, double bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }

    public Padding(Padding other) : this(other.Left, other.Top, other.Right, other.Bottom)
    {
    }

    public double Left { get; set; }

    public double Top { get; set; }

    public double Right { get; set; }

    public double Bottom { get; set; }
}
