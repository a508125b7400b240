namespace Dial.Catalogues.Update
{
    /// <summary>What went wrong in an update.</summary>
    public enum ErrorType
    {
        ConnectingUrl,
        Download,
        Exception,
        InvalidChecksum,
        InvalidSize,
        ExternalSetup
    }
}
