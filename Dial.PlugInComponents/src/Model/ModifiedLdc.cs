namespace Dial.PlugInComponents.Model;

/// <summary>
/// The light distribution that an accessory combination gives a light-emitting object or an equipment.
/// </summary>
public class ModifiedLdc
{
    public Article UsedInArticle { get; set; }
    public AccessoryCombi AccessoryCombi { get; set; }
    public int ModifiedLdcFileId { get; set; }
    public LdcGeometry UsedInGeometry { get; set; }
}
