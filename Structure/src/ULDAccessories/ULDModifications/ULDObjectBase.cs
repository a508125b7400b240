/*
 * Common base that gives each modification record an integer ULDId; IsMapped never reaches JSON.
 */
using System;
using Newtonsoft.Json;

namespace Structure.ULDAccessories.ULDModifications
{
    [Serializable]
    public abstract class ULDObjectBase
    {
        public int ULDId { get; set; }

        [JsonIgnore]
        public bool IsMapped { get; set; }
    }
}
