namespace Dial.PhotometrySuite.Analytics.DataInterface;

/// <summary>
/// Spacing-to-height ratio of the UGR table: Shr100 is 1.0; the other two give 0.25.
/// </summary>
public enum UgrShr
{
    Shr100,
    HeightAndSpace,
    Custom
}
