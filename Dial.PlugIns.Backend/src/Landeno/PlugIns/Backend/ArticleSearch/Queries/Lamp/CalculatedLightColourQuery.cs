/*
 * Classifies each lamp of each article, both lamps attached directly and lamps on module channels,
 * into a CalculatedLightColour through LightColorDetector using the lamp's colour temperature. It
 * pairs each class with a translated label and collects the distinct pairs. Fetch drives the flow
 * through GetValuesFromArticle, which merges the two lamp sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Models.Enums;
using ArticleModel = Dial.PlugInComponents.Model.Article;
using LampModel = Dial.PlugInComponents.Model.Lamp;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;

public class CalculatedLightColourQuery : IQuery<KeyValuePair<CalculatedLightColour, string>>
{
    public HashSet<KeyValuePair<CalculatedLightColour, string>> Fetch(IEnumerable<ArticleModel> dataContext)
    {
        // The pairs are sorted by the enum's underlying value before insertion, and the HashSet
        // then keeps one entry per pair that is equal in both colour and label.
        var orderedEntries = dataContext
            .SelectMany(GetValuesFromArticle)
            .OrderBy(x => x.Key);
        var hashSet = new HashSet<KeyValuePair<CalculatedLightColour, string>>();
        foreach (var entry in orderedEntries)
        {
            hashSet.Add(entry);
        }

        return hashSet;
    }

    private static CalculatedLightColour GetLightColorFromLamp(LampModel lamp)
        => LightColorDetector.GetLightColor(lamp.ColorTemperature);

    private static IEnumerable<CalculatedLightColour> GetLampColorFromModule(Module module)
        => module.Channels.Select(c => LightColorDetector.GetLightColor(c.Lamp.ColorTemperature));

    /// <summary>
    /// Any CalculatedLightColour value outside the four handled here throws
    /// ArgumentOutOfRangeException, which aborts the whole Fetch.
    /// </summary>
    private static string GetTranslatedValue(CalculatedLightColour key)
    {
        return key switch
        {
            CalculatedLightColour.Other => Translations.Other,
            CalculatedLightColour.WarmWhite => Translations.WarmWhite,
            CalculatedLightColour.NeutralWhite => Translations.NeutralWhite,
            CalculatedLightColour.DaylightWhite => Translations.DaylightWhite,
            _ => throw new ArgumentOutOfRangeException(nameof(key), key, null)
        };
    }

    private static IEnumerable<KeyValuePair<CalculatedLightColour, string>> GetValuesFromArticle(ArticleModel a)
    {
        // Lamp classifications come first, then those from every channel of every module are
        // appended. An article with neither lamps nor module channels contributes nothing.
        var calculatedLightColours = a.Lamps.Select(GetLightColorFromLamp).ToList();

        if (a.Modules.Any())
        {
            calculatedLightColours.AddRange(a.Modules.SelectMany(GetLampColorFromModule));
        }

        return calculatedLightColours.Select(k => new KeyValuePair<CalculatedLightColour, string>(k, GetTranslatedValue(k)));
    }
}
