/*
 * Runs a catalogue database update as a chain of asynchronous downloads and callbacks. StartUpdate
 * checks the connection and fetches an index file, and its completion handler either follows a
 * redirect whose checksum matches or picks the relevant update and downloads its files one at a
 * time. After each download, GetMissingUpdateFileIndex finds the next file that is absent or whose
 * MD5 differs, and PerformUpdate runs once none remain. PerformUpdate backs up and replaces the
 * target files, can kill and restart the catalogue process, and moves the backups back if any file
 * fails. Instance fields carry the state from one callback to the next, and event handlers stop
 * the flow by calling Cancel, which is checked after each request event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Dial.WindowsProcessing;
using Dial.Common;
using Dial.Net;
using Dial.IO;
using Dial.Security.Cryptography;
using System.Xml.Serialization;
using System.IO.Compression;
using Dial.Dialux;
using Dial.Catalogues.Update.Resources;

namespace Dial.Catalogues.Update
{
    public partial class StandardCatalogueDatabaseUpdateManager
    {
        #region Fields

        /// <summary>
        /// Copied from the selected update. When set, PerformUpdate waits until no DIALux process
        /// is running before it touches any file.
        /// </summary>
        private bool m_DialuxCloseRequired;
        /// <summary>
        /// Milliseconds the calling thread sleeps after killing the catalogue process and before
        /// the next step. The property setter stores negative values as 0.
        /// </summary>
        private int m_WaitClosing = 2000;
        /// <summary>
        /// Replaced by the redirect URL when a redirect is accepted. Its last path segment also
        /// names the saved copy of the index file in the update folder, which DeleteDownloadFiles
        /// and CleanUp remove.
        /// </summary>
        private string m_UpdateIndexInfoFileUrl;
        private bool m_DeleteDownloadedFiles = true;
        private bool m_DeleteBackupFiles = true;
        /// <summary>
        /// Supplies the version used to choose an update, the process id or file name used to kill
        /// the catalogue, and the executable and start parameter used to restart it.
        /// </summary>
        private CatalogueExecutableInformation m_CatalogueExecutable;
        /// <summary>
        /// Overwritten in the index handler with the result of RelevantUpdates, which is null when
        /// no update applies. From then on it holds the file list that every later callback
        /// indexes.
        /// </summary>
        private CatalogueDatabaseUpdateInformation m_RelevantUpdate = new CatalogueDatabaseUpdateInformation();

        /// <summary>
        /// Folder that holds the index copy, the downloaded update files, extracted archive folders
        /// and the Backup subfolder.
        /// </summary>
        private string m_CatalogueUpdatePath;
        /// <summary>
        /// Only its directory is used, as the target folder for database files and search tables
        /// and as the folder whose permissions are set before downloads.
        /// </summary>
        private string m_CatalogueDatabaseFileName;
        private long m_CatalogueDatabaseTimestamp;
        /// <summary>
        /// Set by Cancel and reset by StartUpdate. It is polled after each request event and by the
        /// DIALux wait loop.
        /// </summary>
        private bool m_Cancel;
        /// <summary>
        /// Full paths of the backups made during PerformUpdate. They are restored through
        /// m_BackupOrigins when a file fails, and deleted after success when m_DeleteBackupFiles is
        /// set.
        /// </summary>
        private List<string> m_BackupFileNames = new List<string>();
        /// <summary>
        /// Position in m_RelevantUpdate.UpdateFiles of the file being downloaded. It equals
        /// UpdateFiles.Count once every file is present and valid.
        /// </summary>
        private int m_RelevantUpdateFileIndex;

        /// <summary>
        /// Counts consecutive failed size or checksum checks in
        /// DatabaseUpdateFileDownloaderDownloadCompleted. It goes back to 0 after each accepted
        /// file.
        /// </summary>
        private int m_RetryCounter;
        private int m_MaxRetries = 5;
        #endregion

        #region Properties

        public string UpdateIndexInfoFileUrl
        {
            get { return m_UpdateIndexInfoFileUrl; }
            set { m_UpdateIndexInfoFileUrl = value; }
        }

        public CatalogueExecutableInformation CatalogueExecutable
        {
            get { return m_CatalogueExecutable; }
            set { m_CatalogueExecutable = value; }
        }

        /// <summary>
        /// Example: setting -100 stores 0, so Thread.Sleep after a kill gets no negative value.
        /// </summary>
        public int WaitClosing
        {
            get { return m_WaitClosing; }
            set { m_WaitClosing = value > 0 ? value : 0; }
        }

        public string CatalogueUpdatePath
        {
            get { return m_CatalogueUpdatePath; }
            set { m_CatalogueUpdatePath = value; }
        }

        public string CatalogueDatabaseFileName
        {
            get { return m_CatalogueDatabaseFileName; }
            set { m_CatalogueDatabaseFileName = value; }
        }

        public long CatalogueDatabaseTimestamp
        {
            get { return m_CatalogueDatabaseTimestamp; }
            set { m_CatalogueDatabaseTimestamp = value; }
        }

        public bool DeleteDownloadeds
        {
            get { return m_DeleteDownloadedFiles; }
            set { m_DeleteDownloadedFiles = value; }
        }

        public bool DeleteBackups
        {
            get { return m_DeleteBackupFiles; }
            set { m_DeleteBackupFiles = value; }
        }

        public int MaxRetries
        {
            get { return m_MaxRetries; }
            set { m_MaxRetries = value; }
        }

        /// <summary>
        /// Read-only view of m_RetryCounter, which changes only in the stream-download completion
        /// handler.
        /// </summary>
        public int NumberOfRetries
        {
            get { return m_RetryCounter; }
        }

        /// <summary>
        /// Static, so it is shared by every instance in the process. PerformUpdate sets it, and a
        /// later run that finds no relevant update uses it to choose the restart sequence instead
        /// of deleting the update folder.
        /// </summary>
        private static bool _updatePerformed;

        /// <summary>
        /// When true, the catalogue process is killed before files are replaced and started again
        /// after a successful update. When false, all close and start steps are skipped.
        /// </summary>
        public bool IsCatalogueRestartRequired { get; set; }

        private Type _downloaderType;

        /// <summary>
        /// Downloaders are created with Activator.CreateInstance and then cast to IDownloader, so
        /// this type needs a public parameterless constructor and must implement the interface. The
        /// setter throws ArgumentException for any other type, null included, because
        /// IsAssignableFrom returns false for null.
        /// </summary>
        public Type DownloaderType
        {
            get
            {
                return _downloaderType;
            }
            set
            {
                if (!typeof(IDownloader).IsAssignableFrom(value))
                {
                    throw new ArgumentException("DownloaderType has to be of type IDownloader - " + value);
                }

                _downloaderType = value;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Stores the inputs and selects NetDownloaderType.Default. Nothing is contacted until
        /// StartUpdate is called.
        /// </summary>
        public StandardCatalogueDatabaseUpdateManager(string updateInfoFileUrl, CatalogueExecutableInformation catalogueExecutableInformation, string catalogueUpdatePath, string catalogueDatabaseFileName, long catalogueDatabaseTimestamp)
        {
            UpdateIndexInfoFileUrl = updateInfoFileUrl;
            CatalogueExecutable = catalogueExecutableInformation;
            CatalogueUpdatePath = catalogueUpdatePath;
            CatalogueDatabaseFileName = catalogueDatabaseFileName;
            CatalogueDatabaseTimestamp = catalogueDatabaseTimestamp;
            DownloaderType = NetDownloaderType.Default;
        }

        /// <summary>
        /// The chained constructor sets the default downloader first, and this value then replaces
        /// it after passing the same type check.
        /// </summary>
        public StandardCatalogueDatabaseUpdateManager(string updateInfoFileUrl, CatalogueExecutableInformation catalogueExecutableInformation, string catalogueUpdatePath, string catalogueDatabaseFileName, long catalogueDatabaseTimestamp, Type downloaderType)
            : this(updateInfoFileUrl, catalogueExecutableInformation, catalogueUpdatePath, catalogueDatabaseFileName, catalogueDatabaseTimestamp)
        {
            DownloaderType = downloaderType;
        }

        /// <summary>
        /// Builds the executable information from a file name and start parameter, and attaches a
        /// process id so the kill targets that exact process rather than every process with the
        /// same name.
        /// </summary>
        public StandardCatalogueDatabaseUpdateManager(string updateIndexInfoFileUrl, int catalogueProcessId, string catalogueFileName, string catalogueStartParameter, string catalogueUpdatePath, string catalogueDatabaseFileName, long catalogueDatabaseTimestamp)
        {
            UpdateIndexInfoFileUrl = updateIndexInfoFileUrl;
            CatalogueExecutable = new CatalogueExecutableInformation(catalogueFileName, catalogueStartParameter) { ProcessId = catalogueProcessId };
            CatalogueUpdatePath = catalogueUpdatePath;
            CatalogueDatabaseFileName = catalogueDatabaseFileName;
            CatalogueDatabaseTimestamp = catalogueDatabaseTimestamp;
            DownloaderType = NetDownloaderType.Default;
        }

        public StandardCatalogueDatabaseUpdateManager(string updateIndexInfoFileUrl, int catalogueProcessId, string catalogueFileName, string catalogueStartParameter, string catalogueUpdatePath, string catalogueDatabaseFileName, long catalogueDatabaseTimestamp, Type downloaderType)
            : this(updateIndexInfoFileUrl, catalogueProcessId, catalogueFileName, catalogueStartParameter, catalogueUpdatePath, catalogueDatabaseFileName, catalogueDatabaseTimestamp)
        {
            DownloaderType = downloaderType;
        }
        #endregion Constructors

        #region Cancelling

        /// <summary>
        /// Only sets a flag. A download that is already running is not stopped; the flag takes
        /// effect at the next m_Cancel check.
        /// </summary>
        public void Cancel()
        {
            m_Cancel = true;
        }

        #endregion Cancelling


        #region Events

        public event EventHandler Starting;

        /// <summary>
        /// Each Invoke helper raises its event synchronously on the calling thread, so a handler
        /// that calls Cancel is seen by the m_Cancel check that follows the call.
        /// </summary>
        private void InvokeStarting(EventArgs e)
        {
            if (Starting != null)
                Starting(this, e);
        }

        /// <summary>
        /// Raised for a finished update, for nothing to update, and after a rollback. FinishStatus
        /// tells these cases apart.
        /// </summary>
        public event EventHandler<FinishEventArgs> Finished;

        private void InvokeFinished(FinishEventArgs e)
        {
            if (Finished != null)
                Finished(this, e);
        }

        /// <summary>
        /// Raised both for errors and for user cancellation. AbortReason tells them apart.
        /// </summary>
        public event EventHandler<AbortEventArgs> Aborted;

        private void InvokeAborted(AbortEventArgs e)
        {
            if (Aborted != null)
                Aborted(this, e);
        }

        /// <summary>
        /// In every path of this class, Error is raised just before Aborted, and the same
        /// ErrorEventArgs is passed on inside the abort arguments.
        /// </summary>
        public event EventHandler<ErrorEventArgs> Error;

        private void InvokeError(ErrorEventArgs e)
        {
            if (Error != null)
                Error(this, e);
        }

        /// <summary>
        /// Raised after a redirect URL has passed its checksum test and replaced
        /// m_UpdateIndexInfoFileUrl, just before the new index download starts.
        /// </summary>
        public event EventHandler<DownloadUpdateIndexFileCompletedEventArgs> ReceivedRedirectInformation;

        private void InvokeReceivedRedirectInformation(DownloadUpdateIndexFileCompletedEventArgs e)
        {
            if (ReceivedRedirectInformation != null)
                ReceivedRedirectInformation(this, e);
        }

        public event EventHandler<NetDownloaderProgressEventArgs> DownloadIndexInfoFileProgressChanged;

        private void InvokeDownloadIndexInfoFileProgressChanged(NetDownloaderProgressEventArgs e)
        {
            if (DownloadIndexInfoFileProgressChanged != null)
                DownloadIndexInfoFileProgressChanged(this, e);
        }

        public event EventHandler<DownloadUpdateIndexFileCompletedEventArgs> DownloadIndexInfoFileFinished;

        private void InvokeDownloadIndexInfoFileFinished(DownloadUpdateIndexFileCompletedEventArgs e)
        {
            if (DownloadIndexInfoFileFinished != null)
                DownloadIndexInfoFileFinished(this, e);
        }

        public event EventHandler<ReportRelevantUpdateEventArgs> ReportRelevantUpdate;

        private void InvokeReportRelevantUpdate(ReportRelevantUpdateEventArgs e)
        {
            if (ReportRelevantUpdate != null)
                ReportRelevantUpdate(this, e);
        }

        /// <summary>
        /// Carries the selected update. A handler can decline the download by calling Cancel, which
        /// is checked right after this event.
        /// </summary>
        public event EventHandler<RequestEventArgs> DownloadRelevantUpdateRequest;

        private void InvokeDownloadRelevantUpdateRequest(RequestEventArgs e)
        {
            if (DownloadRelevantUpdateRequest != null)
                DownloadRelevantUpdateRequest(this, e);
        }

        public event EventHandler DownloadRelevantUpdateStarting;

        private void InvokeDownloadRelevantUpdateStarting(EventArgs e)
        {
            if (DownloadRelevantUpdateStarting != null)
                DownloadRelevantUpdateStarting(this, e);
        }

        public event EventHandler<NetDownloaderProgressEventArgs> DownloadRelevantUpdateFileProgressChanged;

        private void InvokeDownloadRelevantUpdateFileProgressChanged(NetDownloaderProgressEventArgs e)
        {
            if (DownloadRelevantUpdateFileProgressChanged != null)
                DownloadRelevantUpdateFileProgressChanged(this, e);
        }

        public event EventHandler<DownloadUpdateFileCompletedEventArgs> DownloadRelevantUpdateFileFinished;

        private void InvokeDownloadRelevantUpdateFileFinished(DownloadUpdateFileCompletedEventArgs e)
        {
            if (DownloadRelevantUpdateFileFinished != null)
                DownloadRelevantUpdateFileFinished(this, e);
        }

        /// <summary>
        /// Raised before files are replaced, and also when a restart is offered after an earlier
        /// update. Calling Cancel from a handler stops the update.
        /// </summary>
        public event EventHandler<RequestEventArgs> CatalogueDatabaseUpdateRequest;

        private void InvokeCatalogueDatabaseUpdateRequest(RequestEventArgs e)
        {
            if (CatalogueDatabaseUpdateRequest != null)
                CatalogueDatabaseUpdateRequest(this, e);
        }

        #region DIALux closing event/requests

        /// <summary>
        /// Raised about every 200 ms for as long as a DIALux process runs, until it exits or Cancel
        /// is called.
        /// </summary>
        public event EventHandler<RequestEventArgs> DialuxClosingRequest;
        private void InvokeDialuxClosingRequest(RequestEventArgs e)
        {
            if (DialuxClosingRequest != null)
                DialuxClosingRequest(this, e);
        }

        #endregion

        #region Catalogue closing event

        /// <summary>
        /// The closing and closed events carry the executable and its start parameter joined with a
        /// space as the payload.
        /// </summary>
        public event EventHandler<CatalogueEventArgs> CatalogueClosing;

        private void InvokeCatalogueClosing(CatalogueEventArgs e)
        {
            if (CatalogueClosing != null)
                CatalogueClosing(this, e);
        }

        public event EventHandler<CatalogueEventArgs> CatalogueClosed;

        private void InvokeCatalogueClosed(CatalogueEventArgs e)
        {
            if (CatalogueClosed != null)
                CatalogueClosed(this, e);
        }

        public event EventHandler<CatalogueEventArgs> CatalogueDatabaseUpdateStarting;

        private void InvokeCatalogueDatabaseUpdateStarting(CatalogueEventArgs e)
        {
            if (CatalogueDatabaseUpdateStarting != null)
                CatalogueDatabaseUpdateStarting(this, e);
        }

        public event EventHandler<CatalogueEventArgs> CatalogueStarting;

        private void InvokeCatalogueStarting(CatalogueEventArgs e)
        {
            if (CatalogueStarting != null)
                CatalogueStarting(this, e);
        }

        public event EventHandler<CatalogueEventArgs> CatalogueStarted;

        private void InvokeCatalogueStarted(CatalogueEventArgs e)
        {
            if (CatalogueStarted != null)
                CatalogueStarted(this, e);
        }

        public event EventHandler<CatalogueEventArgs> DialuxClosing;
        private void InvokeDialuxClosing(CatalogueEventArgs e)
        {
            if (DialuxClosing != null)
                DialuxClosing(this, e);
        }

        #endregion

        #endregion Events

        #region Update

        /// <summary>
        /// Starts an update and returns before the index download completes. The attribute passes
        /// the obsolete-serializer warning on to callers, because the completion handler
        /// deserializes the index with DataStreamUtilities.Deserialize. If the host cannot be
        /// reached, Error and Aborted are raised; if the host answers but the index URL does not,
        /// the run ends as UpdateNotNecessary.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public void StartUpdate()
        {
            m_Cancel = false;
            InvokeStarting(new EventArgs());

            // Only the scheme and host of this Uri are used, so the first check fails only when
            // the server itself cannot be reached.
            Uri uri = new Uri(m_UpdateIndexInfoFileUrl + UrlRandomizer.RandomGetParam);

            if (!Connection.IsAvailable(uri.Scheme + "://" + uri.Host))
            {
                ErrorEventArgs errorEventArgs = new ErrorEventArgs(ErrorType.ConnectingUrl, Resources.Resources.CatalogueUpdateErrorConnectingUpdateLocation, m_UpdateIndexInfoFileUrl);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                return;
            }

            // Failing here is not treated as an error: a reachable host without the index file is
            // reported as having nothing to update.
            if (!Connection.IsAvailable(m_UpdateIndexInfoFileUrl + UrlRandomizer.RandomGetParam))
            {
                InvokeFinished(new FinishEventArgs(FinishStatus.UpdateNotNecessary, Resources.Resources.CatalogueUpdateNoUpdateAvailable, null));
                return;
            }

            PermissionTools.SetFolderPermissionIfRequired(Path.GetDirectoryName(m_CatalogueDatabaseFileName));

            // A new downloader is created for each request and subscribed before the download
            // starts. All further work happens in UpdateIndexFileDownloaderDownloadCompleted.
            IDownloader downloader = (IDownloader)Activator.CreateInstance(DownloaderType);
            downloader.DownloadCompleted += UpdateIndexFileDownloaderDownloadCompleted;
            downloader.DownloadProgressChanged += UpdateIndexFileDownloader_DownloadProgressChanged;

            string urlstr = UpdateIndexInfoFileUrl + UrlRandomizer.RandomGetParam;
            downloader.DownloadStreamAsync(urlstr);
        }

        private void UpdateIndexFileDownloader_DownloadProgressChanged(object sender, NetDownloaderProgressEventArgs e)
        {
            InvokeDownloadIndexInfoFileProgressChanged(e);
        }

        /// <summary>
        /// Handles completion of every index download, including those started after a redirect,
        /// because each redirect downloader is subscribed to this same method. The payload is
        /// either a redirect, which starts another index download, or an update index, which leads
        /// to file downloads or straight to PerformUpdate.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private void UpdateIndexFileDownloaderDownloadCompleted(object sender, NetDownloaderCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ErrorEventArgs errorEventArgs = new ErrorEventArgs(ErrorType.Download, Resources.Resources.ErrorWhileDownloadingDatabaseIndexFile, m_UpdateIndexInfoFileUrl);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                return;
            }

            object result;
            try
            {
                // The binary form is tried first. On any failure the same stream is read as SOAP,
                // and only when both fail is the run aborted with the exception.
                result = DataStreamUtilities.Deserialize(e.StreamResult, new UpdateFileSerializationBinder());
            }
            catch
            {
                try
                {
                    result = DataStreamUtilities.DeserializeSoap(e.StreamResult, new UpdateFileSerializationBinder());
                }
                catch (Exception exception)
                {
                    ErrorEventArgs errorEventArgs = new ErrorEventArgs(ErrorType.Exception, exception.Message, exception);
                    InvokeError(errorEventArgs);
                    InvokeAborted(new AbortEventArgs(AbortReason.Exception, errorEventArgs.Message, errorEventArgs));
                    return;
                }
            }
            // Branches on the runtime type name of the deserialized object.
            switch (result.GetType().Name)
            {
                case "UrlRedirectInformation":
                    {
                        UrlRedirectInformation urlRedirectInformation = (UrlRedirectInformation)result;
                        // The redirect is followed only when the MD5 of its Url matches
                        // UrlCheckSum. On a mismatch, break ends the handler after the abort
                        // events.
                        if (!MD5Hash.Compare(urlRedirectInformation.UrlCheckSum, MD5Hash.ComputeHash(urlRedirectInformation.Url), true))
                        {
                            ErrorEventArgs errorEventArgs = new ErrorEventArgs(ErrorType.InvalidChecksum, "Catalogue data update redirection url is invalid.", m_UpdateIndexInfoFileUrl);
                            InvokeError(errorEventArgs);
                            InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                            break;
                        }
                        // Every later step uses the redirected URL, including the file name used
                        // for the saved index copy and for cleanup.
                        m_UpdateIndexInfoFileUrl = urlRedirectInformation.Url;
                        InvokeReceivedRedirectInformation(new DownloadUpdateIndexFileCompletedEventArgs(e));

                        PermissionTools.SetFolderPermissionIfRequired(Path.GetDirectoryName(m_CatalogueDatabaseFileName));

                        IDownloader downloader = (IDownloader)Activator.CreateInstance(DownloaderType);
                        downloader.DownloadProgressChanged += UpdateIndexFileDownloader_DownloadProgressChanged;
                        downloader.DownloadCompleted += UpdateIndexFileDownloaderDownloadCompleted;

                        string urlstr = UpdateIndexInfoFileUrl + UrlRandomizer.RandomGetParam;
                        downloader.DownloadStreamAsync(urlstr);
                        break;
                    }
                case "CatalogueDatabaseUpdateIndex":
                    {
                        try
                        {
                            // Saves the raw index bytes into the update folder under the URL's
                            // file name. A failure here aborts before any update is selected.
                            PermissionTools.SetFolderPermissionIfRequired(Path.GetDirectoryName(m_CatalogueUpdatePath));
                            if (!Directory.Exists(m_CatalogueUpdatePath))
                                Directory.CreateDirectory(m_CatalogueUpdatePath);
                            e.StreamResult.BytesToFile(Path.Combine(m_CatalogueUpdatePath, Path.GetFileName(m_UpdateIndexInfoFileUrl)));
                        }
                        catch (Exception exception)
                        {
                            ErrorEventArgs errorEventArgs = new ErrorEventArgs(ErrorType.Exception, exception.Message, exception);
                            InvokeError(errorEventArgs);
                            InvokeAborted(new AbortEventArgs(AbortReason.Exception, errorEventArgs.Message, errorEventArgs));
                            return;
                        }

                        CatalogueDatabaseUpdateIndex catalogueDatabaseUpdateIndex = (CatalogueDatabaseUpdateIndex)result;
                        InvokeDownloadIndexInfoFileFinished(new DownloadUpdateIndexFileCompletedEventArgs(e));

                        // The choice depends on the running executable version and the current
                        // database timestamp. A null result means no update applies and leads to
                        // the else branch below.
                        m_RelevantUpdate = (CatalogueDatabaseUpdateInformation)catalogueDatabaseUpdateIndex.RelevantUpdates(m_CatalogueExecutable.Version, m_CatalogueDatabaseTimestamp);

                        if (m_RelevantUpdate != null)
                        {
                            if (m_Cancel)
                            {
                                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.DownloadingDatabaseUpdateAborted));
                                return;
                            }

                            // ReportRelevantUpdate only reports the choice; the request that
                            // follows is the point where handlers may decline with Cancel.
                            InvokeReportRelevantUpdate(new ReportRelevantUpdateEventArgs(m_RelevantUpdate, catalogueDatabaseUpdateIndex));

                            m_DialuxCloseRequired = m_RelevantUpdate.DialuxCloseRequired;
                            InvokeDownloadRelevantUpdateRequest(new RequestEventArgs(Resources.Resources.NewDatabaseUpdateAvailable, m_RelevantUpdate));

                            if (m_Cancel)
                            {
                                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.DownloadingDatabaseUpdateAborted));
                                return;
                            }

                            InvokeDownloadRelevantUpdateStarting(new EventArgs());

                            // Searching from 0 skips files that are already in the update folder
                            // with a matching checksum, so an interrupted run resumes. Example:
                            // with 3 files of which the first two are valid, the index is 2; if
                            // all 3 are valid it is 3, which equals Count, so PerformUpdate runs
                            // without any download.
                            m_RelevantUpdateFileIndex = GetMissingUpdateFileIndex(0, ref m_RelevantUpdate, m_CatalogueUpdatePath);

                            if (m_RelevantUpdateFileIndex != m_RelevantUpdate.UpdateFiles.Count)
                            {
                                PermissionTools.SetFolderPermissionIfRequired(Path.GetDirectoryName(m_CatalogueDatabaseFileName));

                                IDownloader databaseUpdateFileDownloader = (IDownloader)Activator.CreateInstance(DownloaderType);
                                databaseUpdateFileDownloader.DownloadProgressChanged += DatabaseUpdateFileDownloader_DownloadProgressChanged;
                                databaseUpdateFileDownloader.DownloadCompleted += UpdateFileDownloader_DownloadFileCompleted;

                                // The local file name is the last segment of the download URL,
                                // taken without the random query parameter that the request URL
                                // carries.
                                var updateFile = Path.GetFileName(m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex].DownloadUrl);

                                string updateFilePath = Path.Combine(m_CatalogueUpdatePath, updateFile);
                                if (!Directory.Exists(m_CatalogueUpdatePath))
                                    Directory.CreateDirectory(m_CatalogueUpdatePath);
                                // The index was returned because this file is missing or fails its
                                // checksum. Any stale copy is deleted before the download writes
                                // it anew; File.Delete does nothing when the file is absent.
                                File.Delete(updateFilePath);

                                string urlstr = m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex].DownloadUrl + UrlRandomizer.RandomGetParam;
                                databaseUpdateFileDownloader.DownloadFileAsync(urlstr, updateFilePath);
                            }
                            else
                            {
                                PerformUpdate();
                            }
                        }
                        else
                        {
                            // With no relevant update, a process that already ran PerformUpdate
                            // offers the catalogue restart; otherwise the whole update folder is
                            // deleted. Finished is raised in both cases with a null update.
                            if (_updatePerformed)
                            {
                                AskForCatalogueRestart();
                                CloseCatalogueIfRequired();
                                StartCatalogueIfRequired();
                            }
                            else
                            {
                                Directory.Delete(m_CatalogueUpdatePath, true);
                            }
                            InvokeFinished(new FinishEventArgs(FinishStatus.UpdateNotNecessary, Resources.Resources.MessageAlreadyUpToDate, m_RelevantUpdate));
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Closes the catalogue only when IsCatalogueRestartRequired is set. It raises
        /// CatalogueClosing and checks for cancel, kills the process, waits m_WaitClosing, raises
        /// CatalogueClosed, then raises CatalogueDatabaseUpdateStarting and checks for cancel
        /// again. PerformUpdate repeats the same sequence inline.
        /// </summary>
        private void CloseCatalogueIfRequired()
        {
            if (IsCatalogueRestartRequired)
            {
                InvokeCatalogueClosing(new CatalogueEventArgs(CatalogueStatus.Closing,
                                                              Resources.Resources.CatalogueWillBeClosed,
                                                              m_CatalogueExecutable.Executable + " " + m_CatalogueExecutable.StartParameter));

                if (m_Cancel)
                {
                    InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.UpdateDatabaseAborted));
                    return;
                }

                // Kills by process id when one is known; otherwise by the executable file name
                // without its extension, so for example "x.exe" becomes "x".
                if (!m_CatalogueExecutable.ProcessId.HasValue)
                    Processing.KillProcess(Path.GetFileNameWithoutExtension(m_CatalogueExecutable.ExecutableFileName));
                else
                    Processing.KillProcess(m_CatalogueExecutable.ProcessId.Value);

                // Blocks the calling thread so the killed process has time to exit before the
                // events and file operations that follow.
                Thread.Sleep(m_WaitClosing);

                InvokeCatalogueClosed(new CatalogueEventArgs(
                                          CatalogueStatus.Closed,
                                          Resources.Resources.CatalogueClosed,
                                          m_CatalogueExecutable.Executable + " " + m_CatalogueExecutable.StartParameter));
            }

            if (IsCatalogueRestartRequired)
            {
                InvokeCatalogueDatabaseUpdateStarting(new CatalogueEventArgs(
                                                          CatalogueStatus.Closed,
                                                          Resources.Resources.DatabaseUpdateWillBeStarted,
                                                          m_RelevantUpdate));
                if (m_Cancel)
                {
                    InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.UpdateDatabaseAborted));
                    return;
                }
            }
        }

        /// <summary>
        /// Starts the catalogue executable again with its start parameter in a normal window,
        /// between the Starting and Started events, and only when a restart is required.
        /// </summary>
        private void StartCatalogueIfRequired()
        {
            if (IsCatalogueRestartRequired)
            {
                InvokeCatalogueStarting(new CatalogueEventArgs(
                                            CatalogueStatus.Starting,
                                            Resources.Resources.CatalogueWillBeStarted,
                                            m_CatalogueExecutable.Executable + " " + m_CatalogueExecutable.StartParameter));

                Processing.StartProcess(m_CatalogueExecutable.Executable, ProcessWindowStyle.Normal, m_CatalogueExecutable.StartParameter, false);

                InvokeCatalogueStarted(new CatalogueEventArgs(
                                           CatalogueStatus.Started,
                                           Resources.Resources.CatalogueIsStarted,
                                           m_CatalogueExecutable.Executable + " " + m_CatalogueExecutable.StartParameter));
            }
        }

        /// <summary>
        /// Raises the update request with m_RelevantUpdate, which is null on the only path that
        /// calls this method. A cancel only produces the Aborted event.
        /// </summary>
        private void AskForCatalogueRestart()
        {
            InvokeCatalogueDatabaseUpdateRequest(new RequestEventArgs(Resources.Resources.ReadyToUpdateDatabase, m_RelevantUpdate));
            if (m_Cancel)
            {
                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.UpdateDatabaseAborted));
            }
        }

        /// <summary>
        /// Completion handler for downloads written straight to disk. It reports the finished file,
        /// checks for cancel, then asks GetMissingUpdateFileIndex for the next file, starting at
        /// the current index. Because that search re-checks the file just written, a file whose
        /// checksum still does not match is downloaded again under the same index.
        /// </summary>
        private void UpdateFileDownloader_DownloadFileCompleted(object sender, NetDownloaderCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // The payload is the update file information of the failed file, so Error handlers
                // can see which file it was.
                ErrorEventArgs errorEventArgs = new ErrorEventArgs(ErrorType.Download, Resources.Resources.ErrorDownloadingDatabaseFile, m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex]);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                return;
            }

            InvokeDownloadRelevantUpdateFileFinished(new DownloadUpdateFileCompletedEventArgs(e, m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex]));

            if (m_Cancel)
            {
                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.DownloadingDatabaseUpdateAborted));
                return;
            }

            m_RelevantUpdateFileIndex = GetMissingUpdateFileIndex(m_RelevantUpdateFileIndex, ref m_RelevantUpdate, m_CatalogueUpdatePath);

            // The next download is chained through this same handler, so the loop continues until
            // the index reaches Count or an error or cancel ends it.
            if (m_RelevantUpdateFileIndex != m_RelevantUpdate.UpdateFiles.Count)
            {
                PermissionTools.SetFolderPermissionIfRequired(Path.GetDirectoryName(m_CatalogueDatabaseFileName));

                IDownloader databaseUpdateFileDownloader = (IDownloader)Activator.CreateInstance(DownloaderType);
                databaseUpdateFileDownloader.DownloadProgressChanged += DatabaseUpdateFileDownloader_DownloadProgressChanged;
                databaseUpdateFileDownloader.DownloadCompleted += UpdateFileDownloader_DownloadFileCompleted;

                var updateFile = Path.GetFileName(m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex].DownloadUrl);

                string updateFilePath = Path.Combine(m_CatalogueUpdatePath, updateFile);
                if (!Directory.Exists(m_CatalogueUpdatePath))
                    Directory.CreateDirectory(m_CatalogueUpdatePath);
                File.Delete(updateFilePath);

                string urlstr = m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex].DownloadUrl + UrlRandomizer.RandomGetParam;
                databaseUpdateFileDownloader.DownloadFileAsync(urlstr, updateFilePath);
                return;
            }

            PerformUpdate();
        }

        /// <summary>
        /// Returns the first index from initialIndex onward whose file is missing in the update
        /// folder or whose MD5 differs from OriginFileChecksum, or Count when none does. Example:
        /// Count 3, initialIndex 1, file 1 valid and file 2 missing gives 2. An initialIndex of
        /// Count or more gives Count without checking anything. The ref parameter is only read.
        /// </summary>
        private int GetMissingUpdateFileIndex(int initialIndex, ref CatalogueDatabaseUpdateInformation relevantUpdate, string catalogueUpdatePath)
        {
            for (int index = initialIndex; index <= relevantUpdate.UpdateFiles.Count - 1; index++)
            {
                var uploadFileInfo = relevantUpdate.UpdateFiles[index];
                string uploadedFileName = Path.Combine(catalogueUpdatePath, Path.GetFileName(uploadFileInfo.DownloadUrl));
                if (!File.Exists(uploadedFileName))
                    return index;

                string originFile = Path.Combine(catalogueUpdatePath, Path.GetFileName(uploadFileInfo.DownloadUrl));

                string originalMd5;
                // The test runs on the full local path, lowercased. For such archives the compared
                // hash is taken from the .dxb entry inside, not from the archive bytes.
                if (originFile.ToLower().Contains("database.zip"))
                {
                    originalMd5 = GetDxbHashFromZip(originFile);
                }
                else
                {
                    originalMd5 = MD5Hash.ComputeFileHash(originFile);
                }
                if (!MD5Hash.Compare(originalMd5, uploadFileInfo.OriginFileChecksum, true))
                    return index;
            }

            return relevantUpdate.UpdateFiles.Count;
        }

        /// <summary>
        /// Opens the archive, takes the first entry whose name ends in .dxb (any case), and returns
        /// the MD5 of its decompressed content. It returns string.Empty when there is no such entry
        /// or when opening or reading throws.
        /// </summary>
        private static string GetDxbHashFromZip(string file)
        {
            try
            {
                using (var archive = ZipFile.OpenRead(file))
                {
                    var dxbEntry = archive.Entries.FirstOrDefault(x => x.Name.EndsWith(".dxb", StringComparison.OrdinalIgnoreCase));
                    if (dxbEntry == null)
                    {
                        return string.Empty;
                    }

                    using (var stream = dxbEntry.Open())
                    {
                        return MD5Hash.ComputeHash(stream);
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Puts the current update file information into the Optional slot of the downloader's own
        /// progress arguments, so subscribers can tell which file the progress belongs to.
        /// </summary>
        private void DatabaseUpdateFileDownloader_DownloadProgressChanged(object sender, NetDownloaderProgressEventArgs netDownloaderProgressEventArgs)
        {
            netDownloaderProgressEventArgs.Optional = m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex];
            InvokeDownloadRelevantUpdateFileProgressChanged(netDownloaderProgressEventArgs);
        }

        /// <summary>
        /// Completion handler for downloads returned as a stream. It writes the stream to the
        /// update folder only when both its length and its MD5 match the update information;
        /// otherwise it counts a retry, and reaching m_MaxRetries raises Error and Aborted.
        /// Example: with the default of 5, the fifth mismatch in a row triggers the error. The
        /// chain then continues as in the file-based handler.
        /// </summary>
        private void DatabaseUpdateFileDownloaderDownloadCompleted(object sender, NetDownloaderCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ErrorEventArgs errorEventArgs = new ErrorEventArgs(ErrorType.Download, Resources.Resources.ErrorDownloadingDatabaseFile, m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex]);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                return;
            }

            try
            {
                // The hash is computed only when the length already matches. A failure of either
                // check increments the same counter.
                if (e.StreamResult.Length == m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex].OriginFileSize)
                    if (MD5Hash.Compare(MD5Hash.ComputeHash(e.StreamResult), m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex].OriginFileChecksum, true))
                    {
                        PermissionTools.SetFolderPermissionIfRequired(Path.GetDirectoryName(m_CatalogueDatabaseFileName));

                        if (!Directory.Exists(m_CatalogueUpdatePath))
                            Directory.CreateDirectory(m_CatalogueUpdatePath);
                        e.StreamResult.BytesToFile(Path.Combine(m_CatalogueUpdatePath, Path.GetFileName(m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex].DownloadUrl)));
                        // A file that passes both checks resets the counter, so m_MaxRetries
                        // limits consecutive failures rather than the total over all files.
                        m_RetryCounter = 0;
                    }
                    else
                    {
                        m_RetryCounter++;
                    }
                else
                {
                    m_RetryCounter++;
                }

                if (m_RetryCounter == m_MaxRetries)
                {
                    ErrorEventArgs errorEventArgs = new ErrorEventArgs(ErrorType.Download, Resources.Resources.MaxDownloadCountReached, m_MaxRetries);
                    InvokeError(errorEventArgs);
                    InvokeAborted(new AbortEventArgs(AbortReason.Error, errorEventArgs.Message, errorEventArgs));
                }
            }
            catch (Exception exception)
            {
                ErrorEventArgs errorEventArgs = new ErrorEventArgs(ErrorType.Exception, exception.Message, exception);
                InvokeError(errorEventArgs);
                InvokeAborted(new AbortEventArgs(AbortReason.Exception, errorEventArgs.Message, errorEventArgs));
                return;
            }

            InvokeDownloadRelevantUpdateFileFinished(new DownloadUpdateFileCompletedEventArgs(e, m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex]));

            if (m_Cancel)
            {
                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.DownloadingDatabaseUpdateAborted));
                return;
            }

            // A rejected stream is never written, so the search returns the same index again and
            // that file is fetched once more.
            m_RelevantUpdateFileIndex = GetMissingUpdateFileIndex(m_RelevantUpdateFileIndex, ref m_RelevantUpdate, m_CatalogueUpdatePath);

            if (m_RelevantUpdateFileIndex != m_RelevantUpdate.UpdateFiles.Count)
            {
                PermissionTools.SetFolderPermissionIfRequired(Path.GetDirectoryName(m_CatalogueDatabaseFileName));

                IDownloader databaseUpdateFileDownloader = (IDownloader)Activator.CreateInstance(DownloaderType);
                databaseUpdateFileDownloader.DownloadProgressChanged += DatabaseUpdateFileDownloader_DownloadProgressChanged;
                // The chain subscribes this same method, so once a run uses stream downloads,
                // every later file is also fetched as a stream.
                databaseUpdateFileDownloader.DownloadCompleted += DatabaseUpdateFileDownloaderDownloadCompleted;

                string urlstr = m_RelevantUpdate.UpdateFiles[m_RelevantUpdateFileIndex].DownloadUrl;
                databaseUpdateFileDownloader.DownloadStreamAsync(urlstr + UrlRandomizer.RandomGetParam);
                return;
            }
            PerformUpdate();
        }

        /// <summary>
        /// Applies the downloaded files. It asks handlers for consent, waits for DIALux to close
        /// when required, and closes the catalogue when required. Then it backs up and removes old
        /// search tables and replaces files, either from a single database archive or file by file
        /// by type. With no errors it restarts the catalogue and cleans up; otherwise it moves
        /// every backup back to its original path and finishes as UpdateAborted.
        /// </summary>
        private void PerformUpdate()
        {
            // Set before the consent request, so for the rest of the process even a run cancelled
            // at this point counts as performed when a later StartUpdate finds no update.
            _updatePerformed = true;

            InvokeCatalogueDatabaseUpdateRequest(new RequestEventArgs(Resources.Resources.ReadyToUpdateDatabase, m_RelevantUpdate));

            if (m_Cancel)
            {
                InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.UpdateDatabaseAborted));
                return;
            }

            if (m_DialuxCloseRequired)
            {
                // Blocks the calling thread, polling every 200 ms and raising DialuxClosingRequest
                // each time, until no DIALux process is running or Cancel is called.
                while (DIALuxProgram.IsDialuxProcessRunning() && !m_Cancel)
                {
                    InvokeDialuxClosingRequest(new RequestEventArgs(Resources.Resources.DialuxMustBeClosed, null));
                    Thread.Sleep(200);
                }

                if (m_Cancel)
                {
                    InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.DialuxNotClosed));
                    return;
                }
            }

            if (IsCatalogueRestartRequired)
            {
                InvokeCatalogueClosing(new CatalogueEventArgs(CatalogueStatus.Closing,
                                                              Resources.Resources.CatalogueWillBeClosed,
                                                              m_CatalogueExecutable.Executable + " " + m_CatalogueExecutable.StartParameter));

                if (m_Cancel)
                {
                    InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.UpdateDatabaseAborted));
                    return;
                }

                if (!m_CatalogueExecutable.ProcessId.HasValue)
                    Processing.KillProcess(Path.GetFileNameWithoutExtension(m_CatalogueExecutable.ExecutableFileName));
                else
                    Processing.KillProcess(m_CatalogueExecutable.ProcessId.Value);

                Thread.Sleep(m_WaitClosing);

                InvokeCatalogueClosed(new CatalogueEventArgs(
                                          CatalogueStatus.Closed,
                                          Resources.Resources.CatalogueClosed,
                                          m_CatalogueExecutable.Executable + " " + m_CatalogueExecutable.StartParameter));
            }

            if (IsCatalogueRestartRequired)
            {
                InvokeCatalogueDatabaseUpdateStarting(new CatalogueEventArgs(
                                                          CatalogueStatus.Closed,
                                                          Resources.Resources.DatabaseUpdateWillBeStarted,
                                                          m_RelevantUpdate));
                if (m_Cancel)
                {
                    InvokeAborted(new AbortEventArgs(AbortReason.UserAbort, Resources.Resources.UpdateDatabaseAborted));
                    return;
                }
            }

            long globalBackupTimestamp = DateTime.UtcNow.Ticks;
            // Holds one flag per handled file, where true means that file failed.
            List<bool> partialUpdateError = new List<bool>(m_RelevantUpdate.UpdateFiles.Count);

            RemoveOldSearchTableFiles(globalBackupTimestamp);
            // The archive path is taken only when the update has exactly one file and that file's
            // OriginFileName equals database.zip in any case. Any other list is handled file by
            // file.
            if (m_RelevantUpdate.UpdateFiles.Count == 1 && m_RelevantUpdate.UpdateFiles[0].OriginFileName.ToLower().Equals("database.zip"))
            {
                HandleSingleZipFile(partialUpdateError, globalBackupTimestamp);
            }
            else
            {
                HandleDatabaseUpdateFiles(partialUpdateError, globalBackupTimestamp);
            }

            // Any single true flag triggers the rollback below. An empty list counts as success.
            if (!partialUpdateError.Contains(true))
            {
                if (IsCatalogueRestartRequired)
                {
                    InvokeCatalogueStarting(new CatalogueEventArgs(CatalogueStatus.Starting,
                                                                   Resources.Resources.CatalogueWillBeStarted,
                                                                   m_CatalogueExecutable.Executable + " " + m_CatalogueExecutable.StartParameter));

                    Processing.StartProcess(m_CatalogueExecutable.Executable, ProcessWindowStyle.Normal, m_CatalogueExecutable.StartParameter, false);

                    InvokeCatalogueStarted(new CatalogueEventArgs(CatalogueStatus.Started,
                                                                  Resources.Resources.CatalogueIsStarted,
                                                                  m_CatalogueExecutable.Executable + " " + m_CatalogueExecutable.StartParameter));
                }
                if (m_DeleteDownloadedFiles)
                    DeleteDownloadFiles(m_CatalogueUpdatePath, Path.GetFileName(m_UpdateIndexInfoFileUrl), m_RelevantUpdate);

                if (m_DeleteBackupFiles)
                    DeleteBackupFiles(m_CatalogueUpdatePath, m_BackupFileNames);

                InvokeFinished(new FinishEventArgs(FinishStatus.UpdateFinished, Resources.Resources.CatalogueDatabaseUpdated, m_RelevantUpdate));

                return;
            }

            // Each backup path maps through m_BackupOrigins to the file it was copied from.
            // Whatever now sits there is deleted and the backup is moved back, which also restores
            // search tables removed by RemoveOldSearchTableFiles.
            foreach (string backupFileName in m_BackupFileNames)
            {
                string path = Path.GetDirectoryName(m_BackupOrigins[backupFileName]);
                string filename = Path.GetFileName(m_BackupOrigins[backupFileName]);
                if (File.Exists(Path.Combine(path, filename)))
                    File.Delete(Path.Combine(path, filename));
                File.Move(backupFileName, Path.Combine(path, filename));
            }

            InvokeFinished(new FinishEventArgs(FinishStatus.UpdateAborted, Resources.Resources.CatalogueDatabaseUpdateAborted, m_RelevantUpdate));
        }

        /// <summary>
        /// Backs up and deletes the search table and schema files in the database folder. The
        /// backup is made before the delete, so the rollback can move the file back even though the
        /// delete itself may be skipped on error.
        /// </summary>
        private void RemoveOldSearchTableFiles(long globalBackupTimestamp)
        {
            var directory = Path.GetDirectoryName(m_CatalogueDatabaseFileName);
            var catalogueUpdatePath = m_CatalogueUpdatePath;

            var oldFiles = new List<string>();
            // In these patterns the parentheses match literally and * matches any text. A name
            // must start with the given prefix, so "SearchTable(*)" matches neither
            // LampSearchTable files nor SearchTableSchema files, and each family needs its own
            // pattern.
            oldFiles.AddRange(Directory.GetFiles(directory, "SearchTable(*).zip"));
            oldFiles.AddRange(Directory.GetFiles(directory, "SearchTable(*).xml"));
            oldFiles.AddRange(Directory.GetFiles(directory, "SearchTableSchema(*).xml"));

            oldFiles.AddRange(Directory.GetFiles(directory, "LampSearchTable(*).zip"));
            oldFiles.AddRange(Directory.GetFiles(directory, "LampSearchTable(*).xml"));
            oldFiles.AddRange(Directory.GetFiles(directory, "LampSearchTableSchema(*).xml"));

            foreach (var file in oldFiles)
            {
                m_BackupFileNames.Add(CreateFileBackup(globalBackupTimestamp, file, catalogueUpdatePath));

                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                    // By deleting old search tables, they will be recreated by the Catalogue.
                    // This cannot always be done on the fly as the file might still be blocked e.g. if the Catalogue is not closed/started in between.
                }
            }
        }

        /// <summary>
        /// Adds a false flag for each file before handling it, so partialUpdateError[i] exists to
        /// be overwritten. Executable files go to ExecuteFile, database files to the database
        /// folder, and plain files to the executable's folder. A type outside these three cases
        /// keeps its false flag.
        /// </summary>
        private void HandleDatabaseUpdateFiles(IList<bool> partialUpdateError, long globalBackupTimestamp)
        {
            for (int i = 0; i < m_RelevantUpdate.UpdateFiles.Count; i++)
            {
                var updateFileInformation = m_RelevantUpdate.UpdateFiles[i];
                partialUpdateError.Add(false);

                switch (updateFileInformation.UpdateFileType)
                {
                    case CatalogueDatabaseUpdateFileType.Executable:
                        partialUpdateError[i] = ExecuteFile(updateFileInformation, globalBackupTimestamp, m_CatalogueUpdatePath,
                                                            m_CatalogueDatabaseFileName);
                        break;
                    case CatalogueDatabaseUpdateFileType.Database:
                        partialUpdateError[i] = ExchangeDatabase(updateFileInformation, globalBackupTimestamp, m_CatalogueUpdatePath,
                                                                 m_CatalogueDatabaseFileName);
                        break;
                    case CatalogueDatabaseUpdateFileType.File:
                        partialUpdateError[i] = ExchangeFile(updateFileInformation, globalBackupTimestamp, m_CatalogueUpdatePath,
                                                             m_CatalogueExecutable.ExecutablePath);
                        break;
                }
            }
        }

        /// <summary>
        /// Extracts the single downloaded archive and installs each extracted top-level file into
        /// the database folder, adding one flag per file.
        /// </summary>
        private void HandleSingleZipFile(ICollection<bool> partialUpdateError, long globalBackupTimestamp)
        {
            var updateFileInformation = m_RelevantUpdate.UpdateFiles[0];

            var unzipFilePath = Path.Combine(m_CatalogueUpdatePath, Path.GetFileName(updateFileInformation.DownloadUrl));
            // Because unzipFilePath is already rooted, Path.Combine returns it with the extension
            // removed; for example <update>\database.zip gives <update>\database. This is the
            // folder DeleteDownloadFiles later removes.
            var unzipDir = Path.Combine(m_CatalogueUpdatePath, Path.ChangeExtension(unzipFilePath, null));

            var unzipFiles = UnzipFiles(unzipFilePath, unzipDir);

            foreach (var unzipFile in unzipFiles)
            {
                // ExchangeDatabase returns true when the copy failed, so the value added is an
                // error flag, as the rollback check in PerformUpdate expects.
                var exchangeSuccess = ExchangeDatabase(unzipFile, globalBackupTimestamp, m_CatalogueUpdatePath, m_CatalogueDatabaseFileName);
                partialUpdateError.Add(exchangeSuccess);
            }
        }

        /// <summary>
        /// Extracts every entry under unzipDir, creating subfolders and overwriting existing files,
        /// but returns only the files lying directly in unzipDir, since Directory.GetFiles does not
        /// search subfolders.
        /// </summary>
        private static IEnumerable<string> UnzipFiles(string filePath, string unzipDir)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    var unzipToFilePath = Path.GetFullPath(Path.Combine(unzipDir, entry.FullName));
                    // An entry whose name leads out of the extraction folder is not written.
                    if (!unzipToFilePath.StartsWith(Path.GetFullPath(unzipDir) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (!Directory.Exists(Path.GetDirectoryName(unzipToFilePath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(unzipToFilePath));
                    }

                    using (var fileInZipStream = entry.Open())
                    {
                        using (var destinationFileStream = new FileStream(unzipToFilePath, FileMode.Create, FileAccess.Write))
                        {
                            fileInZipStream.CopyTo(destinationFileStream);
                        }
                    }
                }
            }

            return Directory.GetFiles(unzipDir);
        }

        /// <summary>
        /// Copies the file into the Backup subfolder of the update path as
        /// &lt;ticks&gt;_&lt;name&gt;, records the original path in m_BackupOrigins, and returns
        /// the backup path for the caller to add to m_BackupFileNames. File.Copy without overwrite
        /// throws when that backup name already exists.
        /// </summary>
        private string CreateFileBackup(long globalBackupTimestamp, string fileName, string catalogueUpdatePath)
        {
            PermissionTools.SetFolderPermissionIfRequired(Path.GetDirectoryName(catalogueUpdatePath));

            string backupFolder = Path.Combine(catalogueUpdatePath, "Backup");
            if (!Directory.Exists(backupFolder))
            {
                Directory.CreateDirectory(backupFolder);
            }
            string backupFileName = Path.Combine(backupFolder, globalBackupTimestamp + "_" + Path.GetFileName(fileName));
            File.Copy(fileName, backupFileName);
            m_BackupOrigins[backupFileName] = fileName;
            return backupFileName;
        }

        /// <summary>
        /// Installs a downloaded database file under the database folder using OriginFileName,
        /// which may contain a subfolder; that is why the directory is created. An existing target
        /// is backed up first and then overwritten. Any exception is caught and returned as true,
        /// meaning the file failed.
        /// </summary>
        private bool ExchangeDatabase(CatalogueDatabaseUpdateFileInformation updateFileInformation, long globalBackupTimestamp, string catalogueUpdatePath,
                                      string catalogueDatabaseFileName)
        {
            bool updateFileError = false;

            try
            {
                string filename = Path.Combine(Path.GetDirectoryName(catalogueDatabaseFileName), updateFileInformation.OriginFileName);
                if (File.Exists(filename))
                {
                    m_BackupFileNames.Add(CreateFileBackup(globalBackupTimestamp, filename, catalogueUpdatePath));
                }

                // ensure sub directory exists before copying over the new file
                string directoryPath = Path.GetDirectoryName(filename);

                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                // The source is the downloaded copy, named after the last segment of its download
                // URL.
                string src = Path.Combine(catalogueUpdatePath, Path.GetFileName(updateFileInformation.DownloadUrl));
                File.Copy(src, filename, true);
                PermissionTools.SetFilePermissionIfRequired(m_CatalogueUpdatePath);
            }
            catch
            {
                updateFileError = true;
            }

            return updateFileError;
        }

        /// <summary>
        /// Overload for files extracted from the archive. The target takes the extracted file's own
        /// name. Since updateFileName is already a full path, Path.Combine returns it unchanged as
        /// the source.
        /// </summary>
        private bool ExchangeDatabase(string updateFileName, long globalBackupTimestamp, string catalogueUpdatePath,
                                      string catalogueDatabaseFileName)
        {
            bool updateFileError = false;

            try
            {
                string filename = Path.Combine(Path.GetDirectoryName(catalogueDatabaseFileName), Path.GetFileName(updateFileName));
                if (File.Exists(filename))
                {
                    m_BackupFileNames.Add(CreateFileBackup(globalBackupTimestamp, filename, catalogueUpdatePath));
                }

                // ensure sub directory exists before copying over the new file
                string directoryPath = Path.GetDirectoryName(filename);

                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                string src = Path.Combine(catalogueUpdatePath, updateFileName);
                File.Copy(src, filename, true);
                PermissionTools.SetFilePermissionIfRequired(m_CatalogueUpdatePath);
            }
            catch
            {
                updateFileError = true;
            }

            return updateFileError;
        }

        /// <summary>
        /// Installs a plain file in the catalogue executable's folder. An existing file is backed
        /// up and replaced only when OriginFileVersion.CompareVersion against its FileVersion
        /// returns 1; any other result leaves it untouched with no error. A missing file is copied
        /// without overwrite. Exceptions are returned as true.
        /// </summary>
        private bool ExchangeFile(CatalogueDatabaseUpdateFileInformation updateFileInformation, long globalBackupTimestamp, string catalogueUpdatePath,
                                  string cataloguePath)
        {
            bool updateFileError = false;
            try
            {
                string filename = Path.Combine(cataloguePath, updateFileInformation.OriginFileName);
                if (File.Exists(filename))
                {
                    string fileVersion = FileVersionInfo.GetVersionInfo(filename).FileVersion;
                    if (updateFileInformation.OriginFileVersion.CompareVersion(fileVersion) == 1)
                    {
                        m_BackupFileNames.Add(CreateFileBackup(globalBackupTimestamp, filename, catalogueUpdatePath));

                        string src = Path.Combine(catalogueUpdatePath, Path.GetFileName(updateFileInformation.DownloadUrl));
                        File.Copy(src, filename, true);
                        PermissionTools.SetFilePermissionIfRequired(m_CatalogueUpdatePath);
                    }
                }
                else
                {
                    string src = Path.Combine(catalogueUpdatePath, Path.GetFileName(updateFileInformation.DownloadUrl));
                    File.Copy(src, filename);
                    PermissionTools.SetFilePermissionIfRequired(m_CatalogueUpdatePath);
                }
            }
            catch
            {
                updateFileError = true;
            }

            return updateFileError;
        }

        /// <summary>
        /// After success, deletes the saved index copy, every downloaded update file and the folder
        /// extracted from each zip, then the whole update folder if no file remains anywhere below
        /// it. Every exception is swallowed, so the first failure silently skips the remaining
        /// deletions.
        /// </summary>
        private void DeleteDownloadFiles(string catalogueUpdatePath, string updateIndexFilename, CatalogueDatabaseUpdateInformation relevantUpdate)
        {
            try
            {
                File.Delete(Path.Combine(catalogueUpdatePath, updateIndexFilename));
                foreach (CatalogueDatabaseUpdateFileInformation updateFile in relevantUpdate.UpdateFiles)
                {
                    string filename = Path.GetFileName(updateFile.DownloadUrl);
                    File.Delete(Path.Combine(catalogueUpdatePath, filename));

                    // The extracted folder name is the file name without its extension, matching
                    // the folder HandleSingleZipFile extracts into.
                    if (filename.EndsWith("zip", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var extractedDirectory = Path.GetFileNameWithoutExtension(filename);
                        if (Directory.Exists(Path.Combine(catalogueUpdatePath, extractedDirectory)))
                        {
                            Directory.Delete(Path.Combine(catalogueUpdatePath, extractedDirectory), true);
                        }
                    }
                }

                // The count includes the Backup subfolder. While backups remain, the folder is
                // kept; DeleteBackupFiles runs afterwards and makes the same check again.
                if (Directory.GetFiles(catalogueUpdatePath, "*.*", SearchOption.AllDirectories).LongLength == 0)
                    Directory.Delete(catalogueUpdatePath, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes each backup listed for this run, then the Backup folder once it is empty, then
        /// the update folder once no file is left below it. The list holds full paths, so
        /// Path.Combine returns each path unchanged. Exceptions are swallowed.
        /// </summary>
        private void DeleteBackupFiles(string catalogueUpdatePath, List<string> backupFileNames)
        {
            try
            {
                foreach (string fileName in backupFileNames)
                {
                    File.Delete(Path.Combine(Path.Combine(catalogueUpdatePath, "Backup"), fileName));
                }
                if (Directory.GetFiles(Path.Combine(catalogueUpdatePath, "Backup"), "*.*").LongLength == 0)
                    Directory.Delete(Path.Combine(catalogueUpdatePath, "Backup"));
                if (Directory.GetFiles(catalogueUpdatePath, "*.*", SearchOption.AllDirectories).LongLength == 0)
                    Directory.Delete(catalogueUpdatePath, true);
            }
            catch
            {
            }
        }

        #endregion Update

        /// <summary>
        /// Public helper that removes the saved index copy and deletes the update folder once it
        /// holds no files at any depth. Any exception, including a missing folder, is ignored.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                File.Delete(Path.Combine(m_CatalogueUpdatePath, Path.GetFileName(m_UpdateIndexInfoFileUrl)));
                if (Directory.GetFiles(m_CatalogueUpdatePath, "*.*", SearchOption.AllDirectories).LongLength == 0)
                    Directory.Delete(m_CatalogueUpdatePath, true);
            }
            catch { }
        }
    }
}
