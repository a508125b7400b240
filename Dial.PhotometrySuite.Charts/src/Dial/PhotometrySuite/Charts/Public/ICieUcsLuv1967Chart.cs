namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The CIE 1976 UCS (u', v') diagram with the given coordinates.
    /// </summary>
    public interface ICieUcsLuv1967Chart : ICieUcs1960Chart
    {
    }
}
