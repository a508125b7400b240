/*
 * Makes Json.NET omit collection properties that hold no items, while keeping any existing
 * ShouldSerialize rule in force alongside.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections;
using System.Reflection;

namespace Structure.ULDAccessories.Shared
{
    public class SkipEmptyContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            // An unset DefaultValueHandling counts as Ignore, so only an explicit Include or
            // Populate keeps empty collections; strings are excluded even though they are
            // IEnumerable.
            if (((property.DefaultValueHandling ?? DefaultValueHandling.Ignore) & DefaultValueHandling.Ignore) != 0 &&
                !typeof(string).IsAssignableFrom(property.PropertyType) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
            {
                Predicate<object> newShouldSerialize = NewShouldSerialize(property);
                Predicate<object> oldShouldSerialize = property.ShouldSerialize;
                // Combining with AND lets an earlier rule still veto the property.
                property.ShouldSerialize = oldShouldSerialize != null ? (obj => oldShouldSerialize(obj) && newShouldSerialize(obj)) : newShouldSerialize;
            }
            return property;
        }

        private Predicate<object> NewShouldSerialize(JsonProperty property)
        {
            // Null values and enumerables that are not ICollection still serialize; only a count
            // of zero is skipped.
            return (obj => !(property.ValueProvider.GetValue(obj) is ICollection collection) || collection.Count != 0);
        }
    }
}
