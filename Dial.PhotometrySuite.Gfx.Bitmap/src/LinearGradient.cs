/*
 * Describes a named linear gradient as an ordered list of color steps plus an orientation;
 * GetFillPaintGradient reads the step colors in list order to build its shader, and Transform
 * yields null.
 */
using System;
using System.Collections.Generic;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Gfx.Bitmap;

public class LinearGradient : ILinearGradient, INonDrawable
{
    public LinearGradient(string id, IList<Tuple<DialColorWrapper, int>> steps)
    {
        this.Id = id;
        this.Steps = steps;
    }

    public string Id { get; }

    public GradientOrientation Orientation { get; set; }

    public IList<Tuple<DialColorWrapper, int>> Steps { get; set; }

    public object Transform()
    {
        return null;
    }
}
