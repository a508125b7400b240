/*
 * Builds a rectangular area from a size and an optional origin, deriving its centre and its two
 * corners. When a frame is drawn, it also derives a second pair of corners pulled inward by half
 * the frame thickness, so that the frame's stroke stays inside the area.
 */
using Dial.PhotometrySuite.Gfx.Interface;
using System;

namespace Dial.PhotometrySuite.Charts;

internal class AoI {
    public AoI(Size2D extension, Point2D origin, double frameThickness, bool drawFrame) {
        Origin = origin;
        Extension = extension;

        // The centre is half the extension shifted by the origin; for example, extension 200x100
        // at origin (10,20) gives centre (110,70).
        Centre = new Point2D((Extension.Width / 2), (Extension.Height / 2));
        Centre.X += origin.X;
        Centre.Y += origin.Y;

        LeftCorner = new Point2D(origin.X, origin.Y);
        RightCorner = new Point2D(extension.Width + origin.X, extension.Height + origin.Y);

        // This must run last because it reads LeftCorner, RightCorner and Extension, which are
        // assigned above.
        GetCornersForFrameBorder(frameThickness, drawFrame);
    }

    public AoI(Size2D extension, double frameThickness, bool drawFrame) {
        Extension = extension;
        Origin = new Point2D(0, 0);

        Centre = new Point2D((Extension.Width / 2), (Extension.Height / 2));
        Centre.X += Origin.X;
        Centre.Y += Origin.Y;

        LeftCorner = new Point2D(Origin.X, Origin.Y);
        RightCorner = new Point2D(Extension.Width + Origin.X, Extension.Height + Origin.Y);

        GetCornersForFrameBorder(frameThickness, drawFrame);
    }

    public Point2D Origin { get; }
    public Point2D Centre { get; }
    public Size2D Extension { get; }
    public Point2D LeftCorner { get; }
    public Point2D RightCorner { get; }

    public Point2D LeftBorderCorner { get; private set; }
    public Point2D RightBorderCorner { get; private set; }

    /// <summary>
    /// Without a frame, the border corners equal the plain corners; otherwise they are inset by
    /// half the frame thickness, with a minimum of 1.
    /// </summary>
    private void GetCornersForFrameBorder(double frameThickness, bool drawFrame) {
        LeftBorderCorner = LeftCorner;
        RightBorderCorner = RightCorner;

        if (!drawFrame) {
            return;
        }

        var adjustment = frameThickness / 2;
        // The inset rounds half to even, so thickness 5 gives 2.5 and then 2, thickness 3 gives
        // 1.5 and then 2, and thickness 1 gives 0.5, which is raised to 1.
        int adjust = adjustment < 1 ? 1 : Convert.ToInt32(adjustment);

        LeftBorderCorner = new Point2D(LeftCorner.X + adjust, LeftCorner.Y + adjust);
        // The far border corner comes from the extension minus twice the inset, not from
        // RightCorner.
        RightBorderCorner = new Point2D(Extension.Width - (2 * adjust), Extension.Height - (2 * adjust));
    }
}
