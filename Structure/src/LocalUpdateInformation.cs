/*
 * Serializable record of the last update check: checksum, download URL, priority, check time,
 * information text and version found. Every field has a starting value, so an instance that was
 * never filled can still be read and saved.
 */
using System;

namespace Structure
{
    #region LocalUpdateInformation

    /// <summary>
    /// Saves the version information of a previous update check
    /// </summary>
    [Serializable]
    public class LocalUpdateInformation
    {
        public LocalUpdateInformation()
        {
        }

        private string m_LastCheckSum = string.Empty;
        public string LastCheckSum
        {
            get { return m_LastCheckSum; }
            set { m_LastCheckSum = value; }
        }

        private string m_LastDownloadURL = string.Empty;
        public string LastDownloadURL
        {
            get { return m_LastDownloadURL; }
            set { m_LastDownloadURL = value; }
        }

        /// <summary>
        /// Priority is 5 until a check stores its own value.
        /// </summary>
        private int m_LastPriority = 5;
        public int LastPriority
        {
            get { return m_LastPriority; }
            set { m_LastPriority = value; }
        }

        /// <summary>
        /// DateTime.MinValue means no check has been recorded yet, and it compares earlier than any
        /// real check time.
        /// </summary>
        private DateTime m_LastUpdateCheck = DateTime.MinValue;
        public DateTime LastUpdateCheck
        {
            get { return m_LastUpdateCheck; }
            set { m_LastUpdateCheck = value; }
        }
 
        private string m_LastUpdateInformation = string.Empty;
        public string LastUpdateInformation
        {
            get { return m_LastUpdateInformation; }
            set { m_LastUpdateInformation = value; }
        }

        private string m_LastVersionFound = "0.0.0.0";
        public string LastVersionFound
        {
            get { return m_LastVersionFound; }
            set { m_LastVersionFound = value; }
        }
    }
    #endregion
}
