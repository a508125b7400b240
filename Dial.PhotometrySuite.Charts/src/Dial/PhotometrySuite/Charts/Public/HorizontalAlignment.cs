/*
 * Horizontal placement choice for chart elements: left or centred.
 */
using Dial.PhotometrySuite.Charts.Basics;

namespace Dial.PhotometrySuite.Charts.Public
{
    public enum HorizontalAlignment
    {
        Left,
        Center
    }
}
