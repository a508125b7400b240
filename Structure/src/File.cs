namespace Structure
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using Dial.Security.Cryptography;
    using StructureEnums;

    [Serializable]
    public class File : BasicObject, ICloneable
    {
        /// <summary>
        /// Fields instead of info values, so Clone copies them through binary serialization along
        /// with the base state.
        /// </summary>
        private string m_FileName;
        private int m_FileNameID;
        private int m_FileContentID;
        private byte[] m_BinaryContent;
        private string m_Checksum;
        private int m_FileCategory;
        #region Public Methods
        /// <summary>
        /// Erstellt eine Kopie des Files
        /// </summary>
        /// <returns></returns>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public object Clone()
        {            
            object o;
            // A full serialize and deserialize round trip gives a deep copy, including the byte
            // content and VolatileTag if that object is serializable; otherwise Serialize throws.
            MemoryStream mem = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(mem, this);
            mem.Position = 0;
            o = formatter.Deserialize(mem);
            mem.Close();            
            return o;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the category of this file.
        /// </summary>
        /// <value>The file category.</value>
        public int FileCategory
        {
            get
            {
                return m_FileCategory;
            }

            set
            {
                m_FileCategory = value;
            }
        }

        /// <summary>
        /// Gets or sets the language ID of this file if data sheet.
        /// </summary>
        /// <value>The language ID.</value>
        public int LanguageID
        {
            get
            {
                // The language is kept as a double info value and truncated to int on reading; 0
                // when not set.
                return (int)GetDialDefinedInfoValue(InfoTypes.LanguageID, 0d);
            }

            set
            {
                SetDialDefinedInfoValue(InfoTypes.LanguageID, (double)value);
            }
        }

        /// <summary>
        /// Represents the binary content of the file. Setting it computes the checksum.
        /// </summary>
        public byte[] BinaryContent
        {
            get
            {
                return m_BinaryContent;
            }

            set
            {
                // The checksum follows the content on every set; a null content gives an empty
                // checksum, while a file built without content keeps a null checksum.
                m_BinaryContent = value;
                if (m_BinaryContent != null)
                {
                    m_Checksum = MD5Hash.ComputeHash(m_BinaryContent);
                }
                else
                {
                    m_Checksum = string.Empty;
                }
            }
        }

        /// <summary>
        /// Represents the Filename of the file with the path if an exists
        /// </summary>
        public string FileName
        {
            get
            {
                return m_FileName;
            }

            set
            {
                m_FileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the file content ID.
        /// </summary>
        /// <value>The file content ID.</value>
        public int FileContentID
        {
            get
            {
                return m_FileContentID;
            }

            set
            {
                m_FileContentID = value;
            }
        }

        /// <summary>
        /// Represents the checksum calculated for this file. In case the
        /// file content is set, a checksum is automatically computed.
        /// </summary>
        public string Checksum
        {
            get
            {
                return m_Checksum;
            }

            internal set
            {
                m_Checksum = value;
            }
        }

        /// <summary>
        /// Represents the Volatile tag
        /// </summary>
        public object VolatileTag { get; set; }

        /// <summary>
        /// Gets or sets the file name ID.
        /// </summary>
        /// <value>The file name ID.</value>
        public int FileNameID
        {
            get
            {
                return m_FileNameID;
            }

            set
            {
                m_FileNameID = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the internally used file name. Returns an empty string if 
        /// there is no internal name for this file.
        /// </summary>
        /// <value>The name of the internal file.</value>
        public string InternalName
        {
            get
            {
                return GetDialDefinedInfoValue(InfoTypes.InternalFileName, string.Empty);
            }

            set
            {
                this.SetDialDefinedInfoValue(InfoTypes.InternalFileName, value);
            }
        }
        #endregion // Properties
        #region Constructors / Destructor
        /// <summary>
        /// Initializes a new instance of the File class.
        /// </summary>
        public File()
        {
            NodeType = (int)TreeStructureTypes.ObjectFile;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="File"/> class.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        public File(string fileName)
        {
            FileName = fileName;
            NodeType = (int)TreeStructureTypes.ObjectFile;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="File"/> class.
        /// </summary>
        /// <param name="binaryContent">Binary content of the file.</param>
        public File(byte[] binaryContent)
        {
            // Set through the property so the checksum is computed at construction.
            BinaryContent = binaryContent;
            NodeType = (int)TreeStructureTypes.ObjectFile;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="File"/> class.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <param name="binaryContent">Binary content of the file.</param>
        public File(string fileName, byte[] binaryContent)
        {
            FileName = fileName;
            BinaryContent = binaryContent;
            NodeType = (int)TreeStructureTypes.ObjectFile;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="File"/> class.
        /// </summary>
        /// <param name="id">The ID of the file.</param>
        /// <param name="fileName">The name of the file.</param>
        /// <param name="binaryContent">Binary content of the file.</param>
        public File(int id, string fileName, byte[] binaryContent)
        {
            ID = id;
            FileName = fileName;
            BinaryContent = binaryContent;
            NodeType = (int)TreeStructureTypes.ObjectFile;
        }
        #endregion
    }
}
