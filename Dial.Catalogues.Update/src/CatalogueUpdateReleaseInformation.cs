/*
 * Serializable description of one release that can be downloaded: its URL, file name, size and
 * checksum, its version and priority, a description text, and a cut-off date with a flag for
 * ignoring it. It is a plain property bag, and every setter stores its value unchecked.
 */
using System;

namespace Dial.Catalogues.Update
{
[Serializable]
public class CatalogueUpdateReleaseInformation
{
    /// <summary>
    /// Url, FileName, FileChecksum and DescriptionText start as null, unlike Version.
    /// </summary>
    private string m_Url;
    private string m_FileName;
    private string m_Version = "0.0.0.0";
    /// <summary>
    /// Defaults to 5; the setter accepts any integer.
    /// </summary>
    private int    m_Priority = 5;
    private long   m_FileSize;
    private string m_FileChecksum;
    /// <summary>
    /// Defaults to true, so a new instance has its cut-off date ignored unless this is set to
    /// false.
    /// </summary>
    private bool   m_IgnoreReleaseCutOffDate = true;
    /// <summary>
    /// Read from the local clock when the instance is constructed, so each new object gets its own
    /// creation time as its default.
    /// </summary>
    private DateTime m_ReleaseCutOffDate = DateTime.Now;
    private string m_DescriptionText;

    public CatalogueUpdateReleaseInformation()
    {
    }

    public string Url
    {
        get { return m_Url; }
        set { m_Url = value; }
    }

    public string Version
    {
        get { return m_Version; }
        set { m_Version = value; }
    }

    public int Priority
    {
        get { return m_Priority; }
        set { m_Priority = value; }
    }

    /// <summary>
    /// Indicates whether the version has an expiry cut off
    /// date when it expires
    /// </summary>
    public bool IgnoreReleaseCutOffDate
    {
        get { return m_IgnoreReleaseCutOffDate; }
        set { m_IgnoreReleaseCutOffDate = value; }
    }

    public DateTime ReleaseCutOffDate
    {
        get { return m_ReleaseCutOffDate; }
        set { m_ReleaseCutOffDate = value; }
    }

    public string DescriptionText
    {
        get { return m_DescriptionText; }
        set { m_DescriptionText = value; }
    }

    public string FileName
    {
        get { return m_FileName; }
        set { m_FileName = value; }
    }

    public long FileSize
    {
        get { return m_FileSize; }
        set { m_FileSize = value; }
    }

    public string FileChecksum
    {
        get { return m_FileChecksum; }
        set { m_FileChecksum = value; }
    }
}
} // Dial.Catalogues.Update
