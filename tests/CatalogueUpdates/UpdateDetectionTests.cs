using CatalogueUpdateServer;
using Dial.Catalogues.Update;
using Dial.Catalogues.UpdateDetection;
using Xunit;

namespace Tests.CatalogueUpdates {
   /// <summary>
   /// The update detection (008) against an update server on 127.0.0.1, through the URI-based
   /// detector: UpdateDetector's fixed host is not reached from here.
   /// </summary>
   public sealed class UpdateDetectionTests : IDisposable {
      private readonly UpdateSite _site = new();

      public void Dispose() => _site.Dispose();

      /// <summary>
      /// Subscribes before starting the check, so an answer raised during CheckForDatabaseUpdate
      /// itself is not lost. TryTake blocks until the first answer or the timeout; a timeout fails
      /// the test with "no answer", so a returned null is always a null the detector reported.
      /// </summary>
      private static bool? FirstAnswer(IUpdateDetector detector, TimeSpan timeout) {
         var answers = new System.Collections.Concurrent.BlockingCollection<bool?>();
         detector.IsUpdateAvailable += answers.Add;
         detector.CheckForDatabaseUpdate();
         Assert.True(answers.TryTake(out var answer, timeout), "no answer");
         return answer;
      }

      /// <summary>
      /// The index and release addresses are separate, so a test can point the one it does not
      /// exercise at "none.bin", a name it never publishes.
      /// </summary>
      private UriBasedUpdateDetector Detector(string databaseIndexUri, string releaseUri) =>
         new(databaseIndexUri, releaseUri, new DxbMetadataReader(_site.Database), "1.0.0.0");

      [Fact]
      public void A_newer_catalogue_release_is_reported_through_the_composite() {
         UpdatePublisher.PublishRelease(_site.Served, _site.Server.BaseUrl, "1.1.0.0", _site.File("Setup.exe", "setup"));
         var composite = new CompositeUpdateDetector([Detector(_site.Url("none.bin"), _site.Url(UpdatePublisher.ReleaseFileName))]);

         Assert.True(FirstAnswer(composite, TimeSpan.FromSeconds(20)));
      }

      [Theory]
      [InlineData(+1, true)]
      [InlineData(-1, false)]
      public void An_index_entry_newer_than_the_database_timestamp_is_an_update_an_older_one_not(long offset, bool expected) {
         // With DatabaseTimestamp 20240115, offset +1 publishes an entry at 20240116 (newer, an
         // update) and -1 one at 20240114 (older, none).
         UpdatePublisher.PublishDatabaseUpdate(_site.Served, _site.Server.BaseUrl, UpdateSite.DatabaseTimestamp + offset, "1.0.0.0",
                                               [(CatalogueDatabaseUpdateFileType.Database, _site.File("Catalogue.dxb", "database"))]);

         Assert.Equal(expected, FirstAnswer(Detector(_site.Url(UpdatePublisher.IndexFileName), _site.Url("none.bin")), TimeSpan.FromSeconds(20)));
      }

      [Fact]
      public void Two_index_entries_of_one_timestamp_and_catalogue_version_give_an_update() {
         // Both keys pair timestamp 20240116 with a version string; both are newer than the
         // installed timestamp 20240115 passed below.
         var index = new CatalogueDatabaseUpdateIndex(new Dictionary<string, object> { ["20240116 1.0.0.0"] = "a", ["20240116 1.1.0.0"] = "b" });

         Assert.NotNull(index.RelevantUpdates("1.0.0.0", 20240115));
      }

      [Fact]
      public void An_unreachable_server_makes_the_detection_not_possible() {
         // The base URL is kept before the server is disposed, so the addresses still name its
         // port but nothing answers there.
         var closed = _site.Server.BaseUrl;
         _site.Server.Dispose();

         // The wait is longer than in the other tests to leave time for the failed connection
         // before the null answer.
         Assert.Null(FirstAnswer(Detector(closed + UpdatePublisher.IndexFileName, closed + UpdatePublisher.ReleaseFileName), TimeSpan.FromSeconds(45)));
      }
   }
}
