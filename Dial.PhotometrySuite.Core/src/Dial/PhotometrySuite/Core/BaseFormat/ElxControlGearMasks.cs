namespace Dial.PhotometrySuite.Core.BaseFormat
{
  /// <summary>
  /// ELX class of control gear masks.
  /// </summary>
  public class ElxControlGearMasks
  {
    /// <summary>
    /// ELX Additional Mask.
    /// </summary>
    public long AdditionalMask = 0xF << 24;

    /// <summary>
    /// ELX Ballast Mask.
    /// </summary>
    public long BallastMask = 0xFF;

    /// <summary>
    /// ELX Capacitor Mask.
    /// </summary>
    public long CapacitorMask = 0xF << 16;

    /// <summary>
    /// ELX Ignitor Mask.
    /// </summary>
    public long IgnitorMask = 0xF << 12;

    /// <summary>
    /// ELX Starter Mask.
    /// </summary>
    public long StarterMask = 0xF << 8;

    /// <summary>
    /// ELX Transformer Mask.
    /// </summary>
    public long TransformerMask = 0xF << 20;
  }
}
