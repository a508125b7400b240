/*
 * Holds a view box, a render size, a unit, drawable children and non-drawable definitions.
 * Transform rasterizes the children onto a Skia surface sized to the view box, shifted so the box
 * origin lands at pixel (0,0). It then returns the result as an SKBitmap.
 */
using System.Collections.Generic;
using Dial.PhotometrySuite.Gfx.Interface;
using SkiaSharp;

namespace Dial.PhotometrySuite.Gfx.Bitmap
{
    public class Viewport : IViewport, INonDrawable
    {
        /// <summary>
        /// Defaults to a 500 by 500 pixel view box at the origin, with empty child and definition
        /// collections.
        /// </summary>
        public Viewport()
        {
            ViewBoxX = 0;
            ViewBoxY = 0;
            ViewBoxWidth = 500;
            ViewBoxHeight = 500;
            RenderWidth = 500;
            RenderHeight = 500;
            UnitForRendering = RenderingUnit.pixel;
            Childrens = new List<IDrawable>();
            Definitions = new List<INonDrawable>();
        }

        public Viewport(double viewBoxX, double viewBoxY, double viewBoxWidth, double viewBoxHeight,
                double renderWidth, double renderHeight, RenderingUnit unit)
        {
            this.ViewBoxX = viewBoxX;
            this.ViewBoxY = viewBoxY;
            this.ViewBoxWidth = viewBoxWidth;
            this.ViewBoxHeight = viewBoxHeight;
            this.RenderWidth = renderWidth;
            this.RenderHeight = renderHeight;
            this.UnitForRendering = unit;
            Childrens = new List<IDrawable>();
            Definitions = new List<INonDrawable>();
        }

        public double ViewBoxX { get; set; }
        public double ViewBoxY { get; set; }
        public double ViewBoxWidth { get; set; }
        public double ViewBoxHeight { get; set; }
        public double RenderWidth { get; set; }
        public double RenderHeight { get; set; }
        public RenderingUnit UnitForRendering { get; set; }
        public ICollection<IDrawable> Childrens { get; set; }
        public ICollection<INonDrawable> Definitions { get; set; }

        /// <summary>
        /// Converts at 96 px against 72 pt per inch, truncating the result: 12 pt gives 1152/72 =
        /// 16, and 10 pt gives 13.33, which becomes 13.
        /// </summary>
        public int PtToPx(double fontSizeInPt) {
            return (int)(fontSizeInPt * 96/72);
        }

        public object Transform()
        {
            // Casting truncates fractional view box values toward zero, so 10.7 becomes 10.
            int viewBoxX = (int)this.ViewBoxX;
            int viewBoxY = (int)this.ViewBoxY;
            int viewBoxWidth = (int)this.ViewBoxWidth;
            int viewBoxHeight = (int)this.ViewBoxHeight;

            SKImageInfo imageInfo = new SKImageInfo(viewBoxWidth, viewBoxHeight);

            SKRectI clip = new SKRectI(0, 0, viewBoxWidth, viewBoxHeight);

            using (var surface = SKSurface.Create(imageInfo))
            {
                using (var canvas = surface.Canvas)
                {
                    using (var clipRegion = new SKRegion(clip))
                    {
                        canvas.Clear();
                        canvas.ClipRegion(clipRegion, SKClipOperation.Intersect);
                        // A negative translation maps view box coordinates to surface pixels: with
                        // the box at (100,50), a point drawn at (120,60) lands at (20,10).
                        canvas.Translate(-viewBoxX, -viewBoxY);

                        var gfxDevice = new GfxDevice(canvas, viewBoxX, viewBoxY, viewBoxWidth, viewBoxHeight);

                        // Children draw in collection order, so later ones paint over earlier
                        // ones.
                        foreach (IDrawable drawable in Childrens)
                        {
                            drawable.Draw(gfxDevice);
                        }

                        // The snapshot is encoded and decoded so the returned SKBitmap does not
                        // depend on the surface, which is disposed when these using blocks exit;
                        // the caller owns the bitmap.
                        using (SKImage image = surface.Snapshot())
                        {
                            using (SKData data = image.Encode())
                            {
                                using (SKMemoryStream stream = new SKMemoryStream(data.ToArray()))
                                {
                                    var skBitmap = SKBitmap.Decode(stream);
                                    return skBitmap;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
