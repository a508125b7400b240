/*
 * Chooses whether the cone chart picks its steps itself or uses steps the user defines.
 */
namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum ConeStepSize
{
    Automatic = 0,
    UserDefined = 1
}
