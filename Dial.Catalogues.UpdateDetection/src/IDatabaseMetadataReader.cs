namespace Dial.Catalogues.UpdateDetection
{
    /// <summary>
    /// Interface that allows to read metadata from a specific database. Currently only needed for the UpdateDetection.
    /// </summary>
    public interface IDatabaseMetadataReader
    {
        /// <summary>
        /// Database timestamp that update indexes compare against to select relevant updates.
        /// </summary>
        long GetTimestamp();
    }
}
