/*
 * Holds a dash pattern and writes it as a XAML StrokeDashArray attribute, which the stroke styles
 * splice into their element markup.
 */
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class DashArray : IDashArray
{
    public double Solid { get; set; }

    public double Gap { get; set; }

    public object Transform()
    {
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "StrokeDashArray='{0},{1}'", Solid, Gap);
    }

    /// <summary>
    /// The default pattern is a dash of 5 and a gap of 2, emitted as StrokeDashArray='5,2'.
    /// </summary>
    public DashArray()
    {
        Solid = 5;
        Gap = 2;
    }

    public DashArray(double solid, double gap)
    {
        Solid = solid;
        Gap = gap;
    }
}
