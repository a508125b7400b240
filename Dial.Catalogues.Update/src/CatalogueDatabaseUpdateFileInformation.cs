/*
 * Holds the description of one file that belongs to a catalogue database update: the kind of
 * update file, where it is downloaded from, and the origin file's name, version, size and
 * checksum. Every string field starts non-null, so a freshly built instance never returns null
 * until a caller assigns null. The setters store whatever they are given, without any check. The
 * class is marked serializable, so its private fields are what gets persisted.
 */
using System;

namespace Dial.Catalogues.Update
{
[Serializable]
public class CatalogueDatabaseUpdateFileInformation
{
     private CatalogueDatabaseUpdateFileType
                         m_UpdateFileType;

     private string      m_DownloadUrl = "";

     private string      m_OriginFileName = "";

     /// <summary>
     /// The default has four dot-separated parts, the same shape as the other version strings in
     /// this namespace.
     /// </summary>
     private string      m_OriginFileVersion
                                   = "0.0.0.0";

     /// <summary>
     /// Starts at zero until a size is assigned.
     /// </summary>
     private long         m_OriginFileSize;

     private string      m_OriginFileChecksum = "";


     public CatalogueDatabaseUpdateFileInformation()
     {}

     public CatalogueDatabaseUpdateFileType UpdateFileType
     {
         get { return m_UpdateFileType; }
         set { m_UpdateFileType = value; }
     }

     public string DownloadUrl
     {
         get { return m_DownloadUrl; }
         set { m_DownloadUrl = value; }
     }

     public string OriginFileName
     {
         get { return m_OriginFileName; }
         set { m_OriginFileName = value; }
     }

     public string OriginFileVersion
     {
         get { return m_OriginFileVersion; }
         set { m_OriginFileVersion = value; }
     }

     public long OriginFileSize
     {
         get { return m_OriginFileSize; }
         set { m_OriginFileSize = value; }
     }

     public string OriginFileChecksum
     {
         get { return m_OriginFileChecksum; }
         set { m_OriginFileChecksum = value; }
     }

} // CatalogueDatabaseUpdateFileInformation
} // Dial.Catalogues.Update
