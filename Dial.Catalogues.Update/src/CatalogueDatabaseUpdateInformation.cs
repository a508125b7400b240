/*
 * Serializable description of one catalogue database update. It holds the list of files that make
 * up the update, a text description, and a flag saying whether the application has to be closed
 * for the update.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dial.Catalogues.Update
{
[Serializable]
public class CatalogueDatabaseUpdateInformation
{
    /// <summary>
    /// The list starts empty rather than null, but the setter accepts any list, null included.
    /// </summary>
    private List<CatalogueDatabaseUpdateFileInformation> m_UpdateFiles
                            = new List<CatalogueDatabaseUpdateFileInformation>();

    private string      m_UpdateDescription = string.Empty;

    /// <summary>
    /// OptionalField lets serialized data that lacks this field still deserialize; the field is
    /// then left at false.
    /// </summary>
    [OptionalField]
    private bool        m_DialuxCloseRequired = false;

    public CatalogueDatabaseUpdateInformation()
    {}

    public List<CatalogueDatabaseUpdateFileInformation> UpdateFiles
    {
        get { return m_UpdateFiles; }
        set { m_UpdateFiles = value; }
    }

    public string UpdateDescription
    {
        get { return m_UpdateDescription; }
        set { m_UpdateDescription = value; }
    }

    public bool DialuxCloseRequired
    {
        get { return m_DialuxCloseRequired; }
        set { m_DialuxCloseRequired = value; }
    }
} // CatalogueDatabaseUpdateInformation
} // Dial.Catalogues.Update
