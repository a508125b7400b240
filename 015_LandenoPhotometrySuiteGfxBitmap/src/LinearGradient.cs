using System;
using System.Collections.Generic;
using Landeno.PhotometrySuite.Core.DataInterface;
using Landeno.PhotometrySuite.Gfx.Interface;

namespace Landeno.PhotometrySuite.Gfx.Bitmap;

/// <summary>
/// Only the colours of Steps are read by the fill factory; the int of each step and Orientation go
/// unused there.
/// </summary>
public class LinearGradient : ILinearGradient, INonDrawable
{
    public LinearGradient(string id, IList<Tuple<LandenoColorWrapper, int>> steps)
    {
        this.Id = id;
        this.Steps = steps;
    }

    public string Id { get; }

    public GradientOrientation Orientation { get; set; }

    public IList<Tuple<LandenoColorWrapper, int>> Steps { get; set; }

    /// <summary>
    /// Returns null for this bitmap backend.
    /// </summary>
    public object Transform()
    {
        return null;
    }
}
