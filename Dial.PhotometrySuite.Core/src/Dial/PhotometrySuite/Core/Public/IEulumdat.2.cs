/*
 * Read-only surface of one Eulumdat record, split into header fields and the photometric arrays.
 */
namespace Dial.PhotometrySuite.Core.Public;

public interface IEulumdat
{
    #region header
    public string Manufacturer { get; }
    public LdtGeometry Geometry { get; }
    public LdtSymmetry Symmetry { get; }
    public int CCount { get; }
    public double CIncrement { get; }
    public int GCount { get; }
    public double GIncrement { get; }
    public string ReportNumber { get; }
    public string ArticleDescription { get; }
    public string ArticleNumber { get; }
    public string Filename { get; }
    public string Operator { get; }
    public double LuminaireLength { get; }
    public double LuminaireWidth { get; }
    public double LuminaireHeight { get; }
    public double LeoLength { get; }
    public double LeoWidth { get; }
    /// <summary>
    /// Heights of the light-emitting object are given separately for the C0, C90, C180 and C270
    /// directions.
    /// </summary>
    public double LeoHeightC0 { get; }
    public double LeoHeightC90 { get; }
    public double LeoHeightC180 { get; }
    public double LeoHeightC270 { get; }
    public double DownwardFluxFraction { get; }
    public double LightOutputRatio { get; }
    public double ConversionFactor { get; }
    public double TiltDuringMeasurement { get; }
    /// <summary>
    /// EquipmentCount and Equipments are separate members; nothing in this interface ties the count
    /// to the list length, so implementations have to keep them consistent.
    /// </summary>
    public int EquipmentCount { get; }
    public IList<IEulumdatEquipment> Equipments { get; }
    #endregion

    #region photometry
    public double[] DirectRatios { get; }
    public double[] CAngles { get; }
    public double[] GAngles { get; }
    /// <summary>
    /// I values by default relative, i.e. cd/klm
    /// </summary>
    public double[] Intensities { get; }
    /// <summary>
    /// Tells whether Intensities hold absolute values rather than the default relative cd/klm noted
    /// above.
    /// </summary>
    public bool IsAbsolutePhotometry { get; }
    #endregion
}
