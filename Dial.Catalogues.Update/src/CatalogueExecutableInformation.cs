using System;
using System.Diagnostics;
using System.IO;

namespace Dial.Catalogues.Update
{
/// <summary>
/// Provides the information needed to ensure the correct
/// executable is updated and started.
/// </summary>
public class CatalogueExecutableInformation
{
    /// <summary>
    /// Null when no process, or more than one, matched the executable name.
    /// </summary>
    private int?        m_CatalogueProcessId = null;
    private string      m_CataloguePath      = "";
    private string      m_CatalogueExecutableFileName = "";
    private string      m_CatalogueStartParameter     = "";
    private string      m_CatalogueVersion   = "0.0.0.0";

    /// <summary>
    /// Constructs a blank catalogue executable object.
    /// </summary>
    public CatalogueExecutableInformation()
    {
    }

    /// <summary>
    /// Constructs a catalogue executable object with the specified path, name, and startup-
    /// parameter initialised.
    /// </summary>
    /// <param name="catalogueExecutableFileName">
    /// The complete path and filename of the executable.
    /// </param>
    /// <param name="catalogueStartParameter">
    /// Command-line parameters to use for starting the executable program.
    /// </param>
    public CatalogueExecutableInformation(string catalogueExecutableFileName,
                                          string catalogueStartParameter)
    {
        m_CataloguePath               = Path.GetDirectoryName(catalogueExecutableFileName);
        m_CatalogueExecutableFileName = Path.GetFileName(catalogueExecutableFileName);
        m_CatalogueStartParameter     = catalogueStartParameter;

        // GetVersionInfo throws FileNotFoundException when the file does not exist, so
        // construction fails for a path that is not yet on disk.
        FileVersionInfo executableFileVersionInformation
                            = FileVersionInfo.GetVersionInfo(catalogueExecutableFileName);

        m_CatalogueVersion = executableFileVersionInformation.ProductVersion;

        // The match is by process name only, so a same-named program from another folder counts.
        // Only a single match records an Id.
        Process [] processes =
            Process.GetProcessesByName(Path.GetFileNameWithoutExtension(catalogueExecutableFileName));
        if( processes.Length == 1)
        {
            m_CatalogueProcessId = processes [0].Id;
        }
    } // CatalogueExecutableInformation

    /// <summary>
    /// Identifies the executable file to update. This must be a complete path
    /// and filename.
    /// </summary>
    public string Executable
    {
        // On a blank object this combines two empty strings and yields an empty path.
        get { return Path.Combine(m_CataloguePath, m_CatalogueExecutableFileName); }

        set
        {
            // Null or empty is ignored silently, and all earlier values are kept.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            m_CataloguePath               = Path.GetDirectoryName(value);
            m_CatalogueExecutableFileName = Path.GetFileName(value);

            FileVersionInfo executableFileVersionInformation
                            = FileVersionInfo.GetVersionInfo(value);

            m_CatalogueVersion = executableFileVersionInformation.ProductVersion;

            Process[] processes
                = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(value));
            // With zero or several matches, ProcessId keeps whatever it held before, possibly an
            // Id taken from a previous executable.
            if (processes.Length == 1)
            {
                m_CatalogueProcessId = processes[0].Id;
            }
        }
    } // Executable

    public string ExecutablePath
    {
        get { return m_CataloguePath;}
    }

    public string ExecutableFileName
    {
        get { return m_CatalogueExecutableFileName;}
    }

    /// <summary>
    /// Provides the version number of the executable file.
    /// </summary>
    public string Version
    {
        get { return m_CatalogueVersion; }
        set { m_CatalogueVersion = value; }
    }

    /// <summary>
    /// Identifies the command-line parameters that should be used when
    /// starting the executable program. This can be set to an empty string
    /// if no command-line parameters are required.
    /// </summary>
    public string StartParameter
    {
        get { return m_CatalogueStartParameter; }
        set { m_CatalogueStartParameter = value; }
    }

    /// <summary>
    /// This integer represents the unique identifier of the currently running
    /// instance of the executable. A null value in this property indicates that
    /// the executable is not currently running.
    /// </summary>
    public int? ProcessId
    {
        get { return m_CatalogueProcessId; }
        set { m_CatalogueProcessId = value; }
    }
} // CatalogueExecutableInformation
} // Dial.Catalogues.Update
