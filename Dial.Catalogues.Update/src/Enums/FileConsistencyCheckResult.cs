namespace Dial.Catalogues.Update
{
    /// <summary>Whether a downloaded file has the size and checksum it was published with.</summary>
    public enum FileConsistencyCheckResult
    {
        Consistent,
        InvalidSize,
        InvalidChecksum
    }
}
