/*
 * Describes a dash pattern as a solid run followed by a gap, printed as "solid gap".
 */
namespace Dial.PhotometrySuite.Charts.DataInterface;

public struct DashStyle
{
    /// <summary>
    /// Arguments come solid first, in the order ToString prints them, so new DashStyle(4, 2) prints
    /// "4 2".
    /// </summary>
    public DashStyle(int solid, int gap)
    {
        Gap   = gap;
        Solid = solid;
    }

    public int Gap   { get; set; }
    public int Solid { get; set; }

    public override string ToString()
    {
        return $"{Solid} {Gap}";
    }
}
