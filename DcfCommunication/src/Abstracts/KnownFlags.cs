namespace DcfCommunication.Abstracts;

/// <summary>
/// Flags clients register with, used to find each other.
/// </summary>
public static class KnownFlags
{
    /// <summary>
    /// Sent by this tool when it registers.
    /// </summary>
    public const string OfferUld = "OfferULD";
    public const string SaveLuminaire = "SaveLuminaire";

    /// <summary>
    /// This is the Dialux Project accepting ULDs
    /// </summary>
    public const string AcceptUld = "AcceptULD";
}
