namespace Dial.PhotometrySuite.Core.Public;

/// <summary>
/// Chooses whether absolute photometry gives a light output ratio of one or a calculated value.
/// </summary>
public enum LorReturnMode
{
    OneIfAbsolute,
    CalculatedResult
}
