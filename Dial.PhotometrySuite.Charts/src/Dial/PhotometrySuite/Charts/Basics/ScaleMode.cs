/*
 * Chooses whether a chart scale is set automatically or by the user.
 */
namespace Dial.PhotometrySuite.Charts.Basics
{
    public enum ScaleMode
    {
        Automatic,
        UserDefined
    }
}
