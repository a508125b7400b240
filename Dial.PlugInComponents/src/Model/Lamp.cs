/*
 * Plain data holder for one lamp as the plug-in components see it: numeric ratings and sizes,
 * catalogue texts, and back-references to the articles and equipment that use it. The two
 * back-reference lists start empty, so code can add to them without a null check; every other
 * property keeps its default (0, false or null) until it is set.
 */
namespace Dial.PlugInComponents.Model;

/// <summary>
/// A lamp (light source) and the articles and equipments that use it.
/// </summary>
public class Lamp : BaseArticle
{
    public int ColorIndex { get; set; }
    public int IntegratedBallast { get; set; }
    public int RequiredBallast { get; set; }
    public int ProductPictureID { get; set; }
    public List<Article> UsedInArticles { get; set; } = new();
    public List<Equipment> UsedInEquipment { get; set; } = new();
    public double Power { get; set; }
    public double Flux { get; set; }
    public double Efficacy { get; set; }
    public double HalfSpreadDivergence { get; set; }
    public double Length { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double LifeTime { get; set; }
    public double Voltage { get; set; }
    public string DCLampType { get; set; }
    public string ILCOS { get; set; }
    public string Zvei { get; set; }
    public string Manufacturer { get; set; }
    public string Socket { get; set; }
    public string Color { get; set; }
    public string ColorTemperature { get; set; }
    public string UtilityFrequency { get; set; }
    public string EanGtin { get; set; }
    public bool IsAbsolutePhotometry { get; set; }
}
