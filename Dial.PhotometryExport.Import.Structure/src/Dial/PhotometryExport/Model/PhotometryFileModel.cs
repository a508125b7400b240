using Dial.Dialux.UnifiedLuminaireData;
using Dial.PhotometryExport.Model.Enumerations;
using StructureEnums;

namespace Dial.PhotometryExport.Model;

/// <summary>
/// One photometry file to write: headers, geometry in mm, lamp sets, the photometry file's bytes
/// and where to write it. Two models are equal when they hold the same photometry for the same
/// file path; the hash code rests on the photometry alone, as the importer changes the path of a
/// model it has already stored.
/// </summary>
public class PhotometryFileModel
{
    public string Manufacturer { get; set; }

    public string ArticleName { get; set; }

    public string ArticleNumber { get; set; }

    /// <summary>The file to write, without the extension of the format.</summary>
    public string FilePath { get; set; }

    public FileType ExportFileTypes { get; set; }

    public bool OverwriteDateAndOperator { get; set; }

    /// <summary>Rotation of the G0 plane in degrees.</summary>
    public double G0Rotation { get; set; }

    /// <summary>The LDT or IES file as stored in the database.</summary>
    public byte[] PhotometryData { get; set; }

    public List<EquipmentModel> EquipmentModels { get; set; } = new List<EquipmentModel>();

    public Shape3D CaseShape { get; set; }

    public Shape2D LeoShape { get; set; }

    public double CaseWidth { get; set; }

    public double CaseLength { get; set; }

    public double CaseHeight { get; set; }

    public double LeoWidth { get; set; }

    public double LeoLength { get; set; }

    public double HeightC0 { get; set; }

    public double HeightC90 { get; set; }

    public double HeightC180 { get; set; }

    public double HeightC270 { get; set; }

    /// <summary>A copy with copies of the lamp sets.</summary>
    public PhotometryFileModel Clone()
    {
        var clone = (PhotometryFileModel)MemberwiseClone();
        clone.EquipmentModels = EquipmentModels.Select(model => model.Clone()).ToList();
        return clone;
    }

    public override bool Equals(object obj)
    {
        return obj is PhotometryFileModel other
               && FilePath == other.FilePath
               && (PhotometryData ?? new byte[0]).SequenceEqual(other.PhotometryData ?? new byte[0]);
    }

    public override int GetHashCode()
    {
        var hash = 17;
        foreach (var value in PhotometryData ?? new byte[0])
        {
            hash = hash * 31 + value;
        }
        return hash;
    }
}
