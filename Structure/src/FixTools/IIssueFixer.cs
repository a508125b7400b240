namespace Structure.FixTools
{
    /// <summary>
    /// A one-shot database upgrade step.
    /// </summary>
    public interface IIssueFixer
    {
        /// <summary>
        /// True when the database still needs this fix.
        /// </summary>
        bool UpdateRequired();

        void FixIssue(string pathToDatabaseToUpdate);
    }
}
