/*
 * Parses photometry for the tests from a sample file under the output folder's data directory or
 * from bytes in memory, always with LorReturnMode.CalculatedResult. The stream is disposed when
 * Parse returns, so the parser has to read everything during that call.
 */
using Dial.PhotometrySuite.Core.Public;
using ImportModule = Dial.PhotometrySuite.Import.Module;

namespace Tests {
   /// <summary>The sample files of example/data, copied beside the tests.</summary>
   internal static class TestData {
      /// <summary>
      /// The path is built on the application base directory, so the data folder has to be copied
      /// into the test output.
      /// </summary>
      public static string PathOf(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

      public static IPhotometryData Parse(string name) {
         using var stream = File.OpenRead(PathOf(name));
         return ImportModule.CreatePhotometryParser(LorReturnMode.CalculatedResult).Parse(stream);
      }

      public static IPhotometryData Parse(byte[] bytes) {
         using var stream = new MemoryStream(bytes);
         return ImportModule.CreatePhotometryParser(LorReturnMode.CalculatedResult).Parse(stream);
      }
   }
}
