/*
 * Writes a text label as a XAML TextBlock. It shifts the anchor point according to BoxOrigin so
 * the point marks the box's left, right or centre, and its top or vertical middle. Rotated text
 * skips that alignment and is turned 270 degrees about its centre. Font size is written in points,
 * while the vertical shift converts it to pixels at 96 per inch, and the content is XML-encoded
 * before insertion.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Core.DataInterface;
using System.Globalization;
using System.Text;

namespace Dial.PhotometrySuite.Gfx.Xaml;

public class Text : Interface.Base.Text
{
    public Text(string content, double x, double y, double width, double height, TextStyle style, bool rotate, IClipPath clipPath) : base(content, x, y, width, height, style, rotate, clipPath) { }

    /// <summary>
    /// Converts points to pixels at 96 pixels and 72 points per inch, truncating the result. 12 pt
    /// gives 16 px, while 10 pt gives 13.33, truncated to 13.
    /// </summary>
    public static int TransformFontHeightToPixels(double fontHeightInPt)
    {
        const double dpi = 96;
        const double inch = 72;

        return (int)(dpi * (fontHeightInPt / inch));
    }

    public override void Draw(IGfxDevice gfx)
    {
        double x;
        double y;

        if (Rotate)
        {
            x = X;
            y = Y;
        }
        else
        {
            // Left wins over Right if both flags are set. With neither, X is treated as the
            // horizontal centre, so X=100 and Width=40 give Left 80.
            if (BoxOrigin.HasFlag(BoxOrigin.Left))
            {
                x = X;
            }
            else if (BoxOrigin.HasFlag(BoxOrigin.Right))
            {
                x = X - Width;
            }
            else
            {
                x = X - Width / 2;
            }

            // Without Top, Y is taken as the vertical middle of one text line. 12 pt is 16 px, so
            // Y=50 gives Top 42.
            if (BoxOrigin.HasFlag(BoxOrigin.Top))
            {
                y = Y;
            }
            else
            {
                y = Y - TransformFontHeightToPixels(FontSize) / 2.0;
            }
        }

        // The rotated block is shifted left by half its width, so its centre sits on X. Rotating
        // about that centre keeps it there, and the text reads bottom to top along X.
        if (Rotate)
        {
            ((StringBuilder)gfx.Device).AppendLine(string.Format(CultureInfo.InvariantCulture, @"<TextBlock Canvas.Left='{0}' Canvas.Top='{1}' Width='{2}' Text='{3}' FontSize='{4}pt' FontFamily='{5}' FontWeight='{6}' TextAlignment='{7}' 
                                 Background='{8}' Foreground='{9}' RenderTransformOrigin='0.5, 0.5'>
                          <TextBlock.RenderTransform>
                              <RotateTransform Angle='270'/>
                          </TextBlock.RenderTransform>
                      </TextBlock>", x - Width / 2, y, Width, XmlTextEncoder.Encode(Content), FontSize, FontFamily, TransformFontWeight(FontWeight), TransformAlignment(TextAlignment), ColorTransformation.Color2Hex(Background), ColorTransformation.Color2Hex(FontColor)));
        }
        else
        {
            ((StringBuilder)gfx.Device).AppendLine(string.Format(CultureInfo.InvariantCulture, @"<TextBlock Canvas.Left='{0}' Canvas.Top='{1}' Width='{2}' Text='{3}' FontSize='{4}pt' FontFamily='{5}' FontWeight='{6}' TextAlignment='{7}' Background='{8}' Foreground='{9}' />", x, y, Width, XmlTextEncoder.Encode(Content), FontSize, FontFamily, TransformFontWeight(FontWeight), TransformAlignment(TextAlignment), ColorTransformation.Color2Hex(Background), ColorTransformation.Color2Hex(FontColor)));
        }
    }

    /// <summary>
    /// Any weight other than Normal is written as Bold.
    /// </summary>
    private string TransformFontWeight(Core.DataInterface.FontWeight weight)
    {
        if (weight == Core.DataInterface.FontWeight.Normal)
            return "Normal";
        else
            return "Bold";
    }

    /// <summary>
    /// Left and Right map directly, and every other value becomes Center.
    /// </summary>
    private string TransformAlignment(Core.DataInterface.TextAlignment textAlignment)
    {
        if (textAlignment == Core.DataInterface.TextAlignment.Left)
            return "Left";
        else if (textAlignment == Core.DataInterface.TextAlignment.Right)
            return "Right";
        else
            return "Center";
    }
}
