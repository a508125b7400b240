/*
 * Five luminaire cutoff categories reported in BUG rating results; Undefined is value 0.
 */
namespace Dial.PhotometrySuite.Analytics.Public
{
    public enum CutoffType
    {
        Undefined,
        FullCutoff,
        Cutoff,
        Semicutoff,
        Noncutoff
    }
}
