/*
 * Checks for a newer catalogue setup, downloads it if needed, installs it and restarts the
 * catalogue, reporting each stage through events. StartUpdate tests the host and fetches the
 * update information file asynchronously. UpdateInfoFileDownloaderDownloadCompleted then either
 * follows a checksum-verified redirect or compares the release version with the installed one. A
 * newer release goes through PerformUpdateDownload unless a valid local setup file already exists.
 * PerformUpdate then verifies size and checksum, kills the running catalogue and runs the setup on
 * a BackgroundWorker, whose completion handler relaunches the catalogue. Every step after the
 * information file is read shares the release record in _downloadFileInfo and the _cancel flag.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Dial.Catalogues;
using Dial.Catalogues.Update.Resources;
using Dial.Common;
using Dial.IO;
using Dial.Net;
using Dial.Security.Cryptography;
using Dial.WindowsProcessing;

namespace Dial.Catalogues.Update
{
    public class StandardCatalogueUpdateManager
    {
        #region " Fileds "

        /// <summary>
        /// Release record from the latest information file. It is assigned before the version check
        /// and read by every later step for file name, size, checksum and URL, so
        /// PerformUpdateDownload and PerformUpdate need it set first.
        /// </summary>
        private CatalogueUpdateReleaseInformation _downloadFileInfo;
        /// <summary>
        /// Set by Cancel and reset by StartUpdate. It is read only at fixed checkpoints, so a
        /// running download or setup is not interrupted. The checkpoints are before and after
        /// DownloadRequest, and after CatalogueUpdateRequest, CatalogueClosing and
        /// CatalogueSetupStarting.
        /// </summary>
        private bool _cancel;
        /// <summary>
        /// Instantiated through Activator.CreateInstance for every download, so it needs a public
        /// parameterless constructor; each request gets a fresh downloader instance.
        /// </summary>
        private Type _downloaderType;

        #endregion

        #region " Properties "

        public string UpdateInfoFileUrl{ get; set; }

        public CatalogueExecutableInformation CatalogueExecutable{ get; set; }

        public string CatalogueUpdatePath { get; set; }

        public Type DownloaderType
        {
            get => _downloaderType;
            set
            {
                // Type.IsAssignableFrom returns false for null, so null or any type not
                // implementing IDownloader throws ArgumentException and leaves the previous value.
                // The constructors assign through this setter and fail the same way.
                if (typeof(IDownloader).IsAssignableFrom(value))
                {
                    _downloaderType = value;
                }
                else
                {
                    throw new ArgumentException($"DownloaderType has to be of type IDownloader - {value}");
                }
            }
        }

        #endregion

        #region " Events "

        /// <summary>
        /// Each Invoke method raises its event synchronously on the calling thread. Handlers of
        /// DownloadRequest, CatalogueUpdateRequest, CatalogueClosing and CatalogueSetupStarting
        /// therefore run before the next _cancel check, which is how a subscriber declines a step.
        /// </summary>
        public event EventHandler Starting;
        private void InvokeStarting(EventArgs e)
        {
            this.Starting?.Invoke(this,e);
        }
        
        public event EventHandler<FinishEventArgs> Finished;
        private void InvokeFinished(FinishEventArgs e)
        {
            this.Finished?.Invoke(this,e);
        }
        
        public event EventHandler<AbortEventArgs> Aborted;
        private void InvokeAborted(AbortEventArgs e)
        {
            this.Aborted?.Invoke(this, e);
        }
        
        public event EventHandler<ErrorEventArgs> Error;
        private void InvokeError(ErrorEventArgs e)
        {
            this.Error?.Invoke(this, e);
        }
        
        public event EventHandler<RequestEventArgs> DownloadRequest;
        private void InvokeDownloadRequest(RequestEventArgs e)
        {
            this.DownloadRequest?.Invoke(this, e);
        }
        
        public event EventHandler<NetDownloaderProgressEventArgs> DownloadProgressChanged;
        private void InvokeDownloadProgressChanged(NetDownloaderProgressEventArgs e)
        {
            this.DownloadProgressChanged?.Invoke(this, e);
        }
        
        public event EventHandler<DownloadCompletedEventArgs> DownloadFinished;
        private void InvokeDownloadFinished(DownloadCompletedEventArgs e)
        {
            this.DownloadFinished?.Invoke(this, e);
        }
        
        public event EventHandler<RequestEventArgs> CatalogueUpdateRequest;
        private void InvokeCatalogueUpdateRequest(RequestEventArgs e)
        {
            this.CatalogueUpdateRequest?.Invoke(this, e);
        }
        
        public event EventHandler<CatalogueEventArgs> CatalogueClosing;
        private void InvokeCatalogueClosing(CatalogueEventArgs e)
        {
            this.CatalogueClosing?.Invoke(this, e);
        }
        
        public event EventHandler<CatalogueEventArgs> CatalogueClosed;
        private void InvokeCatalogueClosed(CatalogueEventArgs e)
        {
            this.CatalogueClosed?.Invoke(this, e);
        }

        public event EventHandler<SetupEventArgs> CatalogueSetupStarting;
        private void InvokeCatalogueSetupStarting(SetupEventArgs e)
        {
            this.CatalogueSetupStarting?.Invoke(this, e);
        }
        
        public event EventHandler<SetupEventArgs> CatalogueSetupProgress;
        private void InvokeCatalogueSetupProgress(SetupEventArgs e)
        {
            this.CatalogueSetupProgress?.Invoke(this, e);
        }
        
        public event EventHandler<SetupEventArgs> CatalogueSetupFinished;
        private void InvokeCatalogueSetupFinished(SetupEventArgs e)
        {
            this.CatalogueSetupFinished?.Invoke(this, e);
        }
        
        public event EventHandler<CatalogueEventArgs> CatalogueStarting;
        private void InvokeCatalogueStarting(CatalogueEventArgs e)
        {
            this.CatalogueStarting?.Invoke(this, e);
        }
        
        public event EventHandler<CatalogueEventArgs> CatalogueStarted;
        private void InvokeCatalogueStarted(CatalogueEventArgs e)
        {
            this.CatalogueStarted?.Invoke(this, e);
        }

        #endregion

        #region " Constructors "

        public StandardCatalogueUpdateManager(string updateInfoFileUrl, CatalogueExecutableInformation catalogueExecutableInformation, string catalogueUpdatePath)
        {
            UpdateInfoFileUrl = updateInfoFileUrl;
            CatalogueExecutable = catalogueExecutableInformation;
            CatalogueUpdatePath = catalogueUpdatePath;
            // The default downloader type still passes through the setter's IDownloader check.
            DownloaderType = NetDownloaderType.Default;
        }

        public StandardCatalogueUpdateManager(string updateInfoFileUrl, CatalogueExecutableInformation catalogueExecutableInformation, string catalogueUpdatePath, Type downloaderType)
        {
            UpdateInfoFileUrl = updateInfoFileUrl;
            CatalogueExecutable = catalogueExecutableInformation;
            CatalogueUpdatePath = catalogueUpdatePath;
            DownloaderType = downloaderType;
        }

        public StandardCatalogueUpdateManager(string updateInfoFileUrl, int catalogueProcessId, string catalogueFileName, string catalogueStartParameter,
                                              string catalogueUpdatePath)
        {
            UpdateInfoFileUrl = updateInfoFileUrl;
            CatalogueUpdatePath = catalogueUpdatePath;
            // ProcessId is set here, so PerformUpdate later kills that exact process instead of
            // matching processes by executable name.
            CatalogueExecutable = new CatalogueExecutableInformation(catalogueFileName, catalogueStartParameter) { ProcessId = catalogueProcessId };
            DownloaderType = NetDownloaderType.Default;
        }
        
        public StandardCatalogueUpdateManager(string updateInfoFileUrl, int catalogueProcessId, string catalogueFileName, string catalogueStartParameter,
                                              string catalogueUpdatePath, Type downloaderType)
        {
            UpdateInfoFileUrl = updateInfoFileUrl;
            CatalogueUpdatePath = catalogueUpdatePath;
            CatalogueExecutable = new CatalogueExecutableInformation(catalogueFileName, catalogueStartParameter) { ProcessId = catalogueProcessId };
            // An invalid downloader type throws from the setter after the other properties have
            // already been assigned.
            DownloaderType = downloaderType;
        }

        #endregion

        #region " Methods "

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public void StartUpdate()
        {
            // Reset so that a Cancel left over from an earlier run does not abort this one.
            _cancel = false;
            InvokeStarting(EventArgs.Empty);

            // Starting has already been raised when this constructor throws on a null string or
            // one that is not an absolute URI.
            Uri urlUri = new Uri(UpdateInfoFileUrl);
            // Only scheme and host are probed here. An unreachable server becomes a ConnectingUrl
            // error and abort, distinct from a reachable server that lacks the file.
            if (!Connection.IsAvailable(urlUri.Scheme + @"://" + urlUri.Host))
            {
                ErrorEventArgs errorEventArgs = new(ErrorType.ConnectingUrl, Resources.Resources.CatalogueUpdateErrorConnectingUpdateLocation, UpdateInfoFileUrl);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                return;
            }
            
            // The full file URL with the random GET parameter is probed; when it is not available,
            // the run ends with Finished and UpdateNotNecessary rather than an error.
            if (!Connection.IsAvailable(UpdateInfoFileUrl + UrlRandomizer.RandomGetParam))
            {
                InvokeFinished(new FinishEventArgs(FinishStatus.UpdateNotNecessary, Resources.Resources.CatalogueUpdateNoUpdateAvailable, null));
            }
            else
            {
                // Folder permissions on CatalogueUpdatePath are prepared before any downloader
                // runs; the same call repeats before each later download.
                PermissionTools.SetFolderPermissionIfRequired(CatalogueUpdatePath);
                
                var downloader = (IDownloader)Activator.CreateInstance(DownloaderType);
                downloader.DownloadCompleted += UpdateInfoFileDownloaderDownloadCompleted;
                string url = UpdateInfoFileUrl + UrlRandomizer.RandomGetParam;
                // Asynchronous: StartUpdate returns before the file arrives, and the run continues
                // in UpdateInfoFileDownloaderDownloadCompleted.
                downloader.DownloadStreamAsync(url);
            }
        }

        /// <summary>
        /// Raises nothing itself; it takes effect at the next checkpoint. If the run is already
        /// past the last checkpoint, the update still completes.
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }
        
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private void UpdateInfoFileDownloaderDownloadCompleted(object sender, NetDownloaderCompletedEventArgs e)
        {
            // A transport failure aborts with a Download error naming UpdateInfoFileUrl, which
            // after a redirect is the redirected URL.
            if (e.Error != null)
            {
                ErrorEventArgs errorEventArgs = new(ErrorType.Download, Resources.Resources.CatalogueUpdateErrorWhileDownlaodingUpdateInfrmationFile, UpdateInfoFileUrl);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                return;
            }

            object result;
            try
            {
                // Binary deserialization is tried first; on any exception the SOAP reader is tried
                // on the same StreamResult. Only when both fail is the second exception reported
                // and the run aborted.
                result = DataStreamUtilities.Deserialize(e.StreamResult);
            }
            catch
            {
                try
                {
                    result = DataStreamUtilities.DeserializeSoap(e.StreamResult);
                }
                catch (Exception ex)
                {
                    ErrorEventArgs errorEventArgs = new(ErrorType.Exception, ex.Message, ex);
                    InvokeError(errorEventArgs);
                    InvokeAborted(new AbortEventArgs(AbortReason.Exception, errorEventArgs.Message, errorEventArgs));
                    return;
                }
            }

            // Dispatch is by the simple name of the runtime type. A result of any other type
            // matches no case, and the handler returns without raising Finished or Aborted.
            switch (result.GetType().Name)
            {
                case nameof(UrlRedirectInformation):
                    var urlRedirectInformation = (UrlRedirectInformation)result;
                    // The redirect is accepted only when UrlCheckSum matches the MD5 hash computed
                    // from the Url string; a mismatch aborts as InvalidChecksum.
                    if (!MD5Hash.Compare(urlRedirectInformation.UrlCheckSum, MD5Hash.ComputeHash(urlRedirectInformation.Url), true))
                    {
                        ErrorEventArgs errorEventArgs = new(ErrorType.InvalidChecksum, "Catalogue update redirection url is invalid.", UpdateInfoFileUrl);
                        InvokeError(errorEventArgs);
                        InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                        return;
                    }
                    
                    // Overwriting UpdateInfoFileUrl and downloading into this same handler means a
                    // chain of redirects is followed hop by hop, each one verified. The property
                    // keeps the last URL after the run, and no host probe precedes these
                    // downloads.
                    UpdateInfoFileUrl = urlRedirectInformation.Url;
                    PermissionTools.SetFolderPermissionIfRequired(CatalogueUpdatePath);
                    var downloader = (IDownloader)Activator.CreateInstance(DownloaderType);
                    downloader.DownloadCompleted += UpdateInfoFileDownloaderDownloadCompleted;
                    downloader.DownloadStreamAsync(UpdateInfoFileUrl + UrlRandomizer.RandomGetParam);
                    break;
                
                case nameof(CatalogueUpdateReleaseInformation):
                    var catalogueUpdateReleaseInformation = (CatalogueUpdateReleaseInformation)result;

                    // Stored before the version check so that the UpdateNotNecessary and cut-off
                    // abort events can carry it.
                    _downloadFileInfo = catalogueUpdateReleaseInformation;

                    // The update proceeds only when CompareVersion returns exactly 1 for the
                    // release version against the installed version; any other result finishes
                    // with UpdateNotNecessary.
                    if (FileUtilities.CompareVersion(catalogueUpdateReleaseInformation.Version, CatalogueExecutable.Version) == 1)
                    {
                        if (!catalogueUpdateReleaseInformation.IgnoreReleaseCutOffDate)
                        {
                            // Unless IgnoreReleaseCutOffDate is set, a cut-off date earlier than
                            // today's local date gives -1 and aborts with UpdateCriterion. Times
                            // of day are dropped, so a cut-off of today compares as 0 and the
                            // update continues.
                            if (catalogueUpdateReleaseInformation.ReleaseCutOffDate.Date.CompareTo(DateTime.Now.Date) == -1)
                            {
                                InvokeAborted(new AbortEventArgs(AbortReason.UpdateCriterion, Resources.Resources.CatalogueUpdateCutOffNotExpired, _downloadFileInfo));
                                return;
                            }
                        }

                        // An existing setup file with matching size and checksum is installed
                        // without downloading; a missing or inconsistent one is downloaded again.
                        if (File.Exists(Path.Combine(CatalogueUpdatePath, _downloadFileInfo.FileName)))
                        {
                            if (IsSetupFileConsistent() == FileConsistencyCheckResult.Consistent)
                            {
                                PerformUpdate();
                            }
                            else
                            {
                                PerformUpdateDownload();
                            }
                        }
                        else
                        {
                            PerformUpdateDownload();
                        }
                    }
                    else
                    {
                        InvokeFinished(new FinishEventArgs(FinishStatus.UpdateNotNecessary, Resources.Resources.CatalogueUpdateUpdateNotNecessary, _downloadFileInfo));
                    }
                    break;
            }
        }

        private void PerformUpdateDownload()
        {
            // Catches a Cancel issued before the information file arrived.
            if (_cancel)
            {
                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.CatalogueUpdateDownloadAborted, null));
                return;
            }
            
            InvokeDownloadRequest(new RequestEventArgs("New catalogue version available", _downloadFileInfo));
            
            // The second check lets a DownloadRequest handler decline the download by calling
            // Cancel.
            if (_cancel)
            {
                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.CatalogueUpdateDownloadAborted, null));
                return;
            }

            // Joins Url and FileName with '/' and adds the random GET parameter. This full URL is
            // probed, so a missing setup file aborts with ConnectingUrl before any download
            // starts.
            string downloadUrl = _downloadFileInfo.Url + '/' + _downloadFileInfo.FileName + UrlRandomizer.RandomGetParam;
            if (!Connection.IsAvailable(downloadUrl))
            {
                ErrorEventArgs errorEventArgs = new(ErrorType.ConnectingUrl, Resources.Resources.CatalogueUpdateErrorConnectingUpdateLocation, downloadUrl);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                return;
            }

            PermissionTools.SetFolderPermissionIfRequired(CatalogueUpdatePath);

            var downloader = (IDownloader)Activator.CreateInstance(DownloaderType);
            
            downloader.DownloadProgressChanged += UpdateFileDownloader_DownloadProgressChanged;
            // Progress is forwarded unchanged through DownloadProgressChanged; completion
            // continues in UpdateFileDownloader_DownloadFileCompleted.
            downloader.DownloadCompleted += UpdateFileDownloader_DownloadFileCompleted;
            
            var localFile = Path.Combine(CatalogueUpdatePath, _downloadFileInfo.FileName);

            // The folder is created if missing and any stale file of the same name is removed, so
            // the later size and checksum check sees only the new download.
            if(!Directory.Exists(CatalogueUpdatePath)) 
            {
                Directory.CreateDirectory(CatalogueUpdatePath);
            }
     
            // File.Delete does not throw if the file does not exist (aka checking File.Exists is not needed)
            File.Delete(localFile);
            
            downloader.DownloadFileAsync(downloadUrl, localFile);
        }
        
        private void UpdateFileDownloader_DownloadFileCompleted(object sender, NetDownloaderCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // The error argument joins Url and FileName with a backslash.
                ErrorEventArgs errorEventArgs = new(ErrorType.Download, Resources.Resources.CatalogueUpdateErrorWhileDownloadingSetupFile, _downloadFileInfo.Url + @"\" + _downloadFileInfo.FileName);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                return;
            }
            
            // DownloadFinished is raised before PerformUpdate verifies the file. A completed but
            // corrupt download is therefore reported as finished and then aborted with InvalidSize
            // or InvalidChecksum.
            InvokeDownloadFinished(new DownloadCompletedEventArgs(_downloadFileInfo, e, CatalogueUpdatePath));
            PerformUpdate();
        }

        private void UpdateFileDownloader_DownloadProgressChanged(object sender, NetDownloaderProgressEventArgs e)
        {
           InvokeDownloadProgressChanged(e);
        }
        
        private void UpdateFileDownloader_DownloadDataCompleted(object sender, NetDownloaderCompletedEventArgs netDownloaderCompletedEventArgs)
        {
            if (netDownloaderCompletedEventArgs.Error != null)
            {
                ErrorEventArgs errorEventArgs = new(ErrorType.Download, Resources.Resources.CatalogueUpdateErrorWhileDownloadingSetupFile, _downloadFileInfo.Url + @"\" + _downloadFileInfo.FileName);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                return;
            }

            try
            {
                if (!Directory.Exists(CatalogueUpdatePath))
                {
                    Directory.CreateDirectory(CatalogueUpdatePath);
                }

                FileUtilities.BytesToFile(netDownloaderCompletedEventArgs.StreamResult, Path.Combine(CatalogueUpdatePath, _downloadFileInfo.FileName));
            }
            catch (Exception ex)
            {
                ErrorEventArgs errorEventArgs = new(ErrorType.Exception, ex.Message, ex);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Exception, errorEventArgs.Message, errorEventArgs));
                return;
            }

            InvokeDownloadFinished(new DownloadCompletedEventArgs(_downloadFileInfo, netDownloaderCompletedEventArgs, CatalogueUpdatePath));
            PerformUpdate();
        }
        
        private FileConsistencyCheckResult IsSetupFileConsistent()
        {
            // FileInfo.Length throws FileNotFoundException for an absent file. Both callers reach
            // this only after an existence check or a completed download.
            var fileInfo = new FileInfo(Path.Combine(CatalogueUpdatePath, _downloadFileInfo.FileName));
            
            // Size is compared first, so a file of the wrong length is rejected without being
            // read. Only a file whose length equals FileSize is read fully into memory and its MD5
            // compared with FileChecksum.
            if (_downloadFileInfo.FileSize != fileInfo.Length)
            {
                return FileConsistencyCheckResult.InvalidSize;
            }

            if (!MD5Hash.Compare(_downloadFileInfo.FileChecksum, MD5Hash.ComputeHash(FileUtilities.FileToBytes(Path.Combine(CatalogueUpdatePath, _downloadFileInfo.FileName))), true))
            {
                return FileConsistencyCheckResult.InvalidChecksum;
            }

            return FileConsistencyCheckResult.Consistent;
        }
        
        private void PerformUpdate()
        {
            // The file is re-verified here so that both entry paths, an existing file and a fresh
            // download, pass the same gate; only Consistent falls through the switch.
            switch (IsSetupFileConsistent())
            {
                case FileConsistencyCheckResult.InvalidSize:
                    ErrorEventArgs errorEventArgs = new(ErrorType.InvalidSize, Resources.Resources.CatalogueUpdateFileSizeInvalid, Path.Combine(CatalogueUpdatePath, _downloadFileInfo.FileName));
                    InvokeError(errorEventArgs);
                    InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                    return;
                
                case FileConsistencyCheckResult.InvalidChecksum:
                    errorEventArgs = new ErrorEventArgs(ErrorType.InvalidChecksum, Resources.Resources.CatalogueUpdateFileChecksumInvalid, Path.Combine(CatalogueUpdatePath, _downloadFileInfo.FileName));
                    InvokeError(errorEventArgs);
                    InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                    return;
            }

            // The following check is the last point where a handler can refuse before the running
            // catalogue is touched.
            InvokeCatalogueUpdateRequest(new RequestEventArgs(Resources.Resources.CatalogueUpdateReadyToInstallNewCatalogue, _downloadFileInfo));
            
            if (_cancel)
            {
                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.CatalogueUpdateCatalogueInstallAborted, null));
                return;
            }

            // CatalogueClosing is raised while the catalogue is still running, and the check after
            // it lets a handler cancel at that stage.
            InvokeCatalogueClosing(new CatalogueEventArgs(CatalogueStatus.Closing, Resources.Resources.CatalogueUpdateCatalogueWillBeClosed, CatalogueExecutable.Executable + @" " + CatalogueExecutable.StartParameter));

            if (_cancel)
            {
                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.CatalogueUpdateCatalogueInstallAborted, null));
                return;
            }

            if (CatalogueExecutable.ProcessId.HasValue)
            {
                Processing.KillProcess(CatalogueExecutable.ProcessId.Value);
            }
            else
            {
                // Without a ProcessId, processes are matched by the executable file name without
                // its extension; for example, "cat.exe" gives "cat".
                Processing.KillProcess(Path.GetFileNameWithoutExtension(CatalogueExecutable.ExecutableFileName));
            }

            InvokeCatalogueClosed(new CatalogueEventArgs(CatalogueStatus.Closed, Resources.Resources.CatalogueUpdateCatalogueIsClosed, CatalogueExecutable.Executable + @" " + CatalogueExecutable.StartParameter));

            InvokeCatalogueSetupStarting(new SetupEventArgs(SetupProgressStatus.Starting, Resources.Resources.CatalogueUpdateStartingsetup, _downloadFileInfo));

            
            // A cancel here stops the run after the catalogue has already been killed, and this
            // path does not restart it.
            if (_cancel)
            {
                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.CatalogueUpdateCatalogueInstallAborted, null));
                return;
            }

            // WorkerReportsProgress must be true, otherwise ReportProgress throws
            // InvalidOperationException. ProgressChanged and RunWorkerCompleted are raised through
            // the synchronization context captured by RunWorkerAsync, so those events reach the
            // caller's UI thread when one exists. PerformUpdate returns as soon as the worker
            // starts.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = false;
            worker.WorkerReportsProgress = true;
            worker.DoWork += ExternalSetupThread_DoWork;
            worker.ProgressChanged += ExternalSetupThread_ProgressChanged;
            worker.RunWorkerCompleted += ExternalSetupThread_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }
        
        private void ExternalSetupThread_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            
            // Starts the downloaded setup file from CatalogueUpdatePath; the loop polls the
            // process by id and reports progress with percentage 1 and the Process object as user
            // state until it exits.
            var process = Processing.StartProcess(Path.Combine(CatalogueUpdatePath, _downloadFileInfo.FileName));

            try
            {
                while (Processing.IsProcessRunning(process.Id))
                {
                    worker.ReportProgress(1, process);
                }
            }
            catch (Exception)
            {
            }
        }
        
        private void ExternalSetupThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The payload is the worker's ProgressChanged arguments, not the release record.
            InvokeCatalogueSetupProgress(new SetupEventArgs(SetupProgressStatus.Progress, Resources.Resources.CatalogueUpdateSetupInProgress, e));
        }
        
        private void ExternalSetupThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is set only by an exception escaping DoWork, such as one from starting the
            // setup process outside the try. The run then aborts with an ExternalSetup error, and
            // the catalogue is not restarted.
            if (e.Error != null)
            {
                ErrorEventArgs errorEventArgs = new(ErrorType.ExternalSetup, e.Error.Message, e);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Exception, errorEventArgs.Message, errorEventArgs));
                return;
            }
            
            // The success sequence reports setup finished, restarts the catalogue with its
            // original executable and start parameter between Starting and Started, and ends with
            // Finished and UpdateFinished. The setup's exit code is not examined.
            InvokeCatalogueSetupFinished(new SetupEventArgs(SetupProgressStatus.Finished, Resources.Resources.CatalogueUpdateSetupFinished, _downloadFileInfo));

            InvokeCatalogueStarting(new CatalogueEventArgs(CatalogueStatus.Starting, Resources.Resources.CatalogueUpdateCatalogueWillBeStarted, CatalogueExecutable.Executable + @" " + CatalogueExecutable.StartParameter));
            Processing.StartProcess(CatalogueExecutable.Executable, ProcessWindowStyle.Normal, CatalogueExecutable.StartParameter, false);
            InvokeCatalogueStarted(new CatalogueEventArgs((CatalogueStatus.Started), Resources.Resources.CatalogueUpdateCatalogueIsStarted, CatalogueExecutable.Executable + @" " + CatalogueExecutable.StartParameter));
            InvokeFinished(new FinishEventArgs(FinishStatus.UpdateFinished, Resources.Resources.CatalogueUpdateCatalogueUpdated, null));
        }

        #endregion
    }
}
