using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

public class Image : Interface.Base.Image
{
    public Image(int x, int y, int width, int height, byte[] stream, IClipPath clipPath = null) : base(x, y, width, height, stream, clipPath) { }

    /// <summary>
    /// Embeds the PNG bytes as a data URI, stretched to the box without keeping the aspect ratio
    /// (as the bitmap back end draws it).
    /// </summary>
    public override void Draw(IGfxDevice gfx)
    {
        if (Stream is null)
            throw new ArgumentNullException(nameof(Stream));

        ((StringBuilder)gfx.Device).AppendLine(
            $"<image x=\"{X}\" y=\"{Y}\" width=\"{Width}\" height=\"{Height}\" preserveAspectRatio=\"none\"" +
            $" xlink:href=\"data:image/png;base64,{Convert.ToBase64String(Stream)}\"{SvgFormat.Clip(ClipPath)} />");
    }
}
