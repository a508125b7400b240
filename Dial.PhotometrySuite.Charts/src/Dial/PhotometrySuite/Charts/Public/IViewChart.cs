namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// One view (top, side or front) of a room with its luminaire arrangement.
    /// </summary>
    public interface IViewChart : IChart
    {
    }
}
