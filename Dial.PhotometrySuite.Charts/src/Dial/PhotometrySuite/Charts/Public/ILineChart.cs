/*
 * Small choice sets for chart drawing: vertical placement, top or centred, and whether a line is
 * solid or dashed.
 */
using Dial.PhotometrySuite.Charts.Basics;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.Public
{
    public enum VerticalAlignment
    {
        Top,
        Center
    }

    public enum LineType
    {
        Solid,
        Dashed
    }
}
