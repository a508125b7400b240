/*
 * Sets up a throwaway catalogue installation in a new temporary folder: a copy of the example
 * Catalogue.dxb under Catalogue and an UpdateFolderServer serving the Served folder. Tests put
 * update files into Served and request them through Url; File writes inputs under Root, outside
 * Served, so the server only offers them once a publisher copies them in. Dispose stops the server
 * first and then removes the whole folder.
 */
using System.CodeDom.Compiler;
using CatalogueUpdateServer;
using Microsoft.CSharp;

namespace Tests.CatalogueUpdates {
   /// <summary>
   /// A temporary catalogue installation (Catalogue.dxb from the example data) and an update
   /// server on 127.0.0.1 serving the folder Served beside it.
   /// </summary>
   public sealed class UpdateSite : IDisposable {
      /// <summary>
      /// Root is fixed by its initializer before this body runs, so the folders are created under
      /// it before the database is copied and before the server starts serving Served.
      /// </summary>
      public UpdateSite() {
         Directory.CreateDirectory(Served);
         Directory.CreateDirectory(Catalogue);
         System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Catalogue.dxb"), Database);
         Server = new UpdateFolderServer(Served);
      }

      /// <summary>Catalogue.dxb's DBTimestamp.</summary>
      public const long DatabaseTimestamp = 20240115;

      /// <summary>
      /// The GUID in "N" form has no hyphens, and a new one per instance keeps sites of different
      /// tests apart.
      /// </summary>
      public string Root { get; } = Path.Combine(Path.GetTempPath(), "updates-" + Guid.NewGuid().ToString("N"));

      public string Served => Path.Combine(Root, "Served");

      public string Catalogue => Path.Combine(Root, "Catalogue");

      public string Database => Path.Combine(Catalogue, "Catalogue.dxb");

      public string UpdateFolder => Path.Combine(Catalogue, "Update");

      public UpdateFolderServer Server { get; }

      /// <summary>
      /// Plain concatenation: the name is appended to BaseUrl with no separator added.
      /// </summary>
      public string Url(string name) => Server.BaseUrl + name;

      /// <summary>A file of <paramref name="content"/> outside the served folder.</summary>
      public string File(string name, string content) {
         // Written under Root, not Served, so the file is only reachable over HTTP after it has
         // been published.
         var path = Path.Combine(Root, name);
         System.IO.File.WriteAllText(path, content);
         return path;
      }

      /// <summary>A setup program that leaves "installed.txt" in its folder.</summary>
      public string Setup() {
         var path = Path.Combine(Root, "Setup.exe");
         // Compiles a small console program with CSharpCodeProvider into Root/Setup.exe; when run,
         // it writes "installed.txt" into the base directory of its own application domain.
         var result = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = path },
            "class Setup { static void Main() { System.IO.File.WriteAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, \"installed.txt\"), \"installed\"); } }");
         // Only the first compiler error is reported, as the exception message.
         if (result.Errors.HasErrors) {
            throw new InvalidOperationException(result.Errors[0].ToString());
         }
         return path;
      }

      public void Dispose() {
         // The server is stopped before the folder is deleted.
         Server.Dispose();
         try {
            // An IOException during deletion is swallowed, so a locked file leaves the temporary
            // folder behind instead of failing the test; other exceptions still propagate.
            Directory.Delete(Root, true);
         }
         catch (IOException) {
         }
      }
   }
}
