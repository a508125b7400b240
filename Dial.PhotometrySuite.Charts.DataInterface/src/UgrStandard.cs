/*
 * Chooses between the Cie117 and Cie190 UGR standards.
 */
namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum UgrStandard
{
    Cie117, Cie190
}
