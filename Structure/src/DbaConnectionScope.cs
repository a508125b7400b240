namespace Structure
{
    using System;
    using System.Data;

    /// <summary>
    /// Provides a simple scope that opens a dabase connection if not already open
    /// and automatically restore the old connection state at the end of its life.
    /// </summary>
    public class DbaConnectionScope : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the DbaConnectionScope class.
        /// </summary>
        /// <param name="dba">The DBA.</param>
        public DbaConnectionScope(DBA dba)
        {
            // The scope closes on dispose only what it opened here, so nested scopes on one DBA
            // leave an outer open connection untouched.
            Dba = dba;

            WasOpen = true;
            // Any state other than Open, including Broken or Connecting, counts as closed and
            // triggers an open call.
            if (Dba.State != ConnectionState.Open)
            {
                WasOpen = false;
                Dba.OpenDBConnection();
            }
        }

        #region Properties

        /// <summary>
        /// Gets the dba.
        /// </summary>
        /// <value>
        /// The dba.
        /// </value>
        public DBA Dba { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the database was already open.
        /// </summary>
        /// <value>
        ///   <c>true</c> if it was already open; otherwise, <c>false</c>.
        /// </value>
        public bool WasOpen { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // First, if it was closed befor, close it.
            if (!WasOpen)
            {
                // Runs only when this scope did the opening, which restores the state seen at
                // construction; a dispose without a matching open never closes a shared
                // connection.
                Dba.CloseDBConnection();
            }
        }

        #endregion
    }
}
