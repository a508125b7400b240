namespace Structure.LUMsearchManufFeatures.Features
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// This data provider reads the deep links of a certain technical article
    /// from its language dependent information, one per supported language.
    /// It's a real data provider.
    /// 
    /// For further descriptions, please read the comment of the interface this class implements.
    /// </summary>
    [Serializable]
    public class RealDataDeepLinkProvider : IDeepLinkProvider, IFeatureDataProvider
    {
        public Dictionary<string, string> GetTexts(Article articleReference)
        {
            try
            {
                // Only the first language dependent info of type 38 is used as the deep link. If
                // there is none, the result is empty.
                var deeplink =
                    articleReference.LangDepInfos.FirstOrDefault(
                        (languageDepenentInfo) => { return languageDepenentInfo.InformationTypeID == 38; });
                var dictionary = new Dictionary<string, string>();
                if (deeplink != null)
                {
                    foreach (int languageKey in deeplink.Translations.Keys)
                    {
                        if (!dictionary.ContainsKey(languageKey.ToString(CultureInfo.InvariantCulture)))
                        {
                            dictionary.Add(languageKey.ToString(CultureInfo.InvariantCulture), deeplink.Translations[languageKey]);
                        }
                    }

                    // Every portal language without its own translation falls back to the base
                    // content, so each supported language gets a link.
                    foreach (int language in LumSearchDataAccess.LumSearchLanguages.Languages)
                    {
                        if (dictionary.ContainsKey(language.ToString(CultureInfo.InvariantCulture)) == false)
                        {
                            dictionary.Add(language.ToString(CultureInfo.InvariantCulture), deeplink.Content);
                        }
                    }

                    return dictionary;
                }
            }
            catch
            {
            }

            return new Dictionary<string, string>();
        }
    }
}
