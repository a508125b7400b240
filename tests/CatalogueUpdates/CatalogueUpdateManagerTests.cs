// The updaters are marked obsolete for their BinaryFormatter, which net48 runs as it is.
#pragma warning disable SYSLIB0011
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using CatalogueUpdateServer;
using Dial.Catalogues.Update;
using Xunit;
using ErrorEventArgs = Dial.Catalogues.Update.ErrorEventArgs;

namespace Tests.CatalogueUpdates {
   /// <summary>The program and database updaters (007) against an update server on 127.0.0.1.</summary>
   public sealed class CatalogueUpdateManagerTests : IDisposable {
      /// <summary>
      /// StartUpdate returns before the update ends, so each test blocks on _end for at most this
      /// long before failing.
      /// </summary>
      private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
      private readonly UpdateSite _site = new();
      /// <summary>
      /// Both the Aborted and the Finished handlers set this, so one Wait covers either outcome.
      /// Whichever event fired leaves its arguments in _aborted or _finished.
      /// </summary>
      private readonly ManualResetEventSlim _end = new();
      /// <summary>
      /// Every Error event is collected, so a test can check that exactly one error was raised and
      /// that Aborted carried that same one.
      /// </summary>
      private readonly List<ErrorEventArgs> _errors = new();
      private AbortEventArgs? _aborted;
      private FinishEventArgs? _finished;

      public void Dispose() => _site.Dispose();

      private StandardCatalogueUpdateManager ProgramManager(int catalogueProcessId) {
         // The release URL comes from the site, while the process id varies by test. The first
         // test passes a real sleeping process that the update must end, and the others pass
         // int.MaxValue.
         var manager = new StandardCatalogueUpdateManager(_site.Url(UpdatePublisher.ReleaseFileName), catalogueProcessId, "/bin/sleep", "1", _site.UpdateFolder);
         manager.CatalogueExecutable.Version = "1.0.0.0";
         manager.Error += (_, e) => _errors.Add(e);
         manager.Aborted += (_, e) => { _aborted = e; _end.Set(); };
         manager.Finished += (_, e) => { _finished = e; _end.Set(); };
         return manager;
      }

      private StandardCatalogueDatabaseUpdateManager DatabaseManager() {
         var manager = new StandardCatalogueDatabaseUpdateManager(_site.Url(UpdatePublisher.IndexFileName), new CatalogueExecutableInformation { Version = "1.2.0.0" },
                                                                  _site.UpdateFolder, _site.Database, UpdateSite.DatabaseTimestamp);
         manager.Error += (_, e) => _errors.Add(e);
         manager.Aborted += (_, e) => { _aborted = e; _end.Set(); };
         manager.Finished += (_, e) => { _finished = e; _end.Set(); };
         return manager;
      }

      [Fact]
      public void A_newer_release_is_loaded_and_set_up_with_the_catalogue_closed_and_started_again() {
         UpdatePublisher.PublishRelease(_site.Served, _site.Server.BaseUrl, "2.0.0.0", _site.Setup());
         // A 60 s sleep plays the running catalogue. The update is expected to end it, which
         // WaitForExit checks, and the finally block kills it if the test fails first.
         using var catalogue = Process.Start("/bin/sleep", "60")!;
         try {
            ProgramManager(catalogue.Id).StartUpdate();

            Assert.True(_end.Wait(Timeout));
            Assert.Equal(FinishStatus.UpdateFinished, _finished?.Status);
            Assert.True(catalogue.WaitForExit(5000));
            // The file's content "installed" is the sign that the downloaded setup was run.
            Assert.Equal("installed", File.ReadAllText(Path.Combine(_site.UpdateFolder, "installed.txt")));
         }
         finally {
            if (!catalogue.HasExited) {
               catalogue.Kill();
            }
         }
      }

      [Fact]
      public void A_setup_with_a_wrong_checksum_aborts_the_update() {
         // The release is published with the checksum of "setup one", and the served file is then
         // overwritten with "setup two", so the download no longer matches.
         UpdatePublisher.PublishRelease(_site.Served, _site.Server.BaseUrl, "2.0.0.0", _site.File("Setup.exe", "setup one"));
         File.WriteAllText(Path.Combine(_site.Served, "Setup.exe"), "setup two");

         // No real process is started here, and int.MaxValue is passed as the catalogue process
         // id.
         ProgramManager(int.MaxValue).StartUpdate();

         Assert.True(_end.Wait(Timeout));
         Assert.Equal(AbortReason.Error, _aborted?.Reason);
         Assert.Equal(ErrorType.InvalidChecksum, Assert.Single(_errors).Type);
         // Assert.Same shows that the error carried by Aborted.Optional is the very object raised
         // by the Error event.
         Assert.Same(_errors[0], _aborted!.Optional);
      }

      [Fact]
      public void A_redirect_is_followed_once_with_one_random_parameter() {
         var target = _site.Url("moved/" + UpdatePublisher.ReleaseFileName);
         UpdatePublisher.PublishRedirect(_site.Served, UpdatePublisher.ReleaseFileName, target);
         UpdatePublisher.PublishRelease(Path.Combine(_site.Served, "moved"), _site.Url("moved"), "1.0.0.0", _site.File("Setup.exe", "setup"));
         var manager = ProgramManager(int.MaxValue);

         manager.StartUpdate();

         Assert.True(_end.Wait(Timeout));
         Assert.Equal(FinishStatus.UpdateNotNecessary, _finished?.Status);
         // After following the redirect, the manager keeps the target as its UpdateInfoFileUrl.
         Assert.Equal(target, manager.UpdateInfoFileUrl);
         var request = Assert.Single(_site.Server.Requests, r => r.Contains("/moved/"));
         // Exactly one request reaches moved/, and it carries a single rnd query parameter made of
         // digits.
         Assert.Matches(@"^GET /moved/CatalogueUpdateInformation\.bin\?rnd=\d+$", request);
      }

      [Fact]
      public void A_relevant_database_update_replaces_the_database_and_leaves_no_update_folder() {
         var newer = _site.File("Catalogue.dxb", "the newer database");
         // One database part is published, with a timestamp one above the installed database.
         UpdatePublisher.PublishDatabaseUpdate(_site.Served, _site.Server.BaseUrl, UpdateSite.DatabaseTimestamp + 1, "1.0.0.0",
                                               [(CatalogueDatabaseUpdateFileType.Database, newer)]);

         DatabaseManager().StartUpdate();

         Assert.True(_end.Wait(Timeout));
         Assert.Equal(FinishStatus.UpdateFinished, _finished?.Status);
         Assert.Equal("the newer database", File.ReadAllText(_site.Database));
         // A finished update removes the update folder entirely.
         Assert.False(Directory.Exists(_site.UpdateFolder));
      }

      [Fact]
      public void A_failing_part_puts_the_backed_up_database_back_where_it_was() {
         var before = File.ReadAllBytes(_site.Database);
         // The update has two parts: a database and an executable whose content is the text "no
         // program", so the second part fails after the first.
         UpdatePublisher.PublishDatabaseUpdate(_site.Served, _site.Server.BaseUrl, UpdateSite.DatabaseTimestamp + 1, "1.0.0.0",
                                               [(CatalogueDatabaseUpdateFileType.Database, _site.File("Catalogue.dxb", "the newer database")),
                                                (CatalogueDatabaseUpdateFileType.Executable, _site.File("Patch.exe", "no program"))]);

         DatabaseManager().StartUpdate();

         Assert.True(_end.Wait(Timeout));
         Assert.Equal(FinishStatus.UpdateAborted, _finished?.Status);
         // The database bytes must equal those read before the update, and no backup file may be
         // left in the Backup folder.
         Assert.Equal(before, File.ReadAllBytes(_site.Database));
         Assert.Empty(Directory.GetFiles(Path.Combine(_site.UpdateFolder, "Backup")));
      }

      [Fact]
      public void A_database_zip_entry_leading_out_of_the_update_folder_is_not_written() {
         // The zip holds two entries with the same text: the database file and an entry whose name
         // climbs two folders up.
         var zip = Path.Combine(_site.Root, "database.zip");
         using (var archive = new ZipArchive(File.Create(zip), ZipArchiveMode.Create)) {
            foreach (var name in new[] { "Catalogue.dxb", "../../outside.txt" }) {
               using var writer = new StreamWriter(archive.CreateEntry(name).Open());
               writer.Write("the newer database");
            }
         }
         UpdatePublisher.PublishDatabaseUpdate(_site.Served, _site.Server.BaseUrl, UpdateSite.DatabaseTimestamp + 1, "1.0.0.0",
                                               [(CatalogueDatabaseUpdateFileType.Database, zip)]);

         DatabaseManager().StartUpdate();

         Assert.True(_end.Wait(Timeout));
         Assert.Equal(FinishStatus.UpdateFinished, _finished?.Status);
         Assert.Equal("the newer database", File.ReadAllText(_site.Database));
         // The update still finishes with the database replaced. Only the entry that climbs out is
         // not written beside the catalogue.
         Assert.False(File.Exists(Path.Combine(_site.Catalogue, "outside.txt")));
      }

      [Fact]
      public void An_index_holding_a_type_that_is_no_update_is_refused_before_that_type_is_built() {
         var index = new CatalogueDatabaseUpdateIndex();
         // The index has a single entry, keyed by a newer timestamp and a version, whose value is
         // NotAnUpdate.
         index.DatabaseUpdates[UpdateSite.DatabaseTimestamp + 1 + " 1.0.0.0"] = new NotAnUpdate();
         using (var stream = File.Create(Path.Combine(_site.Served, UpdatePublisher.IndexFileName))) {
            // The index is written with BinaryFormatter as the served index file.
            new BinaryFormatter().Serialize(stream, index);
         }

         DatabaseManager().StartUpdate();

         Assert.True(_end.Wait(Timeout));
         Assert.Equal(AbortReason.Exception, _aborted?.Reason);
         // Built staying false shows the index was refused before NotAnUpdate's OnDeserialized
         // could run, and Aborted reports an exception.
         Assert.False(NotAnUpdate.Built);
      }

      /// <summary>A serializable type that no update file holds; Built tells whether it was deserialized.</summary>
      [Serializable]
      public sealed class NotAnUpdate {
         /// <summary>
         /// Static, so it outlives the deserialized object. Only OnDeserialized sets it and nothing
         /// resets it, so the assertion relies on no earlier deserialization in the same process.
         /// </summary>
         public static bool Built;

         [OnDeserialized]
         private void OnDeserialized(StreamingContext context) => Built = true;
      }
   }
}
