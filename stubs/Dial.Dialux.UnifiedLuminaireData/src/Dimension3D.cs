// Stands in for the host library's three-value size of a data item or light-emitting object (X, Y, Z in metres).
namespace Dial.Dialux.UnifiedLuminaireData;

public class Dimension3D
{
    public double m_X;
    public double m_Y;
    public double m_Z;

    /// <summary>
    /// The dispatch interfaces hand sizes over as an array of three boxed doubles.
    /// </summary>
    public static explicit operator object[](Dimension3D dimension) => new object[] { dimension.m_X, dimension.m_Y, dimension.m_Z };

    internal void SetFrom(object values)
    {
        var array = (object[])values;
        m_X = Convert.ToDouble(array[0]);
        m_Y = Convert.ToDouble(array[1]);
        m_Z = Convert.ToDouble(array[2]);
    }
}
