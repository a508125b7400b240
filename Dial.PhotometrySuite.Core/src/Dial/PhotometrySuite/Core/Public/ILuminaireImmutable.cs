/*
 * Read-only model of a whole luminaire: product identity, outer dimensions, flux ratios, Eulumdat
 * extension codes, texts per culture, metadata, and lists of equipments and light-emitting
 * objects. Several extension fields are plain int codes, while others use dedicated enums.
 */
using Dial.PhotometrySuite.Core.BaseFormat;

namespace Dial.PhotometrySuite.Core.Public;

public interface ILuminaireImmutable
{
    public string Manufacturer { get; }
    public string ProductName { get; }
    public string ProductNumber { get; }
    public string ProductFamily { get; }
    public double Length { get; }
    public double Width { get; }
    public double Height { get; }
    public double DownwardFluxFraction { get; }
    public double LightOutputRatio { get; }
    public double ColorConstant { get; }
    public double[] DirectRatios { get; }
    public string ImageFilename { get; }
    public string DrawingFilename { get; }

    public int ElxControlGear { get; } // Eulumdat extension: Steuergerät / Treiber
    public int ElxMountingPosition { get; } // Eulumdat extension: Montageposition
    public int ElxMountingMode { get; } // Eulumdat extension: Montageart
    public int ElxSchockProtection { get; } // Eulumdat extension: Schlagprüfung
    public int ElxSafetyDefinitions { get; } // Eulumdat extension: Sicherheitsbestimmungen
    public int ElxSpecificSuitability { get; } // Eulumdat extension: Spezielle Eignung
    public int IesMaintenanceCategory { get; } // IES TM-15
    public string ElxIngressProtection { get; } // Eulumdat extension: Schutzart
    public LdtGeometry Geometry { get; }
    public ElxShape ElxShape { get; }
    public ElxReflectorType ElxReflectorType { get; }
    public ElxLouvreType ElxLouvreType { get; }
    public ElxDiffuserType ElxDiffuserType { get; }
    public ElxDimensionalSuitability ElxDimensionalSuitability { get; }
    public ElxMaintenanceFactorCategory ElxMaintenanceFactorCategory { get; }
    public double[] LampPosition { get; } // CartesianHelper.Vector in Public API for compability
    /// <summary>
    /// Description and tender texts are keyed by CultureInfo, so one luminaire can carry one text
    /// per language; a language without text is simply missing from the dictionary.
    /// </summary>
    public Dictionary<System.Globalization.CultureInfo, string> DescriptionText { get; }
    public Dictionary<System.Globalization.CultureInfo, string> TenderText { get; }
    public IMetadataImmutable Metadata { get; }
    /// <summary>
    /// Equipments and Leos are lists of read-only views; edits go through ILuminaireMutable, which
    /// narrows both lists to mutable element types.
    /// </summary>
    public IList<IEquipmentImmutable> Equipments { get; }
    public IList<ILightEmittingObjectImmutable> Leos { get; }
}
