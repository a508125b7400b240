/*
 * Checks in the background whether a newer catalogue or database is available, downloading two
 * index files from URIs supplied by the caller. CheckForDatabaseUpdate starts RunUpdateCheck on a
 * task, which launches both downloads and waits up to 30 seconds or until cancelled. It reports
 * null if neither download completed without error. The completion handlers deserialize the
 * payloads and compare them with the catalogue version and the timestamp from MetadataReader. They
 * report through OnIsUpdateAvailable, which shares _updateFound with the task and raises
 * IsUpdateAvailable.
 */
using System;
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
    public class UriBasedUpdateDetector : IUpdateDetector
    {
        private readonly string _databaseUpdateIndexUri;
        private readonly string _catalogueUpdateIndexUri;
        private readonly string _catalogueVersion;
        private readonly ILogger _logger;
        private bool _updateCheckFaulted = true;
        private CancellationTokenSource _updateCheckCts;
        private bool _updateFound;
        /// <summary>
        /// Settable after construction; the database handler reads it each time the index arrives,
        /// so it must be non-null by then.
        /// </summary>
        public IDatabaseMetadataReader MetadataReader { get; set; }

        /// <summary>
        /// Must implement IDownloader and have a public parameterless constructor, because
        /// instances are made with Activator.CreateInstance.
        /// </summary>
        private readonly Type _downloaderType = NetDownloaderType.Default;

        public UriBasedUpdateDetector(string databaseUpdateIndexUri, string catalogueUpdateIndexUri, IDatabaseMetadataReader metadataReader, string catalogueVersion)
        {
            _databaseUpdateIndexUri = databaseUpdateIndexUri;
            _catalogueUpdateIndexUri = catalogueUpdateIndexUri;
            _catalogueVersion = catalogueVersion;
            _logger = new DevNullLogger("UpdateDetector");
            MetadataReader = metadataReader;
        }
        
        public UriBasedUpdateDetector(string databaseUpdateIndexUri, string catalogueUpdateIndexUri,
            IDatabaseMetadataReader metadataReader, string catalogueVersion, ILogger logger)
        {
            _databaseUpdateIndexUri = databaseUpdateIndexUri;
            _catalogueUpdateIndexUri = catalogueUpdateIndexUri;
            _catalogueVersion = catalogueVersion;
            _logger = logger;
            MetadataReader = metadataReader;
        }

        public UriBasedUpdateDetector(string databaseUpdateIndexUri, string catalogueUpdateIndexUri, IDatabaseMetadataReader metadataReader, string catalogueVersion, ILogger logger,
            Type downloaderType)
        {
            _databaseUpdateIndexUri = databaseUpdateIndexUri;
            _catalogueUpdateIndexUri = catalogueUpdateIndexUri;
            _catalogueVersion = catalogueVersion;
            _logger = logger;
            this._downloaderType = downloaderType;
            MetadataReader = metadataReader;
        }

        public event Action<bool?> IsUpdateAvailable;

        /// <summary>
        /// After the first true, every later call is ignored. Null is logged as an error, and each
        /// value that is not ignored, including false, is passed to the event's handlers.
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
            // Cancelling the earlier source wakes that run, which then cancels its downloads and
            // returns without reporting.
            _updateCheckCts?.Cancel();

            _updateCheckCts = new CancellationTokenSource();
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
            // The token is captured once, so the wait and the finally block check the same source
            // even after CheckForDatabaseUpdate replaces _updateCheckCts.
            var token = _updateCheckCts.Token;
            // A run cancelled before it starts does nothing and reports nothing.
            if (token.IsCancellationRequested) return;
            try
            {
                _updateCheckFaulted = true;
                var catalogueUpdateFilePath = _catalogueUpdateIndexUri + UrlRandomizer.RandomGetParam;

                downloader_catalogueUpdateCheckFile = (IDownloader)Activator.CreateInstance(this._downloaderType);
                // Each handler is attached before its download starts.
                downloader_catalogueUpdateCheckFile.DownloadCompleted += this.OnCatalogueUpdateInformationFileCompleted;
                downloader_catalogueUpdateCheckFile.DownloadStreamAsync(catalogueUpdateFilePath);

                var databaseUpdateFilePath = _databaseUpdateIndexUri + UrlRandomizer.RandomGetParam;

                downloader_updateFile = (IDownloader)Activator.CreateInstance(this._downloaderType);
                downloader_updateFile.DownloadCompleted += this.OnUpdateFileDownloadCompleted;
                downloader_updateFile.DownloadStreamAsync(databaseUpdateFilePath);

                // WaitOne returns true only when the token is cancelled within 30 seconds; then
                // both downloads are cancelled and nothing is reported.
                if (token.WaitHandle.WaitOne(TimeSpan.FromSeconds(30)))
                {
                    downloader_updateFile.CancelDownloadAsync();
                    downloader_catalogueUpdateCheckFile.CancelDownloadAsync();
                    _logger.Info("UpdateDetection cancelled.");
                    return;
                }

                // After a timeout with no download completed without error, null is reported once
                // here. Clearing the flag keeps the finally block from reporting it again.
                if (_updateCheckFaulted)
                {
                    this.OnIsUpdateAvailable(null);
                    downloader_updateFile.CancelDownloadAsync();
                    downloader_catalogueUpdateCheckFile.CancelDownloadAsync();
                    _updateCheckFaulted = false;
                }
            }
            catch (AggregateException aex)
            {
                // Only an exception made up entirely of cancellations is treated as an abort;
                // anything else is logged and rethrown from the task.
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
                // Reports null only for a run that left through an exception before the flag was
                // cleared and was not cancelled; a cancelled run stays silent.
                if (_updateCheckFaulted && !token.IsCancellationRequested)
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
            // A failed download reports nothing and leaves the flag to the other download or the
            // timeout.
            if (args.Error != null) return;

            // Cleared before deserialization, so a completed but unreadable payload still prevents
            // the null report.
            this._updateCheckFaulted = false;

            CatalogueUpdateReleaseInformation info = null;
            try
            {
                info = (CatalogueUpdateReleaseInformation)DataStreamUtilities.Deserialize(args.StreamResult, new UpdateFileSerializationBinder());
            }
            catch (Exception ex)
            {
                this._logger.Error(ex);
            }

            // Only a comparison result of exactly 1 reports true; this handler never reports
            // false.
            if (info is not null && FileUtilities.CompareVersion(info.Version, _catalogueVersion) == 1)
            {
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
                var catalogueVersion = this._catalogueVersion;
                // The timestamp is read through MetadataReader at the moment the index arrives.
                var databaseTimeStamp = MetadataReader.GetTimestamp();
                var metadata = (CatalogueDatabaseUpdateInformation)index.RelevantUpdates(catalogueVersion, databaseTimeStamp);
                
                // Reports false when RelevantUpdates returns null, and the event passes that on
                // unless a true came first.
                this.OnIsUpdateAvailable(metadata != null);
            }
        }
    }
}
