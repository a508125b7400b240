using System.Collections.Generic;

namespace Dial.PhotometrySuite.Core.BaseFormat
{
  /// <summary>
  /// Represents a halflane of a far-field light distribution.
  /// </summary>
  public class Halfplane
  {
    /// <summary>
    /// Intensities stays null until SetIntensities is called. The copy constructor throws on such a
    /// source, because new List&lt;T&gt;(null) throws.
    /// </summary>
    public Halfplane(double cInDegree)
    {
      Angle = cInDegree;
    }

    /// <summary>
    /// Creates an instance of the <see cref="Halfplane" />.
    /// </summary>
    /// <param name="cInDegree">Azimuth angle (C-Angle).</param>
    /// <param name="intensities">Intensities.</param>
    public Halfplane(double cInDegree, IList<double> intensities)
    {
      Angle = cInDegree;
      // The list is kept by reference, so later changes by the caller show here.
      Intensities = intensities;
    }

    public Halfplane(double cInDegree, Halfplane halfplane)
    {
      Angle = cInDegree;
      // Copies the list, so the new half-plane does not share intensities with the source.
      Intensities = new List<double>(halfplane.Intensities);
    }

    /// <summary>
    /// Gets the azimuth angle in degree (C-Angle).
    /// </summary>
    public double Angle { get; set; }

    /// <summary>
    /// Gets the intensities.
    /// </summary>
    public IList<double> Intensities { get; private set; }

    public override string ToString()
    {
      // An IList interpolated into a string prints its type name, not the values.
      return $"Angle {Angle}°, {Intensities}";
    }

    public void SetIntensities(IList<double> intensities)
    {
      Intensities = intensities;
    }
  }
}
