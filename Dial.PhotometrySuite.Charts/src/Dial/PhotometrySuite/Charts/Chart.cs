/*
 * Abstract base for charts that keeps the settings, the canvas size and a frame spacing taken from
 * the canvas size. Create must run first because it sets Gfx, which every drawing helper here
 * uses. InitializeCanvas then builds the viewport and its background. DrawFrame adds to that
 * viewport, so it needs a prior InitializeCanvas call and an AoI assigned by the derived chart.
 * Text sizes are measured with SkiaSharp, independently of the output format.
 */
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using System;

using SkiaSharp;

namespace Dial.PhotometrySuite.Charts; 

using IChartIf = Public.IChart;

internal abstract class Chart : IChartIf {
    public AoI AoI { get; set; }
    public int FrameDistance { get; }
    /// <summary>
    /// The cast truncates, so a FrameDistance of 5 gives 2.
    /// </summary>
    public int HalfLineSpacing => (int) (0.5 * FrameDistance);

    protected int CanvasWidth { get; }
    protected int CanvasHeight { get; }
    protected DialColorWrapper StdFontColor => DialColors.Black;
    protected DialColorWrapper StdTransparent => DialColors.Transparent;
    protected DialColorWrapper StdBackground => Settings.FrameFillColor;
    protected string StdMeasureText => "HHHHHH";

    protected ISettings Settings { get; }
    protected IMessageHandler MsgHandler { get; }
    protected IStrokeAndFillStyle BackgroundBrush { get; private set; }
    
    public GfxFactory Gfx { get; private set; }
    public IViewport Canvas { get; private set; }
    public abstract bool IsAvailable();
    public abstract void ValidateAndThrow();
    
    /// <summary>
    /// This base version returns null after preparing the factory and the white-filled brush;
    /// derived charts override it to produce the bitmap.
    /// </summary>
    public virtual IBitmapWrapper Create(GfxFormat gfxFormat) {
        Gfx = new GfxFactory(gfxFormat);
        BackgroundBrush = Gfx.StrokeAndFillStyle(0, DialColors.Transparent, DialColors.White);
        return null;
    }

    protected Chart(IMessageHandler msgHandler, ISettings settings) {
        Settings = settings;
        MsgHandler = msgHandler;
        CanvasWidth = settings.Dimensions.Width;
        CanvasHeight = settings.Dimensions.Height;
        // This runs after the canvas dimensions are stored because GetFrameDistance reads them.
        FrameDistance = GetFrameDistance();
    }
    
    protected void DrawFrame() {
        if (!Settings.DrawFrame) return;

        // The frame is stroked with FrameWidth and left unfilled, and is drawn between the AoI's
        // inset border corners.
        IStrokeAndFillStyle strokeAndFillStyle = Gfx.StrokeAndFillStyle(Settings.FrameWidth, Settings.FrameColor, DialColors.Transparent);
        Canvas.Childrens.Add(Gfx.Rectangle(AoI.LeftBorderCorner.X, AoI.LeftBorderCorner.Y, AoI.RightBorderCorner.X, AoI.RightBorderCorner.Y, strokeAndFillStyle));
    }
    
    protected abstract void DrawLegend();
    protected abstract int GetLegendHeight();
    protected abstract void GetCoordinateSystem(int legendHeight);
    protected abstract void DrawCoordinateSystem();
    
    protected void InitializeCanvas() {
        var backgroundBrush = Gfx.StrokeAndFillStyle(1, DialColors.Transparent, Settings.FrameFillColor);
        Canvas = Gfx.Viewport(CanvasWidth, CanvasHeight, CanvasWidth, CanvasHeight, Settings.Unit);
        // The background rectangle starts one unit outside the canvas origin, with a transparent
        // stroke of width 1 and a FrameFillColor fill.
        Canvas.Childrens.Add(Gfx.Rectangle(-1, -1, CanvasWidth + 1, CanvasHeight + 1, backgroundBrush));
    }
    
    /// <summary>
    /// Unlike the other overload, this one uses an explicit size and a shifted view box instead of
    /// the stored canvas size.
    /// </summary>
    protected void InitializeCanvas(int canvasWidth, int canvasHeight, double viewBoxX = 0, double viewBoxY = 0) {
        var backgroundBrush = Gfx.StrokeAndFillStyle(1, DialColors.Transparent, Settings.FrameFillColor);
        Canvas = Gfx.Viewport(canvasWidth, canvasHeight, canvasWidth, canvasHeight, Settings.Unit, viewBoxX, viewBoxY);
        Canvas.Childrens.Add(Gfx.Rectangle(viewBoxX - 1, viewBoxY - 1, canvasWidth + 1, canvasHeight + 1, backgroundBrush));
    }
    
    public SKSize MeasureText(string text, string fontFamily, double fontSize, FontType fontType = FontType.Normal, FontWeight fontWeight = FontWeight.Normal) {
        SKFontStyleWeight weight = fontWeight == FontWeight.Normal ? SKFontStyleWeight.Normal : SKFontStyleWeight.Bold;
        const SKFontStyleWidth width = SKFontStyleWidth.Normal;
        SKFontStyleSlant slant = fontType == FontType.Normal ? SKFontStyleSlant.Upright : SKFontStyleSlant.Italic;

        using SKPaint paint = new SKPaint();
        paint.TextSize = (float)fontSize;
        // Any weight other than Normal maps to Bold, and any font type other than Normal maps to
        // Italic.
        paint.Typeface = SKTypeface.FromFamilyName(fontFamily, weight, width, slant);

        SKRect textBounds = default;
        float length = paint.MeasureText(text, ref textBounds);

        // The width is the advance returned by MeasureText, while the height is twice the tight
        // bounding-box height.
        return new SKSize(length, textBounds.Height * 2f);
    }
    
    /// <summary>
    /// Returns one percent of the smaller canvas side, with halves rounded away from zero; for
    /// example, 800x600 gives 6 and 250x450 gives 2.5, which becomes 3.
    /// </summary>
    private int GetFrameDistance() {
        int basis = CanvasHeight;
        if (CanvasWidth < CanvasHeight) {
            basis = CanvasWidth;
        }

        return (int)Math.Round(basis / 100.0, MidpointRounding.AwayFromZero);
    }
}
