/*
 * Holds a replacement URL for the update information file and its checksum; the update manager
 * follows the redirect only when the checksum matches the URL's MD5 hash.
 */
using System;

namespace Dial.Catalogues.Update
{
    [Serializable]
    public class UrlRedirectInformation
    {
        #region " Fields "

        private string m_Url;
        private string m_UrlCheckSum;

        #endregion
        
        #region " Properties "

        public string Url
        {
            get => m_Url;
            set => m_Url = value;
        }
        
        public string UrlCheckSum
        {
            get => m_UrlCheckSum;
            set => m_UrlCheckSum = value;
        }

        #endregion
    }
}
