/*
 * Writable metadata view with setters for each field.
 */
namespace Dial.PhotometrySuite.Core.Public;

public interface IMetadataMutable : IMetadataImmutable
{
    public new string Filename { get; set; }
    public new string FileInfos { get; set; }
    public new string Laboratory { get; set; }
    public new string ReportNumber { get; set; }
    public new string MeasuringDate { get; set; }
    public new string DateAndOperator { get; set; }
    public new double[] NearfieldDistances { get; set; } // in cm
    public new double Tilt { get; set; }
    /// <summary>
    /// RawInformation widens from IReadOnlyDictionary to IDictionary, so entries can be added or
    /// removed, not only the whole map replaced.
    /// </summary>
    public new IDictionary<string, List<string>> RawInformation { get; set; }
}
