using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

/// <summary>
/// A gradient of the definitions, referred to by fill="url(#Id)". It runs across the filled
/// shape's bounding box from left to right; each step's int is its position in percent.
/// </summary>
public class LinearGradient : ILinearGradient
{
    public LinearGradient(string id, IList<Tuple<DialColorWrapper, int>> steps)
    {
        Id = id;
        Steps = steps;
    }

    public string Id { get; }

    public GradientOrientation Orientation { get; set; } = GradientOrientation.Horizontal;

    public IList<Tuple<DialColorWrapper, int>> Steps { get; set; }

    public object Transform()
    {
        var builder = new StringBuilder();
        builder.Append($"<linearGradient id=\"{SvgFormat.Escape(Id)}\" x1=\"0\" y1=\"0\" x2=\"1\" y2=\"0\">");
        foreach (var step in Steps)
        {
            var color = step.Item1;
            builder.Append($"<stop offset=\"{SvgFormat.Number(step.Item2 / 100.0)}\" stop-color=\"#{color.Red:x2}{color.Green:x2}{color.Blue:x2}\"" +
                           $" stop-opacity=\"{SvgFormat.Number(color.Alpha / 255.0)}\" />");
        }
        builder.Append("</linearGradient>");
        return builder.ToString();
    }
}
