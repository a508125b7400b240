// The texts of both catalogue updaters, read from Resources.resx (manifest name
// Dial.Catalogues.Update.Resources.Resources) as a strongly typed resource class would.
using System.Globalization;
using System.Resources;

namespace Dial.Catalogues.Update.Resources
{
    /// <summary>
    /// Each property below reads the string whose key in the resx equals the property's own name,
    /// so renaming the property without the key, or the key without the property, makes the lookup
    /// miss.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Holds the manager once it is built; stays null until ResourceManager is first read.
        /// </summary>
        private static ResourceManager resourceManager;

        /// <summary>
        /// Built on first access with ??= and reused afterwards; the base name must equal the
        /// manifest name of the embedded resx, or every GetString below throws
        /// MissingManifestResourceException.
        /// </summary>
        internal static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("Dial.Catalogues.Update.Resources.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Null by default, in which case ResourceManager falls back to the current UI culture;
        /// setting it changes the language of every property below at its next read.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Looked up again on each read, so a change of Culture takes effect at once; GetString
        /// returns null when the key exists in none of the resource sets.
        /// </summary>
        internal static string CatalogueClosed => ResourceManager.GetString("CatalogueClosed", Culture);

        internal static string CatalogueDatabaseUpdateAborted => ResourceManager.GetString("CatalogueDatabaseUpdateAborted", Culture);

        internal static string CatalogueDatabaseUpdated => ResourceManager.GetString("CatalogueDatabaseUpdated", Culture);

        internal static string CatalogueIsStarted => ResourceManager.GetString("CatalogueIsStarted", Culture);

        internal static string CatalogueUpdateCatalogueInstallAborted => ResourceManager.GetString("CatalogueUpdateCatalogueInstallAborted", Culture);

        internal static string CatalogueUpdateCatalogueIsClosed => ResourceManager.GetString("CatalogueUpdateCatalogueIsClosed", Culture);

        internal static string CatalogueUpdateCatalogueIsStarted => ResourceManager.GetString("CatalogueUpdateCatalogueIsStarted", Culture);

        internal static string CatalogueUpdateCatalogueUpdated => ResourceManager.GetString("CatalogueUpdateCatalogueUpdated", Culture);

        internal static string CatalogueUpdateCatalogueWillBeClosed => ResourceManager.GetString("CatalogueUpdateCatalogueWillBeClosed", Culture);

        internal static string CatalogueUpdateCatalogueWillBeStarted => ResourceManager.GetString("CatalogueUpdateCatalogueWillBeStarted", Culture);

        internal static string CatalogueUpdateCutOffNotExpired => ResourceManager.GetString("CatalogueUpdateCutOffNotExpired", Culture);

        internal static string CatalogueUpdateDownloadAborted => ResourceManager.GetString("CatalogueUpdateDownloadAborted", Culture);

        internal static string CatalogueUpdateErrorConnectingUpdateLocation => ResourceManager.GetString("CatalogueUpdateErrorConnectingUpdateLocation", Culture);

        /// <summary>
        /// The key is matched character by character against the resx, so this spelling must stay
        /// the same in both places.
        /// </summary>
        internal static string CatalogueUpdateErrorWhileDownlaodingUpdateInfrmationFile => ResourceManager.GetString("CatalogueUpdateErrorWhileDownlaodingUpdateInfrmationFile", Culture);

        internal static string CatalogueUpdateErrorWhileDownloadingSetupFile => ResourceManager.GetString("CatalogueUpdateErrorWhileDownloadingSetupFile", Culture);

        internal static string CatalogueUpdateFileChecksumInvalid => ResourceManager.GetString("CatalogueUpdateFileChecksumInvalid", Culture);

        internal static string CatalogueUpdateFileSizeInvalid => ResourceManager.GetString("CatalogueUpdateFileSizeInvalid", Culture);

        internal static string CatalogueUpdateNoUpdateAvailable => ResourceManager.GetString("CatalogueUpdateNoUpdateAvailable", Culture);

        internal static string CatalogueUpdateReadyToInstallNewCatalogue => ResourceManager.GetString("CatalogueUpdateReadyToInstallNewCatalogue", Culture);

        internal static string CatalogueUpdateSetupFinished => ResourceManager.GetString("CatalogueUpdateSetupFinished", Culture);

        internal static string CatalogueUpdateSetupInProgress => ResourceManager.GetString("CatalogueUpdateSetupInProgress", Culture);

        /// <summary>
        /// The lower-case s is part of the key; ResourceManager matches keys case-sensitively
        /// unless IgnoreCase is set.
        /// </summary>
        internal static string CatalogueUpdateStartingsetup => ResourceManager.GetString("CatalogueUpdateStartingsetup", Culture);

        internal static string CatalogueUpdateUpdateNotNecessary => ResourceManager.GetString("CatalogueUpdateUpdateNotNecessary", Culture);

        /// <summary>
        /// CatalogueWillBeClosed and CatalogueUpdateCatalogueWillBeClosed are separate keys, so one
        /// resx entry does not serve both.
        /// </summary>
        internal static string CatalogueWillBeClosed => ResourceManager.GetString("CatalogueWillBeClosed", Culture);

        internal static string CatalogueWillBeStarted => ResourceManager.GetString("CatalogueWillBeStarted", Culture);

        internal static string DatabaseUpdateWillBeStarted => ResourceManager.GetString("DatabaseUpdateWillBeStarted", Culture);

        internal static string DialuxMustBeClosed => ResourceManager.GetString("DialuxMustBeClosed", Culture);

        internal static string DialuxNotClosed => ResourceManager.GetString("DialuxNotClosed", Culture);

        internal static string DownloadingDatabaseUpdateAborted => ResourceManager.GetString("DownloadingDatabaseUpdateAborted", Culture);

        internal static string ErrorDownloadingDatabaseFile => ResourceManager.GetString("ErrorDownloadingDatabaseFile", Culture);

        internal static string ErrorWhileDownloadingDatabaseIndexFile => ResourceManager.GetString("ErrorWhileDownloadingDatabaseIndexFile", Culture);

        internal static string MaxDownloadCountReached => ResourceManager.GetString("MaxDownloadCountReached", Culture);

        internal static string MessageAlreadyUpToDate => ResourceManager.GetString("MessageAlreadyUpToDate", Culture);

        internal static string NewDatabaseUpdateAvailable => ResourceManager.GetString("NewDatabaseUpdateAvailable", Culture);

        internal static string ReadyToUpdateDatabase => ResourceManager.GetString("ReadyToUpdateDatabase", Culture);

        /// <summary>
        /// A new text needs both a resx entry and a property here whose name and key string are the
        /// same, as in every property of this class.
        /// </summary>
        internal static string UpdateDatabaseAborted => ResourceManager.GetString("UpdateDatabaseAborted", Culture);
    }
}
