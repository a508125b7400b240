/*
 * Settings for the hemispherical transmission chart: unit and colour table flags, a transmission
 * label, read-only theta and transmission arrays, and a colour table.
 */
using System;
using System.Collections.Generic;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IHemisphericalTransmissionChartSettings : ISettings
{
    public bool ShowValueUnit { get; set; }
    public bool ShowColourTable { get; set; }
    public bool DrawInterpolated { get; }
    public string TransmissionText { get; set; }
    /// <summary>
    /// The arrays have no setter, so they cannot be replaced through this interface, but their
    /// elements can still be written.
    /// </summary>
    public double[] ThetaValues { get; }
    public double[] TransmissionValues { get; }
    /// <summary>
    /// Each entry pairs a colour with two unnamed numbers.
    /// </summary>
    public List<Tuple<DialColorWrapper, double, double>> ColorTable { get; }
}
