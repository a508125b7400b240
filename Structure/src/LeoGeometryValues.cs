/*
 * Plain holder for a LEO's name, its 2D shape id and its size, position and rotation arrays; only
 * the name is set at construction.
 */
namespace Structure
{
	public class LeoGeometryValues
	{
		public LeoGeometryValues(string leoName)
		{
			LeoName = leoName;
		}
	public string LeoName { get; set; }
	public int	Shape2DId { get; set; }
	public double[] Size { get; set; }
	public double[] Position { get; set; }
    public double[] Rotation { get; set; }	
	}
}
