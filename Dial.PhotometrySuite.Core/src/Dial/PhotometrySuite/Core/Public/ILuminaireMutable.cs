/*
 * Writable luminaire model: each property of the read-only view is redeclared with new and a
 * setter, and metadata, equipments and light-emitting objects are narrowed to their mutable types.
 */
using Dial.PhotometrySuite.Core.BaseFormat;

namespace Dial.PhotometrySuite.Core.Public;

public interface ILuminaireMutable : ILuminaireImmutable
{
    public new string Manufacturer { get; set; }
    public new string ProductName { get; set; }
    public new string ProductNumber { get; set; }
    public new string ProductFamily { get; set; }
    public new LdtGeometry Geometry { get; set; }
    public new double Length { get; set; }
    public new double Width { get; set; }
    public new double Height { get; set; }
    public new double DownwardFluxFraction { get; set; }
    public new double LightOutputRatio { get; set; }
    public new double ColorConstant { get; set; }
    public new double[] DirectRatios { get; set; }
    public new string ImageFilename { get; set; }
    public new string DrawingFilename { get; set; }
    public new int ElxControlGear { get; set; }
    public new int ElxMountingPosition { get; set; }
    public new int ElxMountingMode { get; set; }
    public new int ElxSchockProtection { get; set; }
    public new int ElxSafetyDefinitions { get; set; }
    public new int ElxSpecificSuitability { get; set; }
    public new int IesMaintenanceCategory { get; set; }
    public new string ElxIngressProtection { get; set; }
    public new ElxShape ElxShape { get; set; }
    public new ElxReflectorType ElxReflectorType { get; set; }
    public new ElxLouvreType ElxLouvreType { get; set; }
    public new ElxDiffuserType ElxDiffuserType { get; set; }
    public new ElxDimensionalSuitability ElxDimensionalSuitability { get; set; }
    public new ElxMaintenanceFactorCategory ElxMaintenanceFactorCategory { get; set; }
    public new double[] LampPosition { get; set; }
    /// <summary>
    /// Setting a text dictionary replaces the whole per-culture map, not one language; to change
    /// one text, edit the existing dictionary instead.
    /// </summary>
    public new Dictionary<System.Globalization.CultureInfo, string> DescriptionText { get; set; }
    public new Dictionary<System.Globalization.CultureInfo, string> TenderText { get; set; }
    public new IMetadataMutable Metadata { get; set; }
    public new IList<IEquipmentMutable> Equipments { get; set; }
    public new IList<ILightEmittingObjectMutable> Leos { get; set; }

    /// <summary>
    /// AddEquipment takes no arguments, so the values of the new entry have to be set afterwards
    /// through Equipments.
    /// </summary>
    public void AddEquipment();
    /// <summary>
    /// Picks its target by index and defaults to the first light-emitting object and the first
    /// equipment; when a luminaire has several of either, pass the indexes explicitly.
    /// </summary>
    public void SetOtherTotalFlux(double totalFlux, int leoIdx = 0, int equipmentIdx = 0);
}
