/*
 * Holds a read-only BUG rating outcome: the rating string, the cutoff type, the transverse and
 * longitudinal roadway classes and the per-zone flux list. The rating method returns the default
 * instance when rating fails, and a filled instance on success.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.IESNA;

/// <inheritdoc />
internal class BUGRatingTableResult : IBUGRatingTableResult
{
	/// <summary>Construction</summary>
    public BUGRatingTableResult()
    {
        // This default state signals a failed rating: "-", every class Undefined and an empty zone
        // list.
        this.BUGRating = "-";
        this.CutoffType = CutoffType.Undefined;
        this.Transverse = Transverse.Undefined;
        this.Longitudinal = Longitudinal.Undefined;
        this.SolidAngleResults = new List<SolidAngleResult>();
    }

    /// <summary>Construction</summary>
    /// <param name="cutoffType">The <see cref="CutoffType"/></param>
    /// <param name="transverseClass">The <see cref="Transverse"/></param>
    /// <param name="longitudinalClass">The <see cref="Longitudinal"/></param>
    /// <param name="solidAngleResults">The <see cref="IList{T}"/> of <see cref="SolidAngleResult"/></param>
    /// <param name="rating">The BUG rating</param>
    public BUGRatingTableResult(CutoffType cutoffType, Transverse transverseClass, Longitudinal longitudinalClass, IList<SolidAngleResult> solidAngleResults, string rating)
    {
        this.BUGRating = rating;
        this.CutoffType = cutoffType;
        this.Transverse = transverseClass;
        this.Longitudinal = longitudinalClass;
        // The list reference is stored as passed, so later changes to that list show through this
        // property.
        this.SolidAngleResults = solidAngleResults;
    }

	/// <inheritdoc />
	public string BUGRating { get; }

	/// <inheritdoc />
	public CutoffType CutoffType { get; }

	/// <inheritdoc />
	public Transverse Transverse { get; }

	/// <inheritdoc />
	public Longitudinal Longitudinal { get; }

	/// <inheritdoc />
	public IList<SolidAngleResult> SolidAngleResults { get; }

	/// <inheritdoc />
	public override string ToString()
	{
		// Formats as the rating, the cutoff type, then the L and T classes, separated by " > ".
		return $"{BUGRating} > {CutoffType} > L {Longitudinal} > T {Transverse}";
	}
}
