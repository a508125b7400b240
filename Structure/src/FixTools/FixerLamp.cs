/*
 * Holds a lamp's name, number, type, spectrum, colour, colour temperature, CRI, power and flux
 * next to its LampGeometry, and gives these values equality so two instances with the same values
 * compare and hash alike. Source is left out of both Equals and GetHashCode, so lamps that hold
 * different geometry objects but equal values count as equal.
 */
using static System.FormattableString;

namespace Structure.FixTools;

/// <summary>
/// Used as a wrapper to hold "just enough" information about a lamp.
/// </summary>
public class FixerLamp
{
	public LampGeometry Source { get; set; }

	public string Name { get; set; }

	public string Number { get; set; }

	public int LampType { get; set; }

	public int SpectrumId { get; set; }

	public string LightColor { get; set; }

	public string ColorTemperature { get; set; }

	public int Cri { get; set; }

	public double Power { get; set; }

	public double Flux { get; set; }

	/// <summary>
	/// Compares every value property except Source. The strings use ordinal string.Equals, so null
	/// equals null, and Power and Flux use double.Equals, under which NaN equals NaN.
	/// </summary>
	protected bool Equals(FixerLamp other)
	{
		return string.Equals(Name, other.Name) && string.Equals(Number, other.Number) && LampType == other.LampType && SpectrumId == other.SpectrumId && string.Equals(LightColor, other.LightColor) && string.Equals(ColorTemperature, other.ColorTemperature) && Cri == other.Cri && Power.Equals(other.Power) && Flux.Equals(other.Flux);
	}

	/// <inheritdoc />
	public override int GetHashCode()
	{
		// unchecked lets the multiply-by-397 and XOR chain wrap on overflow instead of throwing;
		// null strings add 0, in line with Equals treating two nulls as equal.
		unchecked
		{
			int hashCode = Name != null ? Name.GetHashCode() : 0;
			hashCode = (hashCode * 397) ^ (Number != null ? Number.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ LampType;
			hashCode = (hashCode * 397) ^ SpectrumId;
			hashCode = (hashCode * 397) ^ (LightColor != null ? LightColor.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ (ColorTemperature != null ? ColorTemperature.GetHashCode() : 0);
			hashCode = (hashCode * 397) ^ Cri;
			hashCode = (hashCode * 397) ^ Power.GetHashCode();
			hashCode = (hashCode * 397) ^ Flux.GetHashCode();
			return hashCode;
		}
	}

	/// <inheritdoc />
	public override bool Equals(object obj)
	{
		if (ReferenceEquals(null, obj))
		{
			return false;
		}
		if (ReferenceEquals(this, obj))
		{
			return true;
		}
		// Requires the exact same runtime type, so a FixerLamp never equals an instance of a
		// subclass and Equals stays symmetric.
		return obj.GetType() == GetType() && Equals((FixerLamp)obj);
	}

	public static bool operator ==(FixerLamp left, FixerLamp right)
	{
		// The static object.Equals handles a null on either side before calling the override, so
		// two null references compare equal.
		return Equals(left, right);
	}

	public static bool operator !=(FixerLamp left, FixerLamp right)
	{
		return !Equals(left, right);
	}
}
