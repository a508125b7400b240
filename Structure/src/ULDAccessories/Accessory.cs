/*
 * Converts a structure-model accessory into a serializable record and groups such records with
 * combinations, modifications and file payloads in one container. The constructor keeps
 * language-keyed texts, maps type ids to additional texts and gets picture and spectrum ids by
 * handing the source references to caller-supplied callbacks. The container's modification map is
 * written to JSON through DeepDictionaryConverter. The spectrum file entry extends the plain file
 * entry with a spectrum type and label.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Structure.ULDAccessories.ULDModifications;
using Structure.ULDAccessories.Shared;
using DialIO = Dial.IO;

namespace Structure.ULDAccessories
{
    [Serializable]
    public class ULDAccessory
    {
        public int Id { get; set; }

        public Dictionary<int, string> Name { get; set; }

        public Dictionary<int, string> Number { get; set; }

        public Dictionary<int, string> Description { get; set; }

        public List<string> AdditionalTexts { get; set; }

        public double FluxCorrectionFactor { get; set; }

        public int SpectrumId { get; set; }

        public int Type { get; set; }

        public List<int> PictureIds { get; set; }

        public ULDAccessory() {}

        public ULDAccessory(
            Accessory structureAccessory,
            Func<IEnumerable<File>, List<int>> fileStorageCallback,
            Func<IEnumerable<Spectrum>, List<int>> spectraStorageCallback)
        {
            Id = structureAccessory.ID;

            // Keeps only entries with InformationTypeID 0, DialDefined 1 and non-blank content,
            // keyed by LangID; ToDictionary throws if two such entries share a LangID.
            Name = structureAccessory
                   .LangDepInfos.Where(x => x.InformationTypeID == 0 && x.DialDefined == 1)
                   .Where(x => !string.IsNullOrWhiteSpace(x.Content))
                   .ToDictionary(x => x.LangID, y => y.Content);

            // Same filter as Name with InformationTypeID 1.
            Number = structureAccessory
                     .LangDepInfos.Where(x => x.InformationTypeID == 1 && x.DialDefined == 1)
                     .Where(x => !string.IsNullOrWhiteSpace(x.Content))
                     .ToDictionary(x => x.LangID, y => y.Content);

            // Same filter as Name with InformationTypeID 2.
            Description = structureAccessory
                          .LangDepInfos.Where(x => x.InformationTypeID == 2 && x.DialDefined == 1)
                          .Where(x => !string.IsNullOrWhiteSpace(x.Content))
                          .ToDictionary(x => x.LangID, y => y.Content);

            Type = (int) structureAccessory.AccessoryType;

            // Both picture references go to the callback as one two-element sequence in this
            // order, and the callback decides which ids come back.
            PictureIds = fileStorageCallback(new[] {structureAccessory.Picture, structureAccessory.Picture2});

            // Picks type ids 12 to 21 and 26 to 36, both ranges inclusive; blank content is kept
            // here and removed only after sorting.
            var extraAdditionalTexts = structureAccessory.LangDepInfos
                                                         .Where(x => x.DialDefined == 1 &&
                                                                     (x.InformationTypeID >= 12 && x.InformationTypeID <= 21 ||
                                                                      x.InformationTypeID >= 26 && x.InformationTypeID <= 36)).ToList();
            // When nothing matches, AdditionalTexts is never assigned and stays null rather than
            // becoming an empty list.
            if (extraAdditionalTexts.Any())
            {
                // Sorts by position in AdditionalTextIds; an id missing from that list gets
                // IndexOf -1 and sorts first, and OrderBy is stable, so equal positions keep their
                // source order.
                extraAdditionalTexts = extraAdditionalTexts.OrderBy(x => Shared.StructureTypeMapping.AdditionalTextIds.IndexOf(x.InformationTypeID))
                                                           .ToList();
                AdditionalTexts = new List<string>(extraAdditionalTexts
                                                   .Select(x => x.Content)
                                                   .Where(x => !string.IsNullOrWhiteSpace(x)));
            }

            FluxCorrectionFactor = structureAccessory.FluxCorrectionFactor;
            // Only the first returned id is used, and First throws if the callback returns an
            // empty list.
            SpectrumId = spectraStorageCallback(new[] {structureAccessory.SpectrumRef}).First();
        }
    }

    [Serializable]
    public class ULDAccessoryContainer
    {
        public List<ULDAccessory> Accessories { get; set; } = new();

        public List<ULDAccessoryCombination> Combinations { get; set; } = new();

        /// <summary>
        /// List&lt;int&gt; keys compare by reference, so two lists with equal contents are separate
        /// keys; the converter handles these non-string keys in JSON.
        /// </summary>
        [JsonConverter(typeof(DeepDictionaryConverter<List<int>, ULDModification>))]
        public Dictionary<List<int>, ULDModification> Modifications { get; set; } = new();

        public List<ULDAccessoryContainerFile> Files { get; set; } = new();

        public ULDAccessoryContainer() {}
    }

    [Serializable]
    public class ULDAccessoryContainerFile
    {
        public int Id { get; set; }

        public int Type { get; set; }

        public string CompressedBase64Content { get; set; }

        /// <summary>
        /// Kept in memory but left out of JSON output.
        /// </summary>
        [JsonIgnore]
        public string Hash { get; set; }

        public ULDAccessoryContainerFile() {}
    }

    [Serializable]
    public class ULDAccessoryContainerSpectrum : ULDAccessoryContainerFile
    {
        public int SpectrumType { get; set; }
        public string Label { get; set; }

        public ULDAccessoryContainerSpectrum()
        {
            // New spectrum entries start with Type 0; the setter can still change it.
            Type = 0;
        }
    }
}
