/*
 * Classifies a colour-temperature string such as "4000K" as a light colour: one trailing k or K is
 * stripped, the rest is parsed as an integer, and the value falls into warm, neutral or daylight
 * white. Unparsable text, null, or values below 500 give Unknown.
 */
using Dial.PlugIns.Models.Enums;

namespace Dial.PlugIns.Backend.ArticleSearch;

internal static class LightColorDetector
{
    public static CalculatedLightColour GetLightColor(string colorTemperature)
    {
        var colourValue = colorTemperature;

        if (!string.IsNullOrWhiteSpace(colorTemperature))
        {
            if (colorTemperature.EndsWith("k") || colorTemperature.EndsWith("K"))
            {
                colourValue = colorTemperature.Remove(colorTemperature.Length - 1);
            }
        }

        if (int.TryParse(colourValue, out int value))
        {
            // Example: "3000k" becomes 3000, which lies in 500 to 3300, so warmwhite. 3301 to 5300
            // is neutral, and anything above 5300 is daylight.
            if (value >= 500 && value <= 3300)
            {
                return CalculatedLightColour.warmwhite;
            }
            else if (value >= 3301 && value <= 5300)
            {
                return CalculatedLightColour.neutralwhite;
            }
            else if (value > 5300)
            {
                return CalculatedLightColour.daylightwhite;
            }
        }

        return CalculatedLightColour.Unknown;
    }
}
