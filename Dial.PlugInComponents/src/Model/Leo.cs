namespace Dial.PlugInComponents.Model;

/// <summary>
/// A light-emitting object of an article.
/// </summary>
public class Leo : LdcGeometry
{
    public string Socket { get; set; }
    public bool UseLampOrEquipmentPhotometry { get; set; }
    public double SizeX { get; set; }
    public double SizeY { get; set; }
    public double SizeZ { get; set; }
    public int Shape { get; set; }
    public bool IsEmergency { get; set; }
}
