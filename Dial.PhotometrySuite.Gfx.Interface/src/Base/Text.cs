using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Gfx.Interface.Base;

/// <summary>
/// A text at X, Y in a box Width wide (Height 0: as high as the text; otherwise a table cell of
/// that height), optionally turned by 90 degrees (Rotate). The style's values are copied when the
/// text is made, so a caller may change its style afterwards for the next text.
/// </summary>
public abstract class Text : IText
{
    protected Text(string content, double x, double y, double width, double height, TextStyle style, bool rotate,
        IClipPath clipPath)
    {
        Content = content;
        X = x;
        Y = y;
        Width = width;
        Height = height;
        Rotate = rotate;
        ClipPath = clipPath;

        FontFamily = style.FontName;
        FontSize = style.FontSize;
        FontColor = style.FontColor;
        Background = style.Background;
        FontWeight = style.FontWeight;
        FontType = style.FontType;
        TextAlignment = style.TextAlignment;
        VerticalTextAlignment = style.VerticalTextAlignment;
        BoxOrigin = style.BoxOrigin;
        DrawCellFrame = style.DrawCellFrame;
        FrameColor = style.FrameColor;
        FrameThickness = style.FrameThickness;
        Padding = new Padding(style.Padding);
    }

    public string Content { get; }

    public double X { get; }

    public double Y { get; }

    public double Width { get; }

    public double Height { get; }

    public bool Rotate { get; }

    public string FontFamily { get; }

    public double FontSize { get; }

    public DialColorWrapper FontColor { get; }

    public DialColorWrapper Background { get; }

    public FontWeight FontWeight { get; }

    public FontType FontType { get; }

    public TextAlignment TextAlignment { get; }

    public VerticalTextAlignment VerticalTextAlignment { get; }

    public BoxOrigin BoxOrigin { get; }

    public DrawCellFrame DrawCellFrame { get; }

    public DialColorWrapper FrameColor { get; }

    public double FrameThickness { get; }

    public Padding Padding { get; }

    public IClipPath ClipPath { get; set; }

    public abstract void Draw(IGfxDevice gfx);

    /// <summary>
    /// The shape's markup where its back end has one to give; null otherwise.
    /// </summary>
    public virtual object Transform() => null;
}
