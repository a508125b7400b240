/*
 * Models a region node as a set of countries with language-dependent names, which are stored
 * through the base class under a language id. The constructor sets the region node type and starts
 * with an empty country set.
 */
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure {
    [Serializable()]
    public class Region : BasicObject {
        public Region() {
            NodeType = (int)StructureEnums.NodeTypes.Region;
            Countries = new();
        }

        public HashSet<Country> Countries { get; private set; }

        public string DisplayName { get { return GetName(0); } }

        public string GetName(int langId) {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.RegionName, langId);
        }

        public void SetName(int langId, string value) {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.RegionName, langId, value);
        }

        public override string ToString() {
            string name = GetName(0);
            // A blank name for language 0 falls back to a placeholder. The Any check keeps
            // Aggregate from throwing on an empty set. Countries DE and AT give "(DE, AT)", in set
            // enumeration order.
            if (string.IsNullOrWhiteSpace(name))
                return Countries.Any() ? $"[Unnamed region] ({Countries.Select(x => x.CountryCode).Aggregate((cur, nxt) => cur + ", " + nxt)})" : "[Unnamed region] (empty)";
            else
                return Countries.Any() ? $"{name} ({Countries.Select(x => x.CountryCode).Aggregate((cur, nxt) => cur + ", " + nxt)})" : $"{name} (empty)";
        }
    }
}
