/*
 * Narrows a list of articles to those that satisfy every criterion in a SearchCriteria.
 * FilterArticles builds one filter object per criterion from its slice of the criteria, then
 * chains the filters as Where clauses, so an article survives only if every IsMatch returns true.
 * Nothing runs until ToList; for each article the chain stops at the first filter that rejects it,
 * so later filters see only articles the earlier ones accepted. Survivors keep their input order,
 * and the filters live only for the one call.
 */
using Dial.PlugIns.Models.Filter;
using Dial.PlugInComponents.Model;
namespace Dial.PlugIns.Backend.ArticleSearch.Filter;

public class FilterService
{
    /// <summary>
    /// The service holds no fields, so one instance can serve any number of FilterArticles calls
    /// without them affecting each other.
    /// </summary>
    public FilterService()
    {
    }

    /// <summary>
    /// An empty article list returns an empty list, and a null searchCriteria throws when its first
    /// property is read. The list, string and LampFlux filters shown here treat a null or empty
    /// selection as no restriction, letting every article through that step.
    /// </summary>
    public List<Article> FilterArticles(List<Article> articles, SearchCriteria searchCriteria)
    {
        var app = new ApplicationFilter(searchCriteria.Application);
        // CctFilter is the only filter also handed the whole input list, so it has the full set of
        // articles available, not just its criterion.
        var cct = new CctFilter(searchCriteria.ColourTemperature, articles);
        var cri = new CriFilter(searchCriteria.Cri);
        var height = new DimensionsHeightFilter(searchCriteria.Height);
        var length = new DimensionsLengthFilter(searchCriteria.Length);
        var width = new DimensionsWidthFilter(searchCriteria.Width);
        var emergency = new EmergencyLightingFilter(searchCriteria.EmergencyLightingProperties);
        var emergencyPowerSupply = new EmergencyLightingPowerSupplyFilter(searchCriteria.EmergencyPowerSupply);
        // GroupFilter number N reads only the article's group keyed GroupN, so each of the twenty
        // selections Group1 to Group20 must be paired with its matching number.
        var group1 = new GroupFilter(searchCriteria.Group1, 1);
        var group2 = new GroupFilter(searchCriteria.Group2, 2);
        var group3 = new GroupFilter(searchCriteria.Group3, 3);
        var group4 = new GroupFilter(searchCriteria.Group4, 4);
        var group5 = new GroupFilter(searchCriteria.Group5, 5);
        var group6 = new GroupFilter(searchCriteria.Group6, 6);
        var group7 = new GroupFilter(searchCriteria.Group7, 7);
        var group8 = new GroupFilter(searchCriteria.Group8, 8);
        var group9 = new GroupFilter(searchCriteria.Group9, 9);
        var group10 = new GroupFilter(searchCriteria.Group10, 10);
        var group11 = new GroupFilter(searchCriteria.Group11, 11);
        var group12 = new GroupFilter(searchCriteria.Group12, 12);
        var group13 = new GroupFilter(searchCriteria.Group13, 13);
        var group14 = new GroupFilter(searchCriteria.Group14, 14);
        var group15 = new GroupFilter(searchCriteria.Group15, 15);
        var group16 = new GroupFilter(searchCriteria.Group16, 16);
        var group17 = new GroupFilter(searchCriteria.Group17, 17);
        var group18 = new GroupFilter(searchCriteria.Group18, 18);
        var group19 = new GroupFilter(searchCriteria.Group19, 19);
        var group20 = new GroupFilter(searchCriteria.Group20, 20);
        var ik = new IkFilter(searchCriteria.Ik);
        var installationDepth = new InstallationDepthFilter(searchCriteria.InstallationDepth);
        var installationLength = new InstallationLengthFilter(searchCriteria.InstallationLength);
        var installtionWidth = new InstallationWidthFilter(searchCriteria.InstallationWidth);
        var ip = new IpFilter(searchCriteria.Ip);
        var label = new LabelFilter(searchCriteria.Label);
        var lampFlux = new LampFluxFilter(searchCriteria.LampFlux);
        var lampPower = new LampPowerFilter(searchCriteria.LampPower);
        var lampType = new LampTypeFilter(searchCriteria.LampType);
        // CalculatedLightColour and LightColour are two separate criteria with separate filters,
        // and an article must pass both.
        var lightColour = new CalculatedLightColourFilter(searchCriteria.CalculatedLightColour);
        var lightcolourKelvin = new LightColourFilter(searchCriteria.LightColour);
        var lightDistribution = new LightDistributionFilter(searchCriteria.DcLightDistribution);
        var lumDistType = new LumDistTypeFilter(searchCriteria.LightDistributionType);
        var totalFlux = new TotalFluxFilter(searchCriteria.TotalFlux);
        var mountingType = new MountingTypeFilter(searchCriteria.MountingType);
        var totalPower = new TotalPowerFilter(searchCriteria.TotalPower);
        var efficacy = new EfficacyFilter(searchCriteria.Efficacy);
        var productType = new ProductTypeFilter(searchCriteria.ProductType);
        var region = new RegionFilter(searchCriteria.Region);
        var shape = new ShapeFilter(searchCriteria.Shape);
        var socket = new SocketFilter(searchCriteria.Socket);
        var minAmbientTemperature = new AmbientTemperatureMinFilter(searchCriteria.AmbientTemperatureMin);
        var maxAmbientTemperature = new AmbientTemperatureMaxFilter(searchCriteria.AmbientTemperatureMax);

        // Filter order decides which IsMatch calls run for an article, and so the cost and which
        // exception surfaces first: GroupFilter casts each article to BaseArticle and IkFilter
        // parses the selected IK text, but each does so only for articles that passed every filter
        // before it.
        return articles.Where(a => app.IsMatch(a))
            .Where(a => cct.IsMatch(a))
            .Where(a => cri.IsMatch(a))
            .Where(a => height.IsMatch(a))
            .Where(a => length.IsMatch(a))
            .Where(a => width.IsMatch(a))
            .Where(a => emergency.IsMatch(a))
            .Where(a => emergencyPowerSupply.IsMatch(a))
            .Where(a => group1.IsMatch(a))
            .Where(a => group2.IsMatch(a))
            .Where(a => group3.IsMatch(a))
            .Where(a => group4.IsMatch(a))
            .Where(a => group5.IsMatch(a))
            .Where(a => group6.IsMatch(a))
            .Where(a => group7.IsMatch(a))
            .Where(a => group8.IsMatch(a))
            .Where(a => group9.IsMatch(a))
            .Where(a => group10.IsMatch(a))
            .Where(a => group11.IsMatch(a))
            .Where(a => group12.IsMatch(a))
            .Where(a => group13.IsMatch(a))
            .Where(a => group14.IsMatch(a))
            .Where(a => group15.IsMatch(a))
            .Where(a => group16.IsMatch(a))
            .Where(a => group17.IsMatch(a))
            .Where(a => group18.IsMatch(a))
            .Where(a => group19.IsMatch(a))
            .Where(a => group20.IsMatch(a))
            .Where(a => ik.IsMatch(a))
            .Where(a => installationDepth.IsMatch(a))
            .Where(a => installationLength.IsMatch(a))
            .Where(a => installtionWidth.IsMatch(a))
            .Where(a => ip.IsMatch(a))
            .Where(a => label.IsMatch(a))
            .Where(a => lampFlux.IsMatch(a))
            .Where(a => lampPower.IsMatch(a))
            .Where(a => lampType.IsMatch(a))
            .Where(a => lightColour.IsMatch(a))
            .Where(a => lightcolourKelvin.IsMatch(a))
            .Where(a => lightDistribution.IsMatch(a))
            .Where(a => lumDistType.IsMatch(a))
            .Where(a => totalFlux.IsMatch(a))
            .Where(a => mountingType.IsMatch(a))
            .Where(a => totalPower.IsMatch(a))
            .Where(a => efficacy.IsMatch(a))
            .Where(a => productType.IsMatch(a))
            .Where(a => region.IsMatch(a))
            .Where(a => shape.IsMatch(a))
            .Where(a => socket.IsMatch(a))
            .Where(a => minAmbientTemperature.IsMatch(a))
            .Where(a => maxAmbientTemperature.IsMatch(a))
            .ToList();
    }
}
