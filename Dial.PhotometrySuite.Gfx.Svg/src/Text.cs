using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Interface;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Svg;

/// <summary>
/// A text placed as the bitmap back end places it, so SVG and PNG of one chart match: with Height
/// 0 the text stands centred on Y at X (anchored by its alignment); with a Height it fills a table
/// cell from X, Y, with background, alignment, padding and frame lines. The font size is in
/// pixels, as the charts measure it.
/// </summary>
public class Text : Interface.Base.Text
{
    /// <summary>
    /// Height of a line's glyphs (cap height) as a share of the font size, standing in for the
    /// measured text bounds the bitmap back end uses.
    /// </summary>
    private const double GlyphHeightPerFontSize = 0.72;

    public Text(string content, double x, double y, double width, double height, TextStyle style, bool rotate,
        IClipPath clipPath) : base(content, x, y, width, height, style, rotate, clipPath) { }

    public override void Draw(IGfxDevice gfx)
    {
        var glyphHeight = FontSize * GlyphHeightPerFontSize;
        var isCell = Height != 0.0;
        var height = isCell ? Height : glyphHeight;
        var y = isCell ? Y + 0.75 * height : Y + glyphHeight / 2;
        var x = isCell ? X + Width / 2 : X;
        if (BoxOrigin.HasFlag(BoxOrigin.LowerLeft))
            y += glyphHeight;
        // The turn is about the text's centre, and background and frame turn with it.
        var rotation = Rotate
            ? $" transform=\"rotate(-90 {SvgFormat.Number(x)} {SvgFormat.Number(y - glyphHeight / 2)})\""
            : string.Empty;

        if (isCell)
        {
            switch (TextAlignment)
            {
                case TextAlignment.Left:
                    x = x - Width / 2 + FrameThickness + 1;
                    break;
                case TextAlignment.Right:
                    x = x + Width / 2 - FrameThickness;
                    break;
            }

            switch (VerticalTextAlignment)
            {
                case VerticalTextAlignment.Top:
                    y = y - height / 2 + glyphHeight / 2 + FrameThickness + 2;
                    break;
                case VerticalTextAlignment.Bottom:
                    y = y + height / 2 - glyphHeight / 2 - FrameThickness + 1;
                    break;
            }
        }

        x += Padding.Left - Padding.Right;
        y += Padding.Top - Padding.Bottom;

        var anchor = TextAlignment switch
        {
            TextAlignment.Center => "middle",
            TextAlignment.Right => "end",
            _ => "start"
        };
        var builder = (StringBuilder)gfx.Device;
        var hasBackground = Background.Alpha != 0;
        var hasFrame = DrawCellFrame != DrawCellFrame.None;
        var standsAlone = !hasBackground && !hasFrame && !Rotate;
        var text = $"<text x=\"{SvgFormat.Number(x)}\" y=\"{SvgFormat.Number(y)}\" font-family=\"{SvgFormat.Escape(FontFamily)}\"" +
                   $" font-size=\"{SvgFormat.Number(FontSize)}\"" +
                   (FontWeight == FontWeight.Normal ? string.Empty : " font-weight=\"bold\"") +
                   (FontType == FontType.Normal ? string.Empty : " font-style=\"italic\"") +
                   $" text-anchor=\"{anchor}\"{SvgFormat.Paint("fill", FontColor)}" +
                   (standsAlone ? SvgFormat.Clip(ClipPath) : string.Empty) +
                   $">{SvgFormat.Escape(Content)}</text>";
        if (standsAlone)
        {
            builder.AppendLine(text);
            return;
        }

        // Background, text and frame form one group; a clip stays outside the turn, as the
        // bitmap back end clips before it turns.
        if (ClipPath != null)
            builder.Append($"<g{SvgFormat.Clip(ClipPath)}>");
        builder.Append($"<g{rotation}>");
        if (hasBackground)
            builder.Append($"<rect x=\"{SvgFormat.Number(X)}\" y=\"{SvgFormat.Number(Y)}\" width=\"{SvgFormat.Number(Width)}\"" +
                           $" height=\"{SvgFormat.Number(height)}\"{SvgFormat.Paint("fill", Background)} />");
        builder.Append(text);
        if (hasFrame)
            AppendFrame(builder, height);
        builder.Append("</g>");
        if (ClipPath != null)
            builder.Append("</g>");
        builder.AppendLine();
    }

    /// <summary>
    /// The cell's frame lines, lengthened by half the thickness at each end so corners meet.
    /// </summary>
    private void AppendFrame(StringBuilder builder, double height)
    {
        var half = FrameThickness / 2;
        var pen = $"{SvgFormat.Paint("stroke", FrameColor)} stroke-width=\"{SvgFormat.Number(FrameThickness)}\"";
        void Line(double x1, double y1, double x2, double y2) =>
            builder.Append($"<line x1=\"{SvgFormat.Number(x1)}\" y1=\"{SvgFormat.Number(y1)}\" x2=\"{SvgFormat.Number(x2)}\" y2=\"{SvgFormat.Number(y2)}\"{pen} />");

        if (DrawCellFrame.HasFlag(DrawCellFrame.Left))
            Line(X, Y - half, X, Y + height + half);
        if (DrawCellFrame.HasFlag(DrawCellFrame.Top))
            Line(X - half, Y, X + Width + half, Y);
        if (DrawCellFrame.HasFlag(DrawCellFrame.Right))
            Line(X + Width, Y - half, X + Width, Y + height + half);
        if (DrawCellFrame.HasFlag(DrawCellFrame.Bottom))
            Line(X - half, Y + height, X + Width + half, Y + height);
    }
}
