using System;
using System.Collections.Generic;

namespace Structure
{
    /// <summary>
    /// A text in the language LangID, with its translations keyed by language id.
    /// </summary>
    [Serializable]
    public class LanguageDependentInformation : Information
    {
        public int LangID { get; set; }

        public Dictionary<int, string> Translations { get; set; } = new Dictionary<int, string>();

        /// <summary>
        /// When set, saving also writes the translations.
        /// </summary>
        public bool SaveTranslations { get; set; }

        /// <summary>
        /// Caller data, e.g. a node id or an int array { nodeId, subType }; it is not stored.
        /// </summary>
        public object Tag { get; set; }

        public string TypeName { get; set; }

        /// <summary>
        /// Content when langID is LangID, else the translation for langID, else the empty string.
        /// </summary>
        public string GetContent(int langID)
        {
            if (LangID == langID)
            {
                return Content;
            }

            return Translations.TryGetValue(langID, out string translation) ? translation : string.Empty;
        }
    }
}
