/*
 * Draws a string, optionally as a table cell with a background, padding and frame lines, inside an
 * optional clip. The text is measured first. A Height of zero places the text from its own
 * measured size, while a nonzero Height positions it inside the box X, Y, Width, Height by
 * alignment. Rotation turns the canvas before the background, text and frame are drawn, so all
 * three rotate together, and Restore undoes the turn.
 */
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Interface;
using Dial.PhotometrySuite.Gfx.Interface.Base;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

public sealed class Text : Dial.PhotometrySuite.Gfx.Interface.Base.Text
{
    public Text(string content, double x, double y, double width, double height, TextStyle style, bool rotate,
        IClipPath clipPath) : base(content, x, y, width, height, style, rotate, clipPath)
    {
    }

    public override void Draw(IGfxDevice gfx)
    {
        SKCanvas surface = (SKCanvas)gfx.Device;
        try
        {
            surface.Save();
            if (this.ClipPath != null)
            {
                using (SKPath skPath = new SKPath())
                {
                    ClippingPathFactory.SetupClippingPath(this.ClipPath.Shape, skPath);
                    surface.ClipPath(skPath, SKClipOperation.Intersect, false);
                }
            }
            using (SKPaint skPaint = StrokesAndFillingsFactory.GetTextPaint(this.FontSize, this.FontFamily,
                               this.FontColor, this.FontWeight, this.FontType, this.TextAlignment))
            {
                // MeasureText fills in the bounds of the text's ink, and their Height drives every
                // vertical offset below.
                SKRect SkBounds = new SKRect();
                skPaint.MeasureText(this.Content, ref SkBounds);
                // Y = 100 and Height = 20 give a baseline at 115, and X = 10 with Width = 80 gives
                // an anchor at x = 50, the box center. With Height zero the anchor stays at X and
                // moves down by half the measured text height.
                float height = this.Height.Equals(0.0) ? SkBounds.Height : (float)this.Height;
                float y = this.Height.Equals(0.0)
                    ? (float)this.Y + SkBounds.Height / 2f
                    : (float)(this.Y + 0.75 * (double)height);
                float x = this.Height.Equals(0.0) ? (float)this.X : (float)(this.X + this.Width / 2.0);
                // LowerLeft moves the baseline down by one more text height.
                if (this.BoxOrigin.HasFlag(BoxOrigin.LowerLeft))
                    y += SkBounds.Height;
                SKPoint src = new SKPoint(x, y);
                // point is the box's top-left corner and places the background and frame; src
                // places the text itself.
                SKPoint point = new SKPoint((float)this.X, (float)this.Y);
                float width = (float)this.Width;
                // Turns the canvas 90 degrees counter-clockwise about a point half a text height
                // above the anchor.
                if (this.Rotate)
                    surface.RotateDegrees(-90f, src.X, src.Y - SkBounds.Height / 2f);
                if (this.Background != DialColors.Transparent)
                {
                    using (SKPaint fillPaint = StrokesAndFillingsFactory.GetFillPaint(this.Background))
                    using (SKPath path = new SKPath())
                    {
                        path.FillType = SKPathFillType.EvenOdd;
                        path.MoveTo(point);
                        path.LineTo(new SKPoint(point.X + width, point.Y));
                        path.LineTo(new SKPoint(point.X + width, point.Y + height));
                        path.LineTo(new SKPoint(point.X, point.Y + height));
                        path.LineTo(point);
                        path.Close();
                        surface.DrawPath(path, fillPaint);
                    }
                }

                // Alignment inside the box applies only with a fixed Height. With X = 10, Width =
                // 80 and FrameThickness = 1, Left puts the text start at 12 and Right puts its end
                // at 89.
                if (!this.Height.Equals(0.0))
                {
                    switch (this.TextAlignment)
                    {
                        case Dial.PhotometrySuite.Core.DataInterface.TextAlignment.Left:
                            src.X = src.X - width / 2f + (float)this.FrameThickness + 1f;
                            break;
                        case Dial.PhotometrySuite.Core.DataInterface.TextAlignment.Right:
                            src.X = src.X + width / 2f - (float)this.FrameThickness;
                            break;
                    }

                    // With Y = 100, Height = 20, a text height of 10 and FrameThickness 1, Top
                    // moves the baseline from 115 to 113 and Bottom moves it to 120.
                    switch (this.VerticalTextAlignment)
                    {
                        case VerticalTextAlignment.Top:
                            src.Y = src.Y - height / 2f + SkBounds.Height / 2f + (float)this.FrameThickness + 2f;
                            break;
                        case VerticalTextAlignment.Bottom:
                            src.Y = src.Y + height / 2f - SkBounds.Height / 2f - (float)this.FrameThickness + 1f;
                            break;
                    }
                }

                // Left and Top padding push the text right and down, while Right and Bottom pull
                // it left and up, so equal opposite paddings cancel out.
                src.X += (float)this.Padding.Left;
                src.Y += (float)this.Padding.Top;
                src.X -= (float)this.Padding.Right;
                src.Y -= (float)this.Padding.Bottom;
                surface.DrawText(this.Content, src, skPaint);
                // The frame is drawn after the text so its lines sit on top.
                if (!this.DrawCellFrame.Equals((object)Dial.PhotometrySuite.Core.DataInterface.DrawCellFrame.None))
                {
                    using (SKPaint strokePaint =
                           StrokesAndFillingsFactory.GetStrokePaint(this.FrameColor, this.FrameThickness))
                    {
                        // Each frame line overshoots its ends by half the thickness so adjacent
                        // lines fully meet at the corners; a thickness of 2 extends each end by 1.
                        float halfThickness = (float)this.FrameThickness / 2f;
                        if (this.DrawCellFrame.HasFlag(Dial.PhotometrySuite.Core.DataInterface.DrawCellFrame.Left))
                            surface.DrawLine(point.X, point.Y - halfThickness, point.X, point.Y + height + halfThickness,
                                strokePaint);
                        if (this.DrawCellFrame.HasFlag(Dial.PhotometrySuite.Core.DataInterface.DrawCellFrame.Top))
                            surface.DrawLine(point.X - halfThickness, point.Y, point.X + width + halfThickness, point.Y,
                                strokePaint);
                        if (this.DrawCellFrame.HasFlag(Dial.PhotometrySuite.Core.DataInterface.DrawCellFrame.Right))
                            surface.DrawLine(point.X + width, point.Y - halfThickness,
                                point.X + width, point.Y + height + halfThickness,
                                strokePaint);
                        if (this.DrawCellFrame.HasFlag(Dial.PhotometrySuite.Core.DataInterface.DrawCellFrame.Bottom))
                            surface.DrawLine(point.X - halfThickness, point.Y + height,
                                point.X + width + halfThickness, point.Y + height,
                                strokePaint);
                    }
                }
            }
        }
        finally
        {
            surface.Restore();
        }
    }
}
