using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A named gradient of a viewport's definitions. Each step is a colour and its position in percent
/// of the gradient's length.
/// </summary>
public interface ILinearGradient : INonDrawable
{
    string Id { get; }

    GradientOrientation Orientation { get; set; }

    IList<Tuple<DialColorWrapper, int>> Steps { get; set; }
}
