namespace Dial.PhotometrySuite.Analytics.Public;

using Core.Public;
using System.Linq;

public struct PhotometryDataInfo
{
    public enum Dimension
    {
        /// <summary>
        /// In HVBeams the subdivision is often made in X
        /// </summary>
        X = 0,

        /// <summary>
        /// In LvBeams the subdivision is often made in Y
        /// </summary>
        Y = 1,

        Length = X,
        Width = Y
    }

    /// <summary>
    /// With no subdivisions, X is taken as the largest dimension.
    /// </summary>
    public PhotometryDataInfo(IPhotometryData photometryData) : this(photometryData, 0, Dimension.X)
    {
    }

    public PhotometryDataInfo(IPhotometryData photometryData, int numSubdivisions, Dimension idxMaxDimension)
    {
        PhotometryData = photometryData;
        // Leo is null when the data holds no light-emitting objects. The constructor throws if
        // photometryData itself is null.
        Leo = photometryData.ReadModel.Leos.FirstOrDefault();
        NumSubdivisions = numSubdivisions;
        IdxMaxDimension = idxMaxDimension;
    }

    public IPhotometryData PhotometryData { get; set; }
    public ILightEmittingObjectImmutable Leo { get; set; }
    public int NumSubdivisions { get; set; }
    public Dimension IdxMaxDimension { get; set; }
}
