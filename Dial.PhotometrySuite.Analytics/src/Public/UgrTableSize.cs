/*
 * Fixed UGR table sizes: 95 entries equal 19 dimensions times 5 reflections.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

public struct UgrTableSize
{
    public int CountOfUgrEntries => 95;
    public int CountOfDimensions => 19;
    public int CountOfReflections => 5;
}
