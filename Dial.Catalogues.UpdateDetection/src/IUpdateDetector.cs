using System;

namespace Dial.Catalogues.UpdateDetection
{
    /// <summary>
    /// Used to query whether an update is available.
    /// </summary>
    public interface IUpdateDetector
    {
        /// <summary>
        /// True means an update was found, false means none, null means the check failed.
        /// </summary>
        event Action<bool?> IsUpdateAvailable;

        void CheckForDatabaseUpdate();

        void AbortUpdateCheck();
    }
}
