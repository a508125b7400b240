/*
 * Builds a keyed XAML LinearGradientBrush from a list of colour stops, each pairing a colour with
 * a percentage position. Shapes reference it by Id as a StaticResource through StrokeAndFillStyle.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Core.DataInterface;
using System.Globalization;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class LinearGradient(string id, IList<Tuple<DialColorWrapper, int>> steps) : ILinearGradient
{
    public string Id { get; } = id;

    public IList<Tuple<DialColorWrapper, int>> Steps { get; set; } = steps;

    public GradientOrientation Orientation { get; set; } = GradientOrientation.Horizontal;

    public object Transform()
    {
        StringBuilder builder = new();
        // Every orientation, Horizontal included, falls to the default branch, so the brush always
        // runs left to right from StartPoint 0,0 to EndPoint 1,0.
        switch (Orientation)
        {
            default:
                builder.AppendFormat("<LinearGradientBrush x:Key='{0}' StartPoint='0,0' EndPoint='1,0'>\n", Id);
                foreach (var step in Steps)
                {
                    // A step at 25 becomes Offset '0.25'. F2 rounds to two decimals, and the stops
                    // are written in list order.
                    builder.AppendFormat(CultureInfo.InvariantCulture, "<GradientStop  Offset='{0:F2}' Color='{1}' />\n", step.Item2 / 100.0, ColorTransformation.Color2Hex(step.Item1));
                }
                builder.Append("</LinearGradientBrush>");
                break;
        }
        return builder.ToString();
    }
}
