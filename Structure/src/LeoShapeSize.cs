/*
 * Plain holder of a 2D shape id with decimal coordinates and width, length and diameter values.
 */
namespace Structure
{
	public class LeoShapeSize
	{
		public int Shape2DId { get; set; }
		public decimal X { get; set; }
		public decimal Y { get; set; }
		public decimal Z { get; set; }
		public decimal Width { get; set; }
		public decimal Length { get; set; }
		public decimal Diameter { get; set; }
	}
}
