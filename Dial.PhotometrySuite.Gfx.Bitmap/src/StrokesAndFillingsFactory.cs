/*
 * Builds SkiaSharp paints from the suite's style objects: strokes, solid fills, a horizontal
 * gradient fill and text paints. Most of them share the source-over blend mode and antialiasing
 * set by the two static fields. Each call returns a new SKPaint that the caller owns and must
 * dispose, as the drawing classes do with using blocks.
 */
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Interface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

internal class StrokesAndFillingsFactory
{
    /// <summary>
    /// These are shared by most paints; the gradient paint sets the same values directly, and the
    /// color-and-width stroke turns antialiasing off.
    /// </summary>
    private static readonly bool IsAntiAliasing = true;
    private static readonly SKBlendMode BlendMode = SKBlendMode.SrcOver;

    /// <summary>
    /// Builds a stroke paint from the style's color and width; ColorValue is passed to SKColor
    /// unchanged.
    /// </summary>
    public static SKPaint GetStrokePaint(IStrokeStyle strokeStyle)
    {
        SKPaint skPaint = new SKPaint()
        {
            Style = SKPaintStyle.Stroke,
            Color = new SKColor(strokeStyle.StrokeColor.ColorValue),
            StrokeWidth = (float)strokeStyle.Width,
            BlendMode = StrokesAndFillingsFactory.BlendMode,
            IsAntialias = StrokesAndFillingsFactory.IsAntiAliasing
        };
        // A dash is set only when both lengths are positive. Solid 4 and gap 2 repeat four units
        // drawn and two skipped, starting at phase 0; a zero or negative length leaves the line
        // solid.
        if (strokeStyle.DashArray != null && strokeStyle.DashArray.Gap > 0.0 && strokeStyle.DashArray.Solid > 0.0)
            skPaint.PathEffect = SKPathEffect.CreateDash(new float[2]
            {
                (float)strokeStyle.DashArray.Solid,
                (float)strokeStyle.DashArray.Gap
            }, 0.0f);
        return skPaint;
    }

    /// <summary>
    /// Works like the overload above but reads the combined stroke-and-fill style.
    /// </summary>
    public static SKPaint GetStrokePaint(IStrokeAndFillStyle strokeAndFill)
    {
        SKPaint skPaint = new SKPaint()
        {
            Style = SKPaintStyle.Stroke,
            Color = new SKColor(strokeAndFill.StrokeColor.ColorValue),
            StrokeWidth = (float)strokeAndFill.Width,
            BlendMode = StrokesAndFillingsFactory.BlendMode,
            IsAntialias = StrokesAndFillingsFactory.IsAntiAliasing
        };
        if (strokeAndFill.DashArray != null && strokeAndFill.DashArray.Gap > 0.0 &&
            strokeAndFill.DashArray.Solid > 0.0)
            skPaint.PathEffect = SKPathEffect.CreateDash(new float[2]
            {
                (float)strokeAndFill.DashArray.Solid,
                (float)strokeAndFill.DashArray.Gap
            }, 0.0f);
        return skPaint;
    }

    /// <summary>
    /// Builds a solid fill from FillColor only; a gradient in the style is handled by
    /// GetFillPaintGradient.
    /// </summary>
    public static SKPaint GetFillPaint(IStrokeAndFillStyle strokeAndFill)
    {
        return new SKPaint()
        {
            Style = SKPaintStyle.Fill,
            Color = new SKColor(strokeAndFill.FillColor.ColorValue),
            IsAntialias = StrokesAndFillingsFactory.IsAntiAliasing,
            BlendMode = StrokesAndFillingsFactory.BlendMode
        };
    }

    /// <summary>
    /// Builds a fill whose shader runs horizontally from x = startPx to x = targetPx and is
    /// constant along y.
    /// </summary>
    public static SKPaint GetFillPaintGradient(IStrokeAndFillStyle strokeAndFill, int startPx, int targetPx)
    {
        // Only the step colors are taken, in list order; the null positions passed to the shader
        // spread them evenly, so three colors sit at 0, 0.5 and 1 of the span.
        SKColor[] skColorArray = new SKColor[strokeAndFill.Gradient.Steps.Count];
        for (int index = 0; index < strokeAndFill.Gradient.Steps.Count; ++index)
            skColorArray[index] = new SKColor(strokeAndFill.Gradient.Steps[index].Item1.ColorValue);
        // Repeat tiling restarts the color run past either end, so with ends 0 and 100 the point x
        // = 150 gets the color of x = 50.
        return new SKPaint()
        {
            Style = SKPaintStyle.Fill,
            Color = SKColors.Black,
            IsAntialias = true,
            BlendMode = SKBlendMode.SrcOver,
            Shader = SKShader.CreateLinearGradient(new SKPoint(startPx, 0.0f), new SKPoint(targetPx, 0.0f), skColorArray,
                null, SKShaderTileMode.Repeat)
        };
    }

    public static SKPaint GetFillPaint(DialColorWrapper color)
    {
        return new SKPaint()
        {
            Style = SKPaintStyle.Fill,
            Color = new SKColor(color.ColorValue),
            IsAntialias = StrokesAndFillingsFactory.IsAntiAliasing,
            BlendMode = StrokesAndFillingsFactory.BlendMode
        };
    }

    /// <summary>
    /// Unlike the other stroke paints, this one draws without antialiasing and never dashes.
    /// </summary>
    public static SKPaint GetStrokePaint(DialColorWrapper strokeColor, double strokeWidth)
    {
        return new SKPaint()
        {
            Style = SKPaintStyle.Stroke,
            Color = new SKColor(strokeColor.ColorValue),
            StrokeWidth = (float)strokeWidth,
            BlendMode = StrokesAndFillingsFactory.BlendMode,
            IsAntialias = false
        };
    }

    public static SKPaint GetTextPaint(double fontSize, string fontFamily, DialColorWrapper fontColor,
        Dial.PhotometrySuite.Core.DataInterface.FontWeight fontWeight, Dial.PhotometrySuite.Core.DataInterface.FontType fontType,
        Dial.PhotometrySuite.Core.DataInterface.TextAlignment textAlignment)
    {
        // Any weight other than Regular maps to bold, and any type other than Regular maps to
        // italic.
        SKFontStyleWeight skFontStyleWeight = fontWeight == Dial.PhotometrySuite.Core.DataInterface.FontWeight.Regular
            ? SKFontStyleWeight.Normal
            : SKFontStyleWeight.Bold;
        SKFontStyleWidth skFontStyleWidth = SKFontStyleWidth.Normal;
        SKFontStyleSlant skFontStyleSlant = fontType == Dial.PhotometrySuite.Core.DataInterface.FontType.Regular
            ? SKFontStyleSlant.Upright
            : SKFontStyleSlant.Italic;
        SKPaint skPaint = new SKPaint()
        {
            TextSize = (float)fontSize,
            Color = new SKColor(fontColor.ColorValue),
            Typeface = SKTypeface.FromFamilyName(fontFamily, skFontStyleWeight, skFontStyleWidth, skFontStyleSlant),
            IsAntialias = true,
            IsDither = true,
            IsLinearText = true,
            IsAutohinted = true
        };
        // Alignment values other than these three leave TextAlign at the paint's default.
        switch (textAlignment)
        {
            case Dial.PhotometrySuite.Core.DataInterface.TextAlignment.Center:
                skPaint.TextAlign = SKTextAlign.Center;
                break;
            case Dial.PhotometrySuite.Core.DataInterface.TextAlignment.Left:
                skPaint.TextAlign = SKTextAlign.Left;
                break;
            case Dial.PhotometrySuite.Core.DataInterface.TextAlignment.Right:
                skPaint.TextAlign = SKTextAlign.Right;
                break;
        }

        return skPaint;
    }
}
