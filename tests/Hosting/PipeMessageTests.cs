/*
 * Builds pipe messages and reads them back through PipeHelper. The first test assembles a body
 * from CreatePart calls, one of them holding two sub-parts, and puts the header from CreateHeader
 * in front. It then checks names, numbers and values found by offset. The second test builds a
 * lamp message from a LampGeometry, checks its type and part count, and shows that an added LampMF
 * adds exactly one part.
 */
using Structure;
using StructureEnums;
using Xunit;

namespace Tests.Hosting {
   /// <summary>The named-pipe message framing of PipeHelper: a 48-byte header, then parts with sub-parts.</summary>
   public class PipeMessageTests {
      [Fact]
      public void A_message_of_parts_and_sub_parts_reads_back() {
         var body = new List<byte>(PipeHelper.CreatePart("Entity", 0, "Luminaire"));
         body.AddRange(PipeHelper.CreatePart("Lamp", 3, "LED", new List<byte[]> {
            PipeHelper.CreatePart("Flux", 1, 1250.5),
            PipeHelper.CreatePart("Count", 2, 4),
         }));
         body.AddRange(PipeHelper.CreatePart("Picture", 0, new byte[] { 1, 2, 3 }));
         // The mix of int and double literals makes a double array of three 8-byte values. So
         // ValueLength is 24, and the second and third values lie at +8 and +16.
         body.AddRange(PipeHelper.CreatePart("LampMF", 1, new[] { 6000, 0.9, 1 }));
         var message = PipeHelper.CreateHeader(body.ToArray(), 7, 3).Concat(body).ToArray();

         var header = PipeHelper.GetHeader(message);
         var parts = PipeHelper.GetParts(message);

         // The header keeps the type and the count passed in: 3 here, although GetParts finds four
         // top-level parts. MessageLength covers the header plus the body.
         Assert.Equal((7, 3, message.Length), (header.Type, header.PartCount, header.MessageLength));
         Assert.Equal("Entity Lamp Picture LampMF", string.Join(" ", parts.Select(p => p.PartName)));
         // A part holds only an offset and a length into the whole message, and the Get helpers
         // read the value from there.
         Assert.Equal("Luminaire", PipeHelper.GetString(message, parts[0].ValueStartIndex, parts[0].ValueLength));
         Assert.Equal((3, "LED"), (parts[1].Number, PipeHelper.GetString(message, parts[1].ValueStartIndex, parts[1].ValueLength)));
         var sub = parts[1].SubParts;
         Assert.Equal(("Flux", 1, 1250.5), (sub[0].PartName, sub[0].Number, PipeHelper.GetDouble(message, sub[0].ValueStartIndex)));
         Assert.Equal(("Count", 2, 4), (sub[1].PartName, sub[1].Number, PipeHelper.GetInt(message, sub[1].ValueStartIndex)));
         Assert.Equal(new byte[] { 1, 2, 3 }, message.Skip(parts[2].ValueStartIndex).Take(parts[2].ValueLength));
         Assert.Equal((24, 0.9, 1.0), (parts[3].ValueLength, PipeHelper.GetDouble(message, parts[3].ValueStartIndex + 8), PipeHelper.GetDouble(message, parts[3].ValueStartIndex + 16)));
      }

      [Fact]
      public void A_lamp_message_is_of_type_2000_and_counts_every_part_it_holds() {
         var lamp = new LampGeometry { LampData = new LampDataObj { Flux = 1800, Power = 15, ILCOS = "LED", Manufacturer = "Example", SocketType = "GU10" } };
         lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, Content = "Spot", Translations = { [1031] = "Strahler" } });

         var message = PipeHelper.BuildLampMessage(lamp);
         var parts = PipeHelper.GetParts(message);

         Assert.Equal((2000, parts.Count), (PipeHelper.GetHeader(message).Type, PipeHelper.GetHeader(message).PartCount));
         // The Name part appears once per text: first the content, then its 1031 translation.
         Assert.Equal("Spot Strahler", string.Join(" ", parts.Where(p => p.PartName == "Name").Select(p => PipeHelper.GetString(message, p.ValueStartIndex, p.ValueLength))));
         Assert.Equal(1800, PipeHelper.GetDouble(message, parts.Single(p => p.PartName == "Flux").ValueStartIndex));

         lamp.LampMFs.Add(new LampMF { BurningTime = 50000, LumenMaintenanceFactor = 0.9, SurvivalFactor = 1 });
         Assert.Equal(parts.Count + 1, PipeHelper.GetHeader(PipeHelper.BuildLampMessage(lamp)).PartCount);
      }
   }
}
