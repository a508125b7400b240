/*
 * Downloads files through NetHelper and checks the written bytes, the proxy path, a 404 and
 * cancellation. Each test instance copies downlight.ldt into its own temp folder and serves that
 * folder with an UpdateFolderServer. Dispose stops the server before deleting the folder. Await
 * turns NetHelper's completion events into a blocking wait with a 30-second limit.
 */
using System.ComponentModel;
using System.Net;
using CatalogueUpdateServer;
using Structure;
using Xunit;

namespace Tests.Hosting {
   /// <summary>NetHelper's downloads from a folder served on 127.0.0.1, directly and through the proxy stand-in.</summary>
   public sealed class DownloadTests : IDisposable {
      private readonly string _folder = Path.Combine(Path.GetTempPath(), "downloads-" + Guid.NewGuid().ToString("N"));
      private readonly UpdateFolderServer _server;

      public DownloadTests() {
         Directory.CreateDirectory(_folder);
         System.IO.File.Copy(TestData.PathOf("downlight.ldt"), Path.Combine(_folder, "downlight.ldt"));
         _server = new UpdateFolderServer(_folder);
      }

      public void Dispose() {
         _server.Dispose();
         Directory.Delete(_folder, true);
      }

      [Fact]
      public void A_download_writes_the_served_bytes_directly_and_through_a_proxy() {
         var served = System.IO.File.ReadAllBytes(TestData.PathOf("downlight.ldt"));
         var file = Path.Combine(_folder, "downloaded.ldt");
         var net = new NetHelper();
         // The handler is attached before the download starts, so a completion that arrives
         // quickly is not missed.
         var completed = Await<AsyncCompletedEventArgs>(done => net.DownloadFileCompleted += (_, e) => done(e), () => net.DownloadAsync(_server.BaseUrl + "downlight.ldt", file));
         Assert.Null(completed.Error);
         Assert.Equal(served, System.IO.File.ReadAllBytes(file));

         using var proxy = new HttpProxy(_server);
         net = new NetHelper { ProxyAdress = "127.0.0.1", ProxyPort = proxy.Port };
         // The .invalid host never resolves, so the bytes can only have come through the proxy,
         // which logs the absolute-URI request line.
         var data = Await<DownloadDataCompletedEventArgs>(done => net.DownloadDataCompleted += (_, e) => done(e), () => net.DownloadStreamAsync("http://catalogue.invalid/downlight.ldt"));
         Assert.Equal(served, data.Result);
         Assert.Equal(new[] { "GET http://catalogue.invalid/downlight.ldt" }, proxy.Requests);

         var missing = Await<DownloadDataCompletedEventArgs>(done => net.DownloadDataCompleted += (_, e) => done(e), () => net.DownloadStreamAsync("http://catalogue.invalid/missing.ldt"));
         // A second handler on the same NetHelper receives this result. The missing file surfaces
         // as a WebException that carries a 404 response.
         Assert.True(missing.Error is WebException { Response: HttpWebResponse { StatusCode: HttpStatusCode.NotFound } }, missing.Error?.ToString());
      }

      [Fact]
      public void A_cancelled_download_ends_as_cancelled_before_the_whole_file_is_written() {
         using (var big = System.IO.File.Create(Path.Combine(_folder, "big.bin"))) {
            // 16 << 20 is 16,777,216 bytes (16 MiB), so the cancel issued right after the start
            // lands before the whole file is written.
            big.SetLength(16 << 20);
         }
         var file = Path.Combine(_folder, "big-downloaded.bin");
         var net = new NetHelper();

         var completed = Await<AsyncCompletedEventArgs>(done => net.DownloadFileCompleted += (_, e) => done(e), () => {
            net.DownloadAsync(_server.BaseUrl + "big.bin", file);
            net.CancelDownloadAsync();
         });

         Assert.True(completed.Cancelled);
         Assert.True(!System.IO.File.Exists(file) || new FileInfo(file).Length < 16 << 20);
      }

      private static T Await<T>(Action<Action<T>> subscribe, Action start) where T : AsyncCompletedEventArgs {
         var result = new TaskCompletionSource<T>();
         // TrySetResult is used because handlers stay attached. On the reused NetHelper, the first
         // data handler fires again for the 404 download, and its already completed source must
         // not throw.
         subscribe(e => result.TrySetResult(e));
         start();
         Assert.True(result.Task.Wait(TimeSpan.FromSeconds(30)), "no completion within 30 s");
         return result.Task.Result;
      }
   }
}
