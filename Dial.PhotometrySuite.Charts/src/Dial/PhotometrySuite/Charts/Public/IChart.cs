using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// Common contract of all charts: render to an image, check availability and validate.
    /// </summary>
    public interface IChart
    {
        /* returns the corresponding chart image */
        IBitmapWrapper Create(GfxFormat gfxFormat);

        /* returns true if chart is availablle */
        bool IsAvailable();

        /* validates the chart with some plausibility checks */
        void ValidateAndThrow();
    }
}
