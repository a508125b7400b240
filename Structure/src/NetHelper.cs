/*
 * Starts asynchronous downloads, either to a file or into memory, through one shared WebClient.
 * Before each call it applies the optional proxy and server credentials that callers set as
 * properties. The WebClient's completion events are raised again from this object, so subscribers
 * see the helper as sender. Because the client is shared, a new download has to wait until the
 * previous one has finished or been cancelled; WebClient rejects a second operation while one is
 * in progress.
 */
using System;
using System.ComponentModel;
using System.Net;

#pragma warning disable SYSLIB0014

namespace Structure {
    [Obsolete("This API uses obsolete APIs: WebRequest, HttpWebRequest, ServicePoint, WebClient", DiagnosticId = "SYSLIB0014", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0014")]
    public class NetHelper {
        readonly WebClient _wc;
        string _password = string.Empty;
        string _proxyAdress = string.Empty;
        string _proxyPassword = string.Empty;
        /// <summary>
        /// Used only when ProxyAdress is non-empty.
        /// </summary>
        int _proxyPort = 8080;
        string _proxyUserDomain = string.Empty;
        string _proxyUserName = string.Empty;
        string _userName = string.Empty;

        public NetHelper() {
            _wc = new WebClient();
            // The handlers are subscribed once, here; they only forward to this class's public
            // events.
            _wc.DownloadFileCompleted += WC_DownloadFileCompleted;
            _wc.DownloadDataCompleted += WC_DownloadDataCompleted;
        }

        public string UserName {
            get => _userName;
            set => _userName = value;
        }

        public string Password {
            get => _password;
            set => _password = value;
        }

        public string ProxyAdress {
            get => _proxyAdress;
            set => _proxyAdress = value;
        }

        public string ProxyUserName {
            get => _proxyUserName;
            set => _proxyUserName = value;
        }

        public int ProxyPort {
            get => _proxyPort;
            set => _proxyPort = value;
        }

        public string ProxyPassword {
            get => _proxyPassword;
            set => _proxyPassword = value;
        }

        public string ProxyUserDomain {
            get => _proxyUserDomain;
            set => _proxyUserDomain = value;
        }

        public IWebProxy Proxy {
            get => _wc.Proxy;
            set => _wc.Proxy = value;
        }
        public event AsyncCompletedEventHandler DownloadFileCompleted;

        public event DownloadDataCompletedEventHandler DownloadDataCompleted;

        public void DownloadAsync(string url, string fileName) {
            // With an empty ProxyAdress, the client keeps whatever proxy it already has, including
            // one set through Proxy or by an earlier call. The proxy credentials are attached even
            // when ProxyUserName is empty.
            if (!string.IsNullOrEmpty(_proxyAdress)) {
                var eProx = new WebProxy(ProxyAdress, ProxyPort) {
                    Credentials = new NetworkCredential(ProxyUserName, ProxyPassword, ProxyUserDomain)
                };
                _wc.Proxy = eProx;
            }

            // Credentials are only replaced when a user name is set, so clearing UserName later
            // leaves the credentials from an earlier call on the client.
            if (!string.IsNullOrEmpty(_userName)) _wc.Credentials = new NetworkCredential(_userName, _password);

            // A relative or malformed URL throws UriFormatException here, after the proxy and
            // credentials have already been applied but before any download starts.
            Uri downloadUri = new Uri(url);

            _wc.DownloadFileAsync(downloadUri, fileName);
        }

        /// <summary>
        /// Takes the same proxy and credential steps as DownloadAsync, but the bytes arrive in the
        /// Result of DownloadDataCompleted instead of in a file.
        /// </summary>
        public void DownloadStreamAsync(string url) {
            if (!string.IsNullOrEmpty(_proxyAdress)) {
                var eProx = new WebProxy(ProxyAdress, ProxyPort) {
                    Credentials = new NetworkCredential(ProxyUserName, ProxyPassword, ProxyUserDomain)
                };
                _wc.Proxy = eProx;
            }

            if (!string.IsNullOrEmpty(_userName)) _wc.Credentials = new NetworkCredential(_userName, _password);

            Uri downloadUri = new Uri(url);

            _wc.DownloadDataAsync(downloadUri);
        }

        void WC_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e) {
            // Passes this helper, not the WebClient, as sender; with no subscriber, the downloaded
            // data is dropped.
            DownloadDataCompleted?.Invoke(this, e);
        }

        void WC_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
            DownloadFileCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// A cancelled download still raises its completed event, with Cancelled set to true.
        /// </summary>
        public void CancelDownloadAsync() {
            _wc.CancelAsync();
        }
    }
}
