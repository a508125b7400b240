/*
 * Mutable counterpart of an ILuminaireImmutable, with one public get/set property for each
 * luminaire value. The copy constructor copies scalar and string values, gives DirectRatios its
 * own array, and turns Metadata, each equipment and each light-emitting object into its own
 * serializable object. The remaining reference values, such as the text dictionaries, LampPosition
 * and Geometry, are assigned exactly as the luminaire returns them. The parameterless constructor
 * leaves every property at its default, with null references and zeros, for code that fills in the
 * setters itself.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Serializable;

public sealed class LuminaireSerializable
{
    public LuminaireSerializable()
    {
    }

    /// <summary>
    /// The luminaire must not be null. Its DirectRatios is read for its length, and its Equipments
    /// and Leos are passed to Select, which throws ArgumentNullException on a null source. A null
    /// Metadata fails inside MetadataSerializable's constructor.
    /// </summary>
    public LuminaireSerializable(ILuminaireImmutable luminaire)
    {
        this.Manufacturer = luminaire.Manufacturer;
        this.ProductName = luminaire.ProductName;
        this.ProductNumber = luminaire.ProductNumber;
        this.ProductFamily = luminaire.ProductFamily;
        this.ImageFilename = luminaire.ImageFilename;
        this.DrawingFilename = luminaire.DrawingFilename;
        this.Length = luminaire.Length;
        this.Width = luminaire.Width;
        this.Height = luminaire.Height;
        this.DownwardFluxFraction = luminaire.DownwardFluxFraction;
        this.LightOutputRatio = luminaire.LightOutputRatio;
        this.ColorConstant = luminaire.ColorConstant;

        // Clone Dirc
        this.DirectRatios = new double[luminaire.DirectRatios.Length];
        // The new array belongs to this object, so later edits to it do not reach the luminaire's
        // array. Its length was taken from the source, so every element is copied.
        System.Array.Copy(luminaire.DirectRatios, this.DirectRatios, this.DirectRatios.Length);

        this.ElxControlGear = luminaire.ElxControlGear;
        this.ElxMountingPosition = luminaire.ElxMountingPosition;
        this.ElxMountingMode = luminaire.ElxMountingMode;
        this.ElxSchockProtection = luminaire.ElxSchockProtection;
        this.ElxSafetyDefinitions = luminaire.ElxSafetyDefinitions;
        this.ElxSpecificSuitability = luminaire.ElxSpecificSuitability;
        this.IesMaintenanceCategory = luminaire.IesMaintenanceCategory;
        this.ElxIngressProtection = luminaire.ElxIngressProtection;
        this.Geometry = luminaire.Geometry;
        this.ElxShape = luminaire.ElxShape;
        this.ElxReflectorType = luminaire.ElxReflectorType;
        this.ElxLouvreType = luminaire.ElxLouvreType;
        this.ElxDiffuserType = luminaire.ElxDiffuserType;
        this.ElxDimensionalSuitability = luminaire.ElxDimensionalSuitability;
        this.ElxMaintenanceFactorCategory = luminaire.ElxMaintenanceFactorCategory;
        this.LampPosition = luminaire.LampPosition;
        this.DescriptionText = luminaire.DescriptionText;
        this.TenderText = luminaire.TenderText;

        this.Metadata = new MetadataSerializable(luminaire.Metadata);

        // Clone Equipments
        this.Equipments = luminaire.Equipments
            .Select(e => new EquipmentSerializable(e))
            .ToArray();

        // Clone Leos
        this.Leos = luminaire.Leos
            .Select(leo => new LightEmittingObjectSerializable(leo))
            .ToArray();
    }

    public double ColorConstant { get; set; }
    /// <summary>
    /// No copy is made for either text dictionary, so this property holds whatever dictionary the
    /// luminaire returned; entries are keyed by CultureInfo.
    /// </summary>
    public Dictionary<CultureInfo, string> DescriptionText { get; set; }
    public double[] DirectRatios { get; set; }
    public double DownwardFluxFraction { get; set; }
    public string DrawingFilename { get; set; }
    public int ElxControlGear { get; set; }
    public Core.BaseFormat.ElxDiffuserType ElxDiffuserType { get; set; }
    public Core.BaseFormat.ElxDimensionalSuitability ElxDimensionalSuitability { get; set; }
    public string ElxIngressProtection { get; set; }
    public Core.BaseFormat.ElxLouvreType ElxLouvreType { get; set; }
    public Core.BaseFormat.ElxMaintenanceFactorCategory ElxMaintenanceFactorCategory { get; set; }
    public int ElxMountingMode { get; set; }
    public int ElxMountingPosition { get; set; }
    public Core.BaseFormat.ElxReflectorType ElxReflectorType { get; set; }
    public int ElxSafetyDefinitions { get; set; }
    public int ElxSchockProtection { get; set; }
    public Core.BaseFormat.ElxShape ElxShape { get; set; }
    public int ElxSpecificSuitability { get; set; }
    public EquipmentSerializable[] Equipments { get; set; }
    public int IesMaintenanceCategory { get; set; }
    public string ImageFilename { get; set; }
    public double[] LampPosition { get; set; }
    public LdtGeometry Geometry { get; set; }
    public LightEmittingObjectSerializable[] Leos { get; set; }
    public double LightOutputRatio { get; set; }
    public double Height { get; set; }
    public double Length { get; set; }
    public double Width { get; set; }
    public string Manufacturer { get; set; }
    public MetadataSerializable Metadata { get; set; }
    public string ProductFamily { get; set; }
    public string ProductName { get; set; }
    public string ProductNumber { get; set; }
    public Dictionary<CultureInfo, string> TenderText { get; set; }
}
