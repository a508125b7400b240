namespace Structure
{
    using System;

    /// <summary>
    /// Informs about a write access to the database while the database connection is closed.
    /// </summary>
    public class DatabaseIsClosedExeption : Exception
    {
        /// <summary>
        /// Initializes a new instance of the DatabaseIsClosedExeption class.
        /// </summary>
        public DatabaseIsClosedExeption()
            : base()
        {
        }
    }
}
