/*
 * Settable copy of an IMetadataImmutable. Strings and numbers are taken over as they are, while
 * NearfieldDistances and each RawInformation value are copied into new arrays, so those arrays are
 * not shared with the source.
 */
using System.Collections.Generic;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Serializable;

public sealed class MetadataSerializable
{
    public MetadataSerializable()
    {
    }

    public MetadataSerializable(IMetadataImmutable source)
    {
        this.Tilt = source.Tilt;
        this.Filename = source.Filename;
        this.FileInfos = source.FileInfos;
        this.Laboratory = source.Laboratory;
        this.ReportNumber = source.ReportNumber;
        this.MeasuringDate = source.MeasuringDate;
        this.DateAndOperator = source.DateAndOperator;

        // A null NearfieldDistances stays null here rather than becoming an empty array.
        if (source.NearfieldDistances != null)
        {
            this.NearfieldDistances = new double[source.NearfieldDistances.Length];
            System.Array.Copy(source.NearfieldDistances, this.NearfieldDistances, source.NearfieldDistances.Length);
        }

        this.RawInformation = new Dictionary<string, string[]>();

        // source.RawInformation must be non-null, or the foreach throws NullReferenceException;
        // each value array is copied with ToArray.
        foreach (var kvp in source.RawInformation)
        {
            this.RawInformation.Add(kvp.Key, kvp.Value.ToArray());
        }
    }

    public string DateAndOperator { get; set; }
    public string FileInfos { get; set; }
    public string Filename { get; set; }
    public string Laboratory { get; set; }
    public string MeasuringDate { get; set; }
    public double[] NearfieldDistances { get; set; }
    public Dictionary<string, string[]> RawInformation { get; set; }
    public string ReportNumber { get; set; }
    public double Tilt { get; set; }
}
