/*
 * Measures text for the emergency spacing table: the box one string needs in a style, and the
 * largest box over a list of numbers.
 */
using SkiaSharp;
using System.Collections.Generic;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IEmergencySpacingTableDimensionsCalculator
{
    public SKSize GetBoundingBox(string value, TextStyle style);
    public SKSize GetLargestBoundingBox(List<double> value, TextStyle style);
}
