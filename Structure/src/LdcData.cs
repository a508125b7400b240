using System.Drawing;

namespace Structure
{
    /// <summary>
    /// Values read from a light distribution (LDC) file. Callers read only Shape2DId, so only
    /// that value is kept.
    /// </summary>
    public class LdcData
    {
        public LdcData(double sizeX, double sizeY, double sizeZ, double leoSizeX, double leoSizeY, double leoSizeZ,
            int shape2D, double heightC0, double heightC90, double heightC180, double heightC270,
            int lampPower, double lampPowerSum, bool hasErr, Image imgLdc, int oKBom, string lampName)
        {
            Shape2DId = shape2D;
        }

        /// <summary>
        /// 2D shape id of the light emitting object.
        /// </summary>
        public int Shape2DId { get; }
    }
}
