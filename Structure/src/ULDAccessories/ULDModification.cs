/*
 * Builds a modification record by applying a structure modification to a cloned article, copying
 * its language texts and pictures, and then looking for the first data item on the modified
 * article that TryCreate on ULDDataItem accepts. Merge folds a second record into this one: fields
 * that are empty here are taken from the other record, and photometries are matched by ULDId and
 * merged level by level through ULDDataItem and ULDLeo. The obsolete attribute states that the
 * BinaryFormatter switch must be enabled when TryCreate is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Structure.ULDAccessories.ULDModifications;

namespace Structure.ULDAccessories
{
    [Serializable]
    public class ULDModification
    {
        public List<ULDDataItem> Photometries { get; set; } = new();

        public Dictionary<int, string> Name { get; set; }

        public Dictionary<int, string> Number { get; set; }

        public Dictionary<int, string> Description { get; set; }

        public List<int> PictureIds { get; set; }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static bool TryCreate(Article article, Modification structureModification, Func<IEnumerable<File>, List<int>> fileStorageCallback, out ULDModification uldModification)
        {
            // The out value is set before any return, so on false the caller still gets the texts
            // and pictures but no photometries.
            uldModification = new ULDModification();

            // ModifyArticle is applied to the object that Clone returns, not to article itself.
            var articleForModification = (Article)article.Clone();
            
            structureModification.ModifyArticle(articleForModification);

            // Keeps entries with InformationTypeID 0 (then 1 and 2 below), DialDefined 1 and
            // non-blank content; a duplicate LangID makes ToDictionary throw.
            uldModification.Name = structureModification.LangDepInfos
                                                         .Where(x => x.InformationTypeID == 0 && x.DialDefined == 1)
                                                         .Where(x => !string.IsNullOrWhiteSpace(x.Content))
                                                         .ToDictionary(x => x.LangID, y => y.Content);

            uldModification.Number = structureModification.LangDepInfos
                                                            .Where(x => x.InformationTypeID == 1 && x.DialDefined == 1)
                                                            .Where(x => !string.IsNullOrWhiteSpace(x.Content))
                                                            .ToDictionary(x => x.LangID, y => y.Content);

            uldModification.Description = structureModification.LangDepInfos
                                                                 .Where(x => x.InformationTypeID == 2 && x.DialDefined == 1)
                                                                 .Where(x => !string.IsNullOrWhiteSpace(x.Content))
                                                                 .ToDictionary(x => x.LangID, y => y.Content);
            
            // Only files with FileCategory 1 are handed to the storage callback.
            uldModification.PictureIds = fileStorageCallback(structureModification.Files.Where(x => x.FileCategory == 1));
            
            // When the modification refers to the article node itself, the result is a success
            // with an empty Photometries list.
            if (structureModification.ReferenceNodeId == articleForModification.ID)
            {
                return true;
            }
            
            // Stops at the first data item that ULDDataItem.TryCreate accepts, so at most one
            // photometry is added; the method returns false when no item is accepted.
            foreach (var kv in ULDEngine.GetDataItems(articleForModification))
            {
                if (ULDDataItem.TryCreate(kv, structureModification, fileStorageCallback, out var uldDataItem))
                {
                    uldModification.Photometries.Add(uldDataItem);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Values already present here win and empty ones are filled from other; Any throws if a
        /// field here or in other is null, and adopted lists are shared by reference with other.
        /// </summary>
        public void Merge(ULDModification other)
        {
            if (!this.Name.Any() && other.Name.Any())
            {
                this.Name = other.Name;
            }
            if (!this.Number.Any() && other.Number.Any())
            {
                this.Number = other.Number;
            }
            if (!this.Description.Any() && other.Description.Any())
            {
                this.Description = other.Description;
            }
            if (!this.PictureIds.Any() && other.PictureIds.Any())
            {
                this.PictureIds = other.PictureIds;
            }
            if (!this.Photometries.Any() && other.Photometries.Any())
            {
                this.Photometries = other.Photometries;
            }
            else if (other.Photometries.Any())
            {
                // Items from other are merged into the item here with the same ULDId or appended.
                // If other holds two items with an id that is new here, the first one is appended
                // and the second is merged into it.
                foreach (var otherDataItem in other.Photometries)
                {
                    var thisDataItem = this.Photometries.FirstOrDefault(x => x.ULDId == otherDataItem.ULDId);
                    if (thisDataItem != null)
                    {
                        thisDataItem.Merge(otherDataItem);
                    }
                    else
                    {
                        this.Photometries.Add(otherDataItem);
                    }
                }
            }
        }
    }
}
