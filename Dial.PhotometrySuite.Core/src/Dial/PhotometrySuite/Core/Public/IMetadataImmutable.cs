/*
 * Read-only measurement metadata: file and laboratory identification, near-field distances in cm,
 * tilt, and raw file information as a read-only map from key to a list of strings.
 */
namespace Dial.PhotometrySuite.Core.Public;

public interface IMetadataImmutable
{
    public string Filename { get; }
    public string FileInfos { get; }
    public string Laboratory { get; }
    public string ReportNumber { get; }
    public string MeasuringDate { get; }
    public string DateAndOperator { get; }
    public double[] NearfieldDistances { get; } // in cm
    public double Tilt { get; }
    public IReadOnlyDictionary<string, List<string>> RawInformation { get; }
}
