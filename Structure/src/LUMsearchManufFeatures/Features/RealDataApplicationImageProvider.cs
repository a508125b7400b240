namespace Structure.LUMsearchManufFeatures.Features
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Structure.LUMsearchManufFeatures.Container;

    /// <summary>
    /// This data provider reads all implemented information for one ore more applications
    /// thus it accesses the database table LUMsearchApplication.
    /// It's a real data provider.
    /// 
    /// For further descriptions, please read the comment of the interface this class implements.
    /// </summary>
    [Serializable]
    public class RealDataApplicationImageProvider : IApplicationImageProvider, IFeatureDataProvider
    {
        /// <summary>
        /// Gets all applications.
        /// </summary>
        public List<Application> GetApplications(Article articleReference)
        {
            // Returns an empty list when anything fails, so the caller never gets null.
            try
            {
                var applications = new List<Application>();
                var DBApplications = articleReference.LUMSearchApplications;
                for (int i = 0; i < DBApplications.Count; i++)
                {
                    Dictionary<string, string> name = this.TransformLangDepInfoToDictionary(DBApplications[i].GetNameLDI());
                    Dictionary<string, string> description = this.TransformLangDepInfoToDictionary(DBApplications[i].Description);
                    applications.Add(new Application { Description = description, Name = name, Image = DBApplications[i].Picture });
                }

                return applications;
            }
            catch (Exception)
            {
            }

            return new List<Application>();
        }

        /// <summary>
        /// Transforms the language dep info to dictionary.
        /// </summary>
        /// <param name="ldi">The ldi.</param>
        private Dictionary<string, string> TransformLangDepInfoToDictionary(LanguageDependentInformation ldi)
        {
            var dictionary = new Dictionary<string, string>();
            // The key "en" holds the base content. Translations use numeric language IDs as keys,
            // so they cannot overwrite it.
            dictionary.Add("en", ldi.Content);
            foreach (int key in ldi.Translations.Keys)
            {
                string newKey = key.ToString(CultureInfo.InvariantCulture);
                if (!dictionary.ContainsKey(newKey))
                {
                    dictionary.Add(newKey, ldi.Translations[key]);
                }
            }

            return dictionary;
        }
    }
}
