namespace Dial.PhotometrySuite.Core.DataInterface;

/// <summary>
/// How a text is drawn: font, colours, alignment in its box, cell frame and padding, and for table
/// values the number format (Prefix, Digits, Suffix). A class: the drawing layer copies what it
/// needs when a text is made, and the copy constructor gives an independent style.
/// </summary>
public class TextStyle
{
    public TextStyle()
    {
    }

    public TextStyle(TextStyle other)
    {
        FontName = other.FontName;
        FontSize = other.FontSize;
        FontColor = other.FontColor;
        Background = other.Background;
        FontWeight = other.FontWeight;
        FontType = other.FontType;
        TextAlignment = other.TextAlignment;
        VerticalTextAlignment = other.VerticalTextAlignment;
        BoxOrigin = other.BoxOrigin;
        DrawCellFrame = other.DrawCellFrame;
        FrameThickness = other.FrameThickness;
        FrameColor = other.FrameColor;
        Padding = new Padding(other.Padding);
        Prefix = other.Prefix;
        Suffix = other.Suffix;
        Digits = new DigitsFormat(other.Digits);
    }

    public string FontName { get; set; } = "Arial";

    /// <summary>
    /// The text size the back ends draw with (the bitmap back end in pixels, XAML in points).
    /// </summary>
    public double FontSize { get; set; } = 10;

    public DialColorWrapper FontColor { get; set; } = DialColors.Black;

    public DialColorWrapper Background { get; set; } = DialColors.Transparent;

    public FontWeight FontWeight { get; set; } = FontWeight.Normal;

    public FontType FontType { get; set; } = FontType.Normal;

    public TextAlignment TextAlignment { get; set; } = TextAlignment.Left;

    public VerticalTextAlignment VerticalTextAlignment { get; set; } = VerticalTextAlignment.Center;

    public BoxOrigin BoxOrigin { get; set; } = BoxOrigin.Center;

    public DrawCellFrame DrawCellFrame { get; set; } = DrawCellFrame.None;

    public double FrameThickness { get; set; } = 1;

    public DialColorWrapper FrameColor { get; set; } = DialColors.Black;

    public Padding Padding { get; set; } = new();

    public string Prefix { get; set; } = string.Empty;

    public string Suffix { get; set; } = string.Empty;

    public DigitsFormat Digits { get; set; } = new();

    /// <summary>
    /// Multiplies font size, frame thickness and padding by scaleFactor, in place; calling it
    /// twice scales twice.
    /// </summary>
    public void AutoScale(double scaleFactor)
    {
        FontSize *= scaleFactor;
        FrameThickness *= scaleFactor;
        Padding = new Padding(Padding.Left * scaleFactor, Padding.Top * scaleFactor,
            Padding.Right * scaleFactor, Padding.Bottom * scaleFactor);
    }
}
