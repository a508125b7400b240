/*
 * Reads a TM-33 XML document into an IESTM33 object, prints its manufacturer, catalogue number and
 * emitter count, and then writes the same object to the second file. The input is closed before
 * the output is created, so both paths can be the same file.
 */
using System.Xml.Serialization;
using Dial.IESTM33.Model;

namespace Example {
   internal static partial class Program {
      /// <summary>Reads a TM-33 document, prints its header and writes it back.</summary>
      private static void Tm33(string[] args) {
         var serializer = new XmlSerializer(typeof(IESTM33));
         IESTM33 document;
         using (var input = File.OpenRead(args[0])) {
            document = (IESTM33)serializer.Deserialize(input);
         }
         Console.WriteLine($"Manufacturer:     {document.Header.Manufacturer}");
         Console.WriteLine($"Catalogue number: {document.Header.CatalogNumber}");
         Console.WriteLine($"Emitters:         {document.Emitter.Count}");
         // File.Create replaces any file already at that path.
         using (var output = File.Create(args[1])) {
            serializer.Serialize(output, document);
         }
         Console.WriteLine($"Written:          {args[1]}");
      }
   }
}
