/*
 * Tests XML serialization of the IESTM33 model with one shared XmlSerializer. A sample file is
 * read, written back to a string and read again, and values are checked. It repeats under a
 * culture with a decimal comma, and checks that optional values left unset are omitted from the
 * output.
 */
using System.Globalization;
using System.Xml.Serialization;
using Dial.IESTM33.Model;
using Xunit;

namespace Tests.TM33 {
   public class Tm33SerializationTests {
      /// <summary>
      /// Built once and shared by every test of the class.
      /// </summary>
      private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(IESTM33));

      private static IESTM33 Read(string xml) {
         using var reader = new StringReader(xml);
         return (IESTM33)Serializer.Deserialize(reader);
      }

      private static string Write(IESTM33 document) {
         using var writer = new StringWriter(CultureInfo.InvariantCulture);
         Serializer.Serialize(writer, document);
         return writer.ToString();
      }

      private static string Sample => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "downlight.tm33.xml"));

      [Fact]
      public void A_round_trip_keeps_the_values() {
         // Reading the written text again checks writing and reading together, not the sample
         // alone.
         var again = Read(Write(Read(Sample)));

         Assert.Equal("Example Lighting", again.Header.Manufacturer);
         Assert.Equal("DL-150-830", again.Header.CatalogNumber);
         var emitter = Assert.Single(again.Emitter);
         Assert.Equal(3000, emitter.ColorTemperature.FixedCCT);
         Assert.Equal(1.5m, emitter.EmissionAreas.C0Face.C0Area[0].Length);
         Assert.Equal(-0.005m, emitter.EmissionAreas.C0Face.C0Area[0].HeightOffset);
      }

      [Fact]
      public void A_round_trip_on_a_comma_culture_keeps_the_area_sizes() {
         var culture = Thread.CurrentThread.CurrentCulture;
         // de-DE writes decimals with a comma; getting 1.5 and 0.01 back shows the numbers don't
         // pass through the current culture.
         Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
         try {
            var area = Read(Write(Read(Sample))).Emitter[0].EmissionAreas.C0Face.C0Area[0];
            Assert.Equal(1.5m, area.Length);
            Assert.Equal(0.01m, area.Height);
         }
         finally {
            // Restored in finally, so a failed assertion doesn't leave later tests on this thread
            // in de-DE.
            Thread.CurrentThread.CurrentCulture = culture;
         }
      }

      [Fact]
      public void Absent_optional_values_are_not_written() {
         var document = Read(Sample);
         // With FixedCCT null the element must be left out; IllumPlaneData and BandwidthMethod
         // must not appear in the written sample either.
         document.Emitter[0].ColorTemperature.FixedCCT = null;

         var xml = Write(document);

         Assert.DoesNotContain("FixedCCT", xml);
         Assert.DoesNotContain("IllumPlaneData", xml);
         Assert.DoesNotContain("BandwidthMethod", xml);
      }
   }
}
