/*
 * Classifies each article by the emergency flags of its Leos and pairs that category with its
 * translated label. Fetch runs RequestedValue then GetTranslatedValue for each article. The set
 * keeps each distinct category pair once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Models.Enums;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Article;

using Dial.PlugInComponents.Model;

public class EmergencyLightingQuery : IQuery<KeyValuePair<EmergencyLightingProperty, string>>
{
    /// <summary>
    /// Any enum value outside the three handled cases throws ArgumentOutOfRangeException.
    /// </summary>
    public KeyValuePair<EmergencyLightingProperty, string> GetTranslatedValue(EmergencyLightingProperty key)
    {
        var result = key switch
        {
            EmergencyLightingProperty.EmergencyLightingOnly => Translations.EmergencyLightingOnly,
            EmergencyLightingProperty.NoEmergencyLighting   => Translations.NoEmergencyLighting,
            EmergencyLightingProperty.EmergencyLightingCombined => Translations.EmergencyLightingCombined,
            _ => throw new ArgumentOutOfRangeException(nameof(key), key, null)

        };

        return new KeyValuePair<EmergencyLightingProperty, string>(key, result);
    }

    /// <summary>
    /// Flags of [true, true] give EmergencyLightingOnly, [false] gives NoEmergencyLighting, and
    /// [true, false] gives EmergencyLightingCombined. An article with no Leos counts as
    /// NoEmergencyLighting.
    /// </summary>
    private static EmergencyLightingProperty RequestedValue(Article article)
    {
        var emergencyValues = article.Leos.Select(l => l.IsEmergency).ToList();
        if (emergencyValues.Any())
        {
            if (emergencyValues.TrueForAll(e => e))
                return EmergencyLightingProperty.EmergencyLightingOnly;
            if (emergencyValues.TrueForAll(e => !e))
                return EmergencyLightingProperty.NoEmergencyLighting;


            return EmergencyLightingProperty.EmergencyLightingCombined;
        }
        return EmergencyLightingProperty.NoEmergencyLighting;
    }

    /// <summary>
    /// Many articles share a category, so the set usually holds at most three entries. The pairs
    /// are sorted by translated text before they are added.
    /// </summary>
    public HashSet<KeyValuePair<EmergencyLightingProperty, string>> Fetch(IEnumerable<Article> dataContext)
    {
        return new HashSet<KeyValuePair<EmergencyLightingProperty, string>>(dataContext.Select(a =>
        {
            var emergencyLighting = RequestedValue(a);
            return GetTranslatedValue(emergencyLighting);
        }).OrderBy(x => x.Value));
    }
}
