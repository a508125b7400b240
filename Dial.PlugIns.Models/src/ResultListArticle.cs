/*
 * One row of a search result list: identifiers for node, picture and LdcId, measurements kept as
 * preformatted strings, the source database name, and the Article the row was built from.
 */
using Dial.PlugIns.Models.Enums;
using Dial.PlugInComponents.Model;
using System;

namespace Dial.PlugIns.Models
{
    public class ResultListArticle
    {
        public string UpdateGuid { get; set; } = String.Empty;
        public int NodeId { get; set; }
        public int PictureId { get; set; }
        public int LdcId { get; set; }
        public string ArticleName { get; set; } = String.Empty;
        public string ArticleNumber { get; set; } = String.Empty;
        public string Power { get; set; } = String.Empty;
        public string LampPower { get; set; } = String.Empty;
        public string Flux { get; set; } = String.Empty;
        public string Cct { get; set; } = String.Empty;
        public string Efficacy { get; set; } = String.Empty;
        public string Dimensions { get; set; } = String.Empty;
        public string DatabaseInternalName { get; set; } = String.Empty;
        /// <summary>
        /// Left unset, this is Emergency, because that member is 0.
        /// </summary>
        public EmergencyLightingProperty EmergencyLightingProperty { get; set; }

        /// <summary>
        /// Starts as a new Article, so it is not null unless assigned null.
        /// </summary>
        public Article BaseArticle { get; set; } = new Article();
    }
}
