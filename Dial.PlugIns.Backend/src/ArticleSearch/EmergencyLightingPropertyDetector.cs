/*
 * Classifies an article as Emergency, Mixed or NotEmergency from the IsEmergency flags of its Leos
 * entries.
 */
using Dial.PlugIns.Models.Enums;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Backend.ArticleSearch;

internal static class EmergencyLightingPropertyDetector
{
    public static EmergencyLightingProperty GetEmergencyLightingProperty(Article article)
    {
        // The Any check is needed because TrueForAll returns true on an empty list, so an article
        // with no Leos entries falls through to NotEmergency.
        if (article.Leos.Any() && article.Leos.TrueForAll(l => l.IsEmergency))
        {
            return EmergencyLightingProperty.Emergency;
        }
        else if (article.Leos.Exists(l => l.IsEmergency))
        {
            return EmergencyLightingProperty.Mixed;
        }
        else
        {
            return EmergencyLightingProperty.NotEmergency;
        }
    }
}
