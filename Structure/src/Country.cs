/*
 * Country node whose code is stored as a dial-defined string info and whose name is a
 * language-dependent string. Equality and hashing use only CountryCode, so two Country objects
 * with the same code are equal regardless of ID or name.
 */
using System;

using StructureEnums;

namespace Structure
{
    [Serializable]
    public class Country : BasicObject
    {
        public Country()
        {
            NodeType = (int)NodeTypes.CountryDefinition;
        }

        public string CountryCode
        {
            get => GetDialDefinedInfoValue(InfoTypes.CountryDefault, string.Empty);
            set => SetDialDefinedInfoValue(InfoTypes.CountryDefault, value);
        }

        public string GetName(int langId)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Country_Name, langId);
        }

        public void SetName(int langId, string value)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Country_Name, langId, value);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var countryObj = obj as Country;
            return countryObj != null && CountryCode == countryObj.CountryCode;
        }

        public bool Equals(Country that)
        {
            return CountryCode == that.CountryCode;
        }

        public override int GetHashCode()
        {
            // A country without a code entry hashes string.Empty, which matches Equals treating
            // two empty codes as equal.
            return CountryCode.GetHashCode();
        }

        public override string ToString()
        {
            // Uses language 0 only. A missing or blank name gives a placeholder, for example
            // "[Unnamed country] (AT)" for code "AT".
            string name = GetName(0);
            if (string.IsNullOrWhiteSpace(name))
            {
                return "[Unnamed country] (" + CountryCode + ")";
            }
            return GetName(0) + " (" + CountryCode + ")";
        }
    }
}
