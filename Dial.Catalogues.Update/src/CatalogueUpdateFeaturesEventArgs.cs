/*
 * Defines the event argument classes used while updating catalogues: abort, catalogue status,
 * release download, update file download, index download, error, finish, relevant update, request
 * and setup progress. Most of them carry a status or reason, a message and an untyped Optional
 * payload whose meaning is up to the code raising the event. Each constructor copies its arguments
 * unchanged and does no checking. Only AbortEventArgs, ErrorEventArgs and FinishEventArgs also
 * have a parameterless constructor.
 */
using System;

namespace Dial.Catalogues.Update
{
    public class AbortEventArgs : EventArgs
    {
        public AbortReason     Reason { get; set; }
        /// <summary>
        /// The "" default holds only for the parameterless constructor; the other constructor
        /// assigns the given message even if it is null.
        /// </summary>
        public string          Message { get; set; } = "";
        public object          Optional { get; set; }

        public AbortEventArgs()
        {}
        /// <summary>
        /// optional defaults to null, so callers can pass just a reason and a message.
        /// </summary>
        public AbortEventArgs(AbortReason  reason,
                              string       message,
                              object       optional = null)
        {
             Reason       = reason;
             Message      = message;
             Optional     = optional;
        }
    } // AbortEventArgs

    public class CatalogueEventArgs : EventArgs
    {
        public CatalogueStatus Status { get; set;}
        /// <summary>
        /// There is no default, so Message is whatever the constructor received, null included.
        /// </summary>
        public string          Message { get; set; }
        public object          Optional { get; set; }

        /// <summary>
        /// This is the only constructor, so all three values must be supplied, though Optional may
        /// be null.
        /// </summary>
        public CatalogueEventArgs(CatalogueStatus catalogueStatus,
                                  string          message,
                                  object          optional)
        {
             Status       = catalogueStatus;
             Message      = message;
             Optional     = optional;
        }
    } // CatalogueEventArgs

    public class DownloadCompletedEventArgs : EventArgs
    {
     /// <summary>
     /// Describes the release that was downloaded, next to the downloader's own completion
     /// arguments.
     /// </summary>
     private CatalogueUpdateReleaseInformation
                                m_DownloadFileInfo;

     /// <summary>
     /// The downloader's completion arguments are passed through as received, so handlers read the
     /// download outcome from here.
     /// </summary>
     private Common.NetDownloaderCompletedEventArgs
                                m_DownloadCompletedEventArgs;

     private Object             m_Optional;

     public CatalogueUpdateReleaseInformation DownloadFileInfo
     {
         get { return m_DownloadFileInfo; }
         set { m_DownloadFileInfo = value; }
     }

     public Common.NetDownloaderCompletedEventArgs DownloadCompletedArgs
     {
         get { return m_DownloadCompletedEventArgs; }
         set { m_DownloadCompletedEventArgs = value; }
     }

     public Object Optional
     {
         get { return m_Optional; }
         set { m_Optional = value; }
     }


     public DownloadCompletedEventArgs(
                CatalogueUpdateReleaseInformation catalogueUpdateInformation,
                Common.NetDownloaderCompletedEventArgs downloadCompletedEventArgs,
                Object optional)
     {
         m_DownloadFileInfo           = catalogueUpdateInformation;
         m_DownloadCompletedEventArgs = downloadCompletedEventArgs;
         m_Optional                   = optional;
     }

    } // DownloadCompletedEventArgs

    public class DownloadUpdateFileCompletedEventArgs : EventArgs
    {
     private Common.NetDownloaderCompletedEventArgs
                                m_DownloadCompletedEventArgs;

     /// <summary>
     /// Pairs the downloader result with the update file entry it belongs to, so a handler can tell
     /// which of an update's files finished.
     /// </summary>
     private CatalogueDatabaseUpdateFileInformation
                                m_UpdateFileInformation;


     private Object             m_Optional;

     public Common.NetDownloaderCompletedEventArgs DownloadCompletedEventArgs
     {
         get { return m_DownloadCompletedEventArgs; }
         set { m_DownloadCompletedEventArgs = value; }
     }

     public CatalogueDatabaseUpdateFileInformation UpdateFileInformation
     {
         get { return m_UpdateFileInformation; }
         set { m_UpdateFileInformation = value; }
     }

     public Object Optional
     {
         get { return m_Optional; }
         set { m_Optional = value; }
     }

     public DownloadUpdateFileCompletedEventArgs(
         Common.NetDownloaderCompletedEventArgs downloadCompletedEventArgs,
                CatalogueDatabaseUpdateFileInformation updateFileInformation,
                Object optional = null)
     {
         m_DownloadCompletedEventArgs = downloadCompletedEventArgs;
         m_UpdateFileInformation      = updateFileInformation;
         m_Optional                   = optional;
     }

    } // DownloadUpdateFileCompletedEventArgs

    public class DownloadUpdateIndexFileCompletedEventArgs : EventArgs
    {
     /// <summary>
     /// This class carries only the downloader result and Optional, with no file description,
     /// because it reports the index download.
     /// </summary>
     private Common.NetDownloaderCompletedEventArgs
                                _mNetDownloaderCompletedEventArgs;

     private Object             m_Optional;

     public Common.NetDownloaderCompletedEventArgs NetDownloaderCompletedArgs
     {
         get { return _mNetDownloaderCompletedEventArgs; }
         set { _mNetDownloaderCompletedEventArgs = value; }
     }

     public Object Optional
     {
         get { return m_Optional; }
         set { m_Optional = value; }
     }


     public DownloadUpdateIndexFileCompletedEventArgs(
                Common.NetDownloaderCompletedEventArgs netDownloaderCompletedEventArgs,
                                Object optional = null)
     {
         _mNetDownloaderCompletedEventArgs = netDownloaderCompletedEventArgs;
         m_Optional                        = optional;
     }

    } // DownloadUpdateIndexFileCompletedEventArgs


    public class ErrorEventArgs : EventArgs
    {
        private ErrorType     m_Type;

        /// <summary>
        /// Starts as ""; only the parameterless constructor keeps that value.
        /// </summary>
        private string        m_Message = "";
        private Object        m_Optional;

        public ErrorType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        public Object Optional
        {
            get { return m_Optional; }
            set { m_Optional = value; }
        }

        /// <summary>
        /// Leaves Type at the enum's zero value until it is set.
        /// </summary>
        public ErrorEventArgs()
        {}

        public ErrorEventArgs(ErrorType type,
                              string    message,
                              Object    optional)
        {
            m_Type     = type;
            m_Message  = message;
            m_Optional = optional;
        }

    } // ErrorEventArgs

    public class FinishEventArgs : EventArgs
    {
        private FinishStatus  m_Status;

        private string        m_Message = "";
        private Object        m_Optional;

        public FinishStatus Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        public Object Optional
        {
            get { return m_Optional; }
            set { m_Optional = value; }
        }

        /// <summary>
        /// Leaves Status at the enum's zero value and Message as "".
        /// </summary>
        public FinishEventArgs()
        {}

        public FinishEventArgs(FinishStatus status,
                               string       message,
                               Object       optional)
        {
            m_Status   = status;
            m_Message  = message;
            m_Optional = optional;
        }

    } // FinishEventArgs

    public class ReportRelevantUpdateEventArgs : EventArgs
    {
        private CatalogueDatabaseUpdateInformation
                                    m_RelevantUpdate;
        /// <summary>
        /// The index is carried alongside the selected update, so handlers can reach the other
        /// entries too.
        /// </summary>
        private CatalogueDatabaseUpdateIndex
                                    m_OrigionCatalogueDataUpdateIndex;

        public CatalogueDatabaseUpdateInformation RelevantUpdate
        {
            get { return m_RelevantUpdate; }
            set { m_RelevantUpdate = value; }
        }

        public CatalogueDatabaseUpdateIndex OrigionCatalogueDataUpdateIndex
        {
            get { return m_OrigionCatalogueDataUpdateIndex; }
            set { m_OrigionCatalogueDataUpdateIndex = value; }
        }

        public ReportRelevantUpdateEventArgs(
                CatalogueDatabaseUpdateInformation relevantUpdate,
                CatalogueDatabaseUpdateIndex catalogueDatabaseUpdateIndex)
        {
            m_RelevantUpdate                  = relevantUpdate;
            m_OrigionCatalogueDataUpdateIndex = catalogueDatabaseUpdateIndex;
        }
    } // ReportRelevantUpdateEventArgs

    public class RequestEventArgs : EventArgs
    {
        /// <summary>
        /// There is no default; Message is null unless the constructor is given a value.
        /// </summary>
        private string        m_Message;

        private Object        m_Optional;

        public string Message
        {
                    get { return m_Message; }
                    set { m_Message = value; }
                }

        public Object Optional
        {
                    get { return m_Optional; }
                    set { m_Optional = value; }
                }

        /// <summary>
        /// This is the only constructor, so a message and a payload must always be passed, either
        /// of which may be null.
        /// </summary>
        public RequestEventArgs(string message, Object optional)
        {
            m_Message  = message;
            m_Optional = optional;
        }
    } // RequestEventArgs

    public class SetupEventArgs : EventArgs
    {
        /// <summary>
        /// The progress stage of the setup that this event reports.
        /// </summary>
        private SetupProgressStatus
                              m_ProgressStatus;
        private string        m_Message;
        private Object        m_Optional;

        public SetupProgressStatus ProgressStatus
        {
            get { return m_ProgressStatus; }
            set { m_ProgressStatus = value; }
        }

        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        public Object Optional
        {
            get { return m_Optional; }
            set { m_Optional = value; }
        }

        /// <summary>
        /// All three arguments are stored as given, so Message and Optional may be null.
        /// </summary>
        public SetupEventArgs(SetupProgressStatus progressStatus,
                              string              message,
                              Object              optional)
        {
            m_ProgressStatus = progressStatus;
            m_Message        = message;
            m_Optional       = optional;
        }

    } // SetupEventArgs
} // Dial.Catalogues.Update
