namespace Structure.PhotometryCorrection.Interface
{
    /// <summary>
    /// Photometry corrections (relative to absolute, I-table correction); nothing calls through
    /// this interface, so it declares no members.
    /// </summary>
    public interface IPhotometryModifier
    {
    }
}
