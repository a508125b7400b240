/*
 * Checks in the background whether a newer catalogue or database is published for one manufacturer
 * name. CheckForDatabaseUpdate starts RunUpdateCheck on a task. That task starts two downloads in
 * parallel, using downloader instances created from a configured type. Their completion handlers
 * deserialize the payloads and compare them with the catalogue version and the local database
 * timestamp. They report through OnIsUpdateAvailable to the IsUpdateAvailable event. The handlers
 * and the task share _updateCheckFaulted, _updateFound and _updateType, and GetUpdateType returns
 * the kind of update found so far.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dial.Common;
using Dial.Infrastructure.Logging;
using Dial.Infrastructure.Logging.Impl;
using Dial.IO;
using Dial.Net;
using Dial.Catalogues.Update;

namespace Dial.Catalogues.UpdateDetection
{
    /// <summary>
    /// Used to query whether an update is available.
    /// </summary>
    public class UpdateDetector : IUpdateDetector
    {
        /// <summary>
        /// Must name a type that implements IDownloader and has a public parameterless constructor,
        /// because RunUpdateCheck creates it with Activator.CreateInstance; constructors without a
        /// downloaderType keep this default.
        /// </summary>
        private readonly Type _downloaderType = NetDownloaderType.Default;
        private readonly string _manufName;
        private readonly string _databasePath;
        /// <summary>
        /// Starts true and is set true again at the start of each run. Either completion handler
        /// clears it once its download finishes without error, even if that payload then fails to
        /// deserialize. If it is still true when RunUpdateCheck leaves, the run reports null.
        /// </summary>
        private bool _updateCheckFaulted = true;
        private readonly string _productVersion;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the source for the current run only; CheckForDatabaseUpdate replaces it and
        /// AbortUpdateCheck cancels it.
        /// </summary>
        private CancellationTokenSource _updateCheckCts;
        /// <summary>
        /// Once set it stays true for the lifetime of the instance, so later checks raise no
        /// further events.
        /// </summary>
        private bool _updateFound;
        /// <summary>
        /// Catalogue takes precedence over Database: the catalogue handler sets it unconditionally,
        /// the database handler only when it is not already Catalogue. Nothing resets it to None.
        /// </summary>
        private UpdateType _updateType = UpdateType.None;

        /// <summary>
        /// Initializes an new instance of <see cref="UpdateDetector"/>
        /// </summary>
        /// <param name="opkName">OpkName of opk.</param>
        /// <param name="databasePath">Path of the catalogue database.</param>
        /// <param name="catalogueVersion">Catalog version</param>
        public UpdateDetector(string opkName, string databasePath, string catalogueVersion)
        {
            _manufName = opkName;
            this._databasePath = databasePath;
            this._productVersion = catalogueVersion;
            // Without a supplied logger, messages go to a DevNullLogger.
            this._logger = new DevNullLogger("UpdateDetector");
        }

        /// <summary>
        /// Initializes an new instance of <see cref="UpdateDetector"/>
        /// </summary>
        /// <param name="opkName">OpkName of opk.</param>
        /// <param name="databasePath">Path of the catalogue database.</param>
        /// <param name="catalogueVersion">Catalog version</param>
        /// <param name="downloaderType">Type of the downloader.</param>
        public UpdateDetector(string opkName, string databasePath, string catalogueVersion, Type downloaderType)
        {
            _manufName = opkName;
            this._databasePath = databasePath;
            this._productVersion = catalogueVersion;
            this._logger = new DevNullLogger("UpdateDetector");
            this._downloaderType = downloaderType;
        }

        /// <summary>
        /// Initializes an new instance of <see cref="UpdateDetector"/>
        /// </summary>
        /// <param name="opkName">OpkName of opk.</param>
        /// <param name="databasePath">Path of the catalogue database.</param>
        /// <param name="catalogueVersion">Catalog version</param>
        /// <param name="logger"><see cref="ILogger"/> where exceptions / messages are logged</param>
        public UpdateDetector(string opkName, string databasePath, string catalogueVersion, ILogger logger)
        {
            _manufName = opkName;
            this._databasePath = databasePath;
            this._productVersion = catalogueVersion;
            this._logger = logger;
        }

        /// <summary>
        /// Initializes an new instance of <see cref="UpdateDetector"/>
        /// </summary>
        /// <param name="opkName">OpkName of opk.</param>
        /// <param name="databasePath">Path of the catalogue database.</param>
        /// <param name="catalogueVersion">Catalog version</param>
        /// <param name="logger"><see cref="ILogger"/> where exceptions / messages are logged</param>
        /// <param name="downloaderType">Type of the downloader.</param>
        public UpdateDetector(string opkName, string databasePath, string catalogueVersion, ILogger logger, Type downloaderType)
        {
            _manufName = opkName;
            this._databasePath = databasePath;
            this._productVersion = catalogueVersion;
            this._logger = logger;
            this._downloaderType = downloaderType;
        }

        /// <summary>
        /// Raised with true when an update is found and false when the database index lists no
        /// relevant update. Raised with null when no download completed without error, and it may
        /// be raised more than once per check.
        /// </summary>
        public event Action<bool?> IsUpdateAvailable;

        /// <summary>
        /// Filters every result: after a first true, all later calls, including null and false, are
        /// ignored. Null is logged as an error, and true is logged and latches _updateFound.
        /// Example: false from the database handler followed by true from the catalogue handler
        /// raises false, then true; true followed by anything raises true only.
        /// </summary>
        void OnIsUpdateAvailable(bool? isUpdateAvailable)
        {
            if (!_updateFound)
            {
                if (!isUpdateAvailable.HasValue)
                    _logger.Error("Update detection was not possible");

                if (isUpdateAvailable == true)
                {
                    _logger.Debug("New update detected");
                    _updateFound = true;
                }

                if (IsUpdateAvailable != null)
                    IsUpdateAvailable(isUpdateAvailable);
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public void CheckForDatabaseUpdate()
        {
            // Cancelling the previous source makes that run's delay throw, so only the newest run
            // keeps waiting.
            _updateCheckCts?.Cancel();

            _updateCheckCts = new CancellationTokenSource();
            // The token given here only prevents the task from starting if it is cancelled first;
            // inside the run the delay reads the token again from _updateCheckCts.
            Task.Factory.StartNew(RunUpdateCheck, _updateCheckCts.Token);
        }

        /// <summary>
        /// Aborts the update check.
        /// </summary>
        public void AbortUpdateCheck()
        {
            _updateCheckCts?.Cancel();
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private void RunUpdateCheck()
        {
            IDownloader downloader_catalogueUpdateCheckFile = null, downloader_updateFile = null;

            try
            {
                // Reset so that this run reports a fault unless one of the downloads completes
                // without error during the wait below.
                _updateCheckFaulted = true;
                var updateInfoPath = "http://www.catalogue-updates.example/" + _manufName + "/" + "CatalogueUpdateInformation.bin";
                //Enrich url with information to avoid caching issues, etc.
                updateInfoPath = updateInfoPath + UrlRandomizer.RandomGetParam;

                downloader_catalogueUpdateCheckFile =
                    (IDownloader)Activator.CreateInstance(this._downloaderType);
                // Each handler is attached before its download starts, so a completion cannot be
                // missed.
                downloader_catalogueUpdateCheckFile.DownloadCompleted += this.OnCatalogueUpdateInformationFileCompleted;

                var updateIndexPath = "http://www.catalogue-updates.example/" + _manufName + "/CatalogueDatabaseUpdateIndex.bin";
                updateIndexPath = updateIndexPath + UrlRandomizer.RandomGetParam;

                downloader_updateFile = (IDownloader)Activator.CreateInstance(this._downloaderType);
                downloader_updateFile.DownloadCompleted += this.OnUpdateFileDownloadCompleted;

                // Both downloads run at the same time; their handlers may fire in either order,
                // and during or after the wait.
                downloader_catalogueUpdateCheckFile.DownloadStreamAsync(updateInfoPath);
                downloader_updateFile.DownloadStreamAsync(updateIndexPath);

                // Keeps this task alive for up to 30 seconds so the handlers can clear
                // _updateCheckFaulted before the finally block checks it. Cancelling the token
                // makes Wait throw an AggregateException wrapping a TaskCanceledException, which
                // the first catch treats as an abort.
                Task.Delay(TimeSpan.FromSeconds(30), _updateCheckCts.Token).Wait();
                return;
            }
            catch (AggregateException aex)
            {
                // Only an exception made up entirely of cancellations is swallowed; any other
                // inner exception is logged and rethrown from the task.
                if (aex.InnerExceptions.All(x => x is TaskCanceledException))
                {
                    _logger.Info("UpdateDetection cancelled.");
                }
                else
                {
                    _logger.Error(aex);
                    throw;
                }
                return;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
            finally
            {
                // Also runs after cancellation and after errors, so an aborted or failed run with
                // no completed download still raises null. The downloads are cancelled only in
                // that case; otherwise they are left to finish.
                if (_updateCheckFaulted)
                {
                    this.OnIsUpdateAvailable(null);
                    if (downloader_updateFile != null) downloader_updateFile.CancelDownloadAsync();
                    if (downloader_catalogueUpdateCheckFile != null) downloader_catalogueUpdateCheckFile.CancelDownloadAsync();
                }
            }
        }
        
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private void OnCatalogueUpdateInformationFileCompleted(object sender, NetDownloaderCompletedEventArgs args)
        {
            // A failed download leaves _updateCheckFaulted untouched and reports nothing, leaving
            // the result to the other download or the timeout.
            if (args.Error != null) return;
            this._updateCheckFaulted = false;

            CatalogueUpdateReleaseInformation info = null;
            try
            {
                // A deserialization failure is logged and leaves info null, so this file then
                // reports no update.
                info = (CatalogueUpdateReleaseInformation)DataStreamUtilities.Deserialize(args.StreamResult, new UpdateFileSerializationBinder());
            }
            catch (Exception ex)
            {
                this._logger.Error(ex);
            }

            // Only a comparison result of exactly 1 counts; this handler never reports false, so
            // any other result stays silent.
            if (info is not null && FileUtilities.CompareVersion(info.Version, this._productVersion) == 1)
            {
                this._updateType = UpdateType.Catalogue;
                this.OnIsUpdateAvailable(true);
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private void OnUpdateFileDownloadCompleted(object sender, NetDownloaderCompletedEventArgs args)
        {
            if (args.Error != null) return;

            this._updateCheckFaulted = false;

            CatalogueDatabaseUpdateIndex index = null;
            try
            {
                index = (CatalogueDatabaseUpdateIndex)DataStreamUtilities.Deserialize(args.StreamResult, new UpdateFileSerializationBinder());
            }
            catch (Exception ex)
            {
                this._logger.Error(ex);
            }

            if (index != null)
            {
                var catalogueVersion = this._productVersion;
                // The local timestamp is read from the database at _databasePath each time the
                // index arrives.
                IDatabaseMetadataReader metadataReader = new DxbMetadataReader(_databasePath);
                long databaseTimeStamp = metadataReader.GetTimestamp();
                // RelevantUpdates receives the installed catalogue version and that timestamp; a
                // null result means no update applies.
                var metadata = (CatalogueDatabaseUpdateInformation)index.RelevantUpdates(catalogueVersion, databaseTimeStamp);

                // The guard keeps a Catalogue result that arrived first; a catalogue result
                // arriving later overwrites Database anyway.
                if (metadata != null && this._updateType != UpdateType.Catalogue)
                    this._updateType = UpdateType.Database;
                // Unlike the catalogue handler, this also reports false, which the event passes on
                // unless a true was already reported.
                this.OnIsUpdateAvailable(metadata != null);
            }
        }

        /// <summary>
        /// Returns whatever the handlers have set so far, so a call before they complete returns
        /// None or the result of an earlier check.
        /// </summary>
        public UpdateType GetUpdateType()
        {
            return this._updateType;
        }
    }
}
