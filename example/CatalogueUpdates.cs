using CatalogueUpdateServer;
using Dial.Catalogues.Update;
using Dial.Catalogues.UpdateDetection;

namespace Example {
   internal static partial class Program {
      private static readonly TimeSpan UpdateTimeout = TimeSpan.FromMinutes(5);

      /// <summary>
      /// The update server's side: copies a setup (program) or database update files (database)
      /// into the served folder and writes the release file or adds an entry to the update index,
      /// with the files' sizes and MD5 checksums, to be loaded from the base url.
      /// Database files are of type Database unless written "executable:path" or "file:path".
      /// </summary>
      private static void UpdatePublish(string[] args) {
         var (folder, baseUrl, kind) = (args[0], args[1], args[2]);
         if (kind == "program" && args.Length == 5) {
            var release = UpdatePublisher.PublishRelease(folder, baseUrl, args[3], args[4]);
            Console.WriteLine($"Release:  {release.Version} {release.Url}/{release.FileName} ({release.FileSize} bytes, MD5 {release.FileChecksum})");
            Console.WriteLine($"Written:  {Path.Combine(folder, UpdatePublisher.ReleaseFileName)}");
         }
         else if (kind == "database" && args.Length >= 6) {
            var files = args.Skip(5).Select(a =>
               a.StartsWith("executable:") ? (CatalogueDatabaseUpdateFileType.Executable, a.Substring(11)) :
               a.StartsWith("file:") ? (CatalogueDatabaseUpdateFileType.File, a.Substring(5)) :
               (CatalogueDatabaseUpdateFileType.Database, a.StartsWith("database:") ? a.Substring(9) : a));
            var update = UpdatePublisher.PublishDatabaseUpdate(folder, baseUrl, long.Parse(args[4]), args[3], files.ToList());
            foreach (var file in update.UpdateFiles) {
               Console.WriteLine($"File:     {file.UpdateFileType} {file.DownloadUrl} ({file.OriginFileSize} bytes, MD5 {file.OriginFileChecksum})");
            }
            Console.WriteLine($"Index:    {Path.Combine(folder, UpdatePublisher.IndexFileName)} + \"{args[4]} {args[3]}\"");
         }
         else {
            throw new ArgumentException("update-publish <folder> <base url> program <version> <setup file> | database <catalogue version> <timestamp> <file> [...]");
         }
      }

      /// <summary>
      /// Asks whether a newer catalogue or database is published, as the catalogue program does in
      /// the background: one detector per kind (so the kind shows), a composite over both.
      /// </summary>
      private static void UpdateCheck(string[] args) {
         using var server = Serve(ref args);
         var reader = new DxbMetadataReader(args[2]);
         Console.WriteLine($"Database timestamp: {reader.GetTimestamp()}");
         var database = new UriBasedUpdateDetector(args[0], "", reader, args[3]);
         var catalogue = new UriBasedUpdateDetector("", args[1], reader, args[3]);
         var composite = new CompositeUpdateDetector(new List<IUpdateDetector> { database, catalogue });
         var answered = new[] { new ManualResetEvent(false), new ManualResetEvent(false) };
         database.IsUpdateAvailable += a => Report("database", a, answered[0]);
         catalogue.IsUpdateAvailable += a => Report("catalogue", a, answered[1]);
         composite.IsUpdateAvailable += a => Console.WriteLine($"Update available: {Text(a)}");
#pragma warning disable SYSLIB0011
         composite.CheckForDatabaseUpdate();
#pragma warning restore SYSLIB0011
         if (!WaitHandle.WaitAll(answered, TimeSpan.FromSeconds(32))) {
            Console.WriteLine("(no further answer within the detectors' 30 s)");
         }
      }

      private static void Report(string kind, bool? available, ManualResetEvent answered) {
         Console.WriteLine($"{kind,-9} update: {Text(available)}");
         answered.Set();
      }

      private static string Text(bool? available) => available.HasValue ? (available.Value ? "yes" : "no") : "not possible";

      /// <summary>
      /// Updates the database beside a catalogue executable (Catalogue.dxb, its timestamp read from
      /// it) from an update index, with the Update folder beside it for downloads and backups.
      /// </summary>
      private static void UpdateDatabase(string[] args) {
         using var server = Serve(ref args);
         var executable = new CatalogueExecutableInformation(Path.GetFullPath(args[1]), "");
         var database = Path.Combine(executable.ExecutablePath, "Catalogue.dxb");
         var timestamp = File.Exists(database) ? new DxbMetadataReader(database).GetTimestamp() : 0;
         Console.WriteLine($"Catalogue: {executable.Executable} {executable.Version}, database timestamp {timestamp}");
         var manager = new StandardCatalogueDatabaseUpdateManager(args[0], executable, Path.Combine(executable.ExecutablePath, "Update"), database, timestamp);
         var end = new ManualResetEventSlim();
         manager.Error += (_, e) => Console.WriteLine($"Error:     {e.Type} {e.Message}");
         manager.Aborted += (_, e) => { Console.WriteLine($"Aborted:   {e.Reason} {e.Message}"); end.Set(); };
         manager.Finished += (_, e) => { Console.WriteLine($"Finished:  {e.Status} {e.Message}"); end.Set(); };
         manager.ReceivedRedirectInformation += (_, _) => Console.WriteLine($"Redirect:  {manager.UpdateIndexInfoFileUrl}");
         manager.ReportRelevantUpdate += (_, e) => Console.WriteLine($"Update:    {e.RelevantUpdate.UpdateFiles.Count} file(s) {e.RelevantUpdate.UpdateDescription}");
         manager.DownloadRelevantUpdateFileFinished += (_, e) => Console.WriteLine($"Loaded:    {e.UpdateFileInformation.DownloadUrl}");
         manager.CatalogueDatabaseUpdateRequest += (_, e) => Console.WriteLine($"Request:   {e.Message}");
#pragma warning disable SYSLIB0011
         manager.StartUpdate();
#pragma warning restore SYSLIB0011
         Await(end, manager.Cancel);
      }

      /// <summary>
      /// Updates the catalogue program: loads and checks the setup, closes the running catalogue
      /// (the process given, as the catalogue passes its own; else the one the code finds by name),
      /// runs the setup and starts the catalogue again.
      /// </summary>
      private static void UpdateProgram(string[] args) {
         using var server = Serve(ref args);
         var manager = args.Length > 3
            ? new StandardCatalogueUpdateManager(args[0], int.Parse(args[3]), Path.GetFullPath(args[1]), "", Path.GetFullPath(args[2]))
            : new StandardCatalogueUpdateManager(args[0], new CatalogueExecutableInformation(Path.GetFullPath(args[1]), ""), Path.GetFullPath(args[2]));
         var executable = manager.CatalogueExecutable;
         Console.WriteLine($"Catalogue: {executable.Executable} {executable.Version}, process {executable.ProcessId?.ToString() ?? "none found"}");
         var end = new ManualResetEventSlim();
         var setupRunning = 0;
         manager.Error += (_, e) => Console.WriteLine($"Error:     {e.Type} {e.Message}");
         manager.Aborted += (_, e) => { Console.WriteLine($"Aborted:   {e.Reason} {e.Message}"); end.Set(); };
         manager.Finished += (_, e) => { Console.WriteLine($"Finished:  {e.Status} {e.Message}"); end.Set(); };
         manager.DownloadRequest += (_, e) => Console.WriteLine($"Request:   {e.Message} ({((CatalogueUpdateReleaseInformation)e.Optional).Version})");
         manager.DownloadFinished += (_, e) => Console.WriteLine($"Loaded:    {e.DownloadFileInfo.FileName}");
         manager.CatalogueClosing += (_, e) => Console.WriteLine($"Catalogue: {e.Status} {e.Message}");
         manager.CatalogueClosed += (_, e) => Console.WriteLine($"Catalogue: {e.Status} {e.Message}");
         manager.CatalogueSetupStarting += (_, e) => Console.WriteLine($"Setup:     {e.ProgressStatus} {e.Message}");
         manager.CatalogueSetupProgress += (_, e) => {
            if (Interlocked.Exchange(ref setupRunning, 1) == 0) {
               Console.WriteLine($"Setup:     {e.ProgressStatus} {e.Message}");
            }
         };
         manager.CatalogueSetupFinished += (_, e) => Console.WriteLine($"Setup:     {e.ProgressStatus} {e.Message}");
         manager.CatalogueStarting += (_, e) => Console.WriteLine($"Catalogue: {e.Status} {e.Message}");
         manager.CatalogueStarted += (_, e) => Console.WriteLine($"Catalogue: {e.Status} {e.Message}");
#pragma warning disable SYSLIB0011
         manager.StartUpdate();
#pragma warning restore SYSLIB0011
         Await(end, manager.Cancel);
      }

      private static void Await(ManualResetEventSlim end, Action cancel) {
         if (!end.Wait(UpdateTimeout)) {
            cancel();
            Console.WriteLine($"Cancelled: no end within {UpdateTimeout.TotalMinutes} minutes");
         }
      }

      /// <summary>
      /// With "--serve folder" among the arguments (taken out of them), serves the folder on the
      /// loopback address and port of the first argument, a URI, while the command runs.
      /// </summary>
      private static UpdateFolderServer? Serve(ref string[] args) {
         var at = Array.IndexOf(args, "--serve");
         if (at < 0 || at + 1 >= args.Length) {
            return null;
         }
         var folder = args[at + 1];
         args = args.Take(at).Concat(args.Skip(at + 2)).ToArray();
         var address = new Uri(args[0]);
         if (address.Host != "127.0.0.1" && address.Host != "localhost") {
            throw new ArgumentException($"A served folder is served on 127.0.0.1 only, not on {address.Host}.");
         }
         var server = new UpdateFolderServer(folder, address.Port);
         Console.WriteLine($"Serving:   {Path.GetFullPath(folder)} at {server.BaseUrl}");
         return server;
      }
   }
}
