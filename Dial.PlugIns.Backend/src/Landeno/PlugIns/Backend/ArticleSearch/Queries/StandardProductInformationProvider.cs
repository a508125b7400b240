/*
 * Builds the filter options offered for a collection of articles. GetProductInformation first
 * fills a SearchPossibilities object with the results of many list queries, then hands that one
 * object through a chain of Add helpers. Each helper runs its own queries over the same articles,
 * writes one or more properties on the model and returns the same instance for the next helper.
 * Numeric attributes are reduced to a min–max Range, CRI to its maximum, and the two keyed lookups
 * to dictionaries. Every query receives the same article sequence, so a deferred sequence is
 * enumerated again for each query.
 */
using System.Collections.Generic;
using System.Linq;
using Dial.PlugIns.Backend.ArticleSearch.Queries.Article;
using Dial.PlugIns.Backend.ArticleSearch.Queries.Article.Dimensions;
using Dial.PlugIns.Backend.ArticleSearch.Queries.Article.InstallationDimensions;
using Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp;
using Dial.PlugIns.Models.Filter;
using Dial.PlugIns.Models.Queries;
using ArticleModel = Dial.PlugInComponents.Model.Article;
using ColourRenderingIndexQuery = Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp.ColourRenderingIndexQuery;
using ColourTemperatureQuery = Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp.ColourTemperatureQuery;
using CalculatedLightColourQuery = Dial.PlugIns.Backend.ArticleSearch.Queries.Lamp.CalculatedLightColourQuery;

namespace Dial.PlugIns.Backend.ArticleSearch.Queries;

public class StandardProductInformationProvider : IProductInformationProvider
{
    /// <summary>
    /// The nesting runs from the inside out: AddEmergencyLighting is applied first to the
    /// initialised model, then calculated light colours, colour temperatures, CRI, powers, fluxes,
    /// efficacy and dimensions, with AddInstallationDimensions last. Each helper writes its own
    /// properties, none of which another helper or the initialiser sets, and each must return the
    /// model it received for the chain to carry the earlier results forward.
    /// </summary>
    public SearchPossibilities GetProductInformation(IEnumerable<ArticleModel> articles)
        => AddInstallationDimensions(
                    AddDimensions(
                        AddEfficacy(
                            AddFluxes(
                                AddPowers(
                                    AddCri(
                                        AddColorTemperatures(
                                            AddCalculatedLightColors(
                                            AddEmergencyLighting(
                                                new SearchPossibilities
                                                {
                                                    Regions = new RegionQuery().Fetch(articles),

                                                    Group1Names = new GroupNameQuery(1).Fetch(articles),
                                                    Group2Names = new GroupNameQuery(2).Fetch(articles),
                                                    Group3Names = new GroupNameQuery(3).Fetch(articles),
                                                    Group4Names = new GroupNameQuery(4).Fetch(articles),
                                                    Group5Names = new GroupNameQuery(5).Fetch(articles),
                                                    Group6Names = new GroupNameQuery(6).Fetch(articles),
                                                    Group7Names = new GroupNameQuery(7).Fetch(articles),
                                                    Group8Names = new GroupNameQuery(8).Fetch(articles),
                                                    Group9Names = new GroupNameQuery(9).Fetch(articles),
                                                    Group10Names = new GroupNameQuery(10).Fetch(articles),
                                                    Group11Names = new GroupNameQuery(11).Fetch(articles),
                                                    Group12Names = new GroupNameQuery(12).Fetch(articles),
                                                    Group13Names = new GroupNameQuery(13).Fetch(articles),
                                                    Group14Names = new GroupNameQuery(14).Fetch(articles),
                                                    Group15Names = new GroupNameQuery(15).Fetch(articles),
                                                    Group16Names = new GroupNameQuery(16).Fetch(articles),
                                                    Group17Names = new GroupNameQuery(17).Fetch(articles),
                                                    Group18Names = new GroupNameQuery(18).Fetch(articles),
                                                    Group19Names = new GroupNameQuery(19).Fetch(articles),
                                                    Group20Names = new GroupNameQuery(20).Fetch(articles),

                                                    ProductTypes = new ProductTypeQuery().Fetch(articles),
                                                    Applications = new ApplicationQuery().Fetch(articles),


                                                    MountingTypes = new MountingTypesQuery().Fetch(articles),
                                                    LampTypes = new LampTypeQuery().Fetch(articles),
                                                    Sockets = new SocketQuery().Fetch(articles),
                                                    LightColours = new LightColourQuery().Fetch(articles),

                                                    LightDistributions = new DcLightDistributionQuery().Fetch(articles),
                                                    LightDistributionTypes = new LumDistTypeQuery().Fetch(articles),

                                                    Shapes = new DcShapeQuery().Fetch(articles),
                                                    Ip = new IpQuery().Fetch(articles),
                                                    Ik = new IkQuery().Fetch(articles),
                                                    Labels = new LabelQuery().Fetch(articles),

                                                    EmergencyPowerSupplies = new EmergencyLightingPowerSupplyQuery().Fetch(articles),

                                                    AmbientTemperatureMin = new AmbientTemperatureMinQuery().Fetch(articles),
                                                    AmbientTemperatureMax = new AmbientTemperatureMaxQuery().Fetch(articles)
                                                }, articles),
                                                articles), articles),articles),articles),articles),articles), articles), articles);

    /// <summary>
    /// Stores the entries from EmergencyLightingQuery as a dictionary keyed by each entry's Key.
    /// </summary>
    private static SearchPossibilities AddEmergencyLighting(SearchPossibilities model, IEnumerable<ArticleModel> articles)
    {
        // ToDictionary throws ArgumentException if two fetched entries share a key, so the query's
        // results must have distinct keys.
        var EmergencyDictionary = new EmergencyLightingQuery()
            .Fetch(articles)
            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        model.EmergencyLighting = EmergencyDictionary;
        return model;
    }

    /// <summary>
    /// Copies the colour and label pairs from CalculatedLightColourQuery into a dictionary. The set
    /// removes only pairs equal in both colour and label, so ToDictionary throws ArgumentException
    /// if the same colour ever arrives with two different labels.
    /// </summary>
    private static SearchPossibilities AddCalculatedLightColors(SearchPossibilities model, IEnumerable<ArticleModel> articles)
    {
        var lightColourDictionary = new CalculatedLightColourQuery()
            .Fetch(articles)
            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        model.CalculatedLightColours = lightColourDictionary;
        return model;
    }

    /// <summary>
    /// Reduces all fetched colour temperatures to one range. For example, values 2700, 4000 and
    /// 3000 give Range(2700, 4000).
    /// </summary>
    private static SearchPossibilities AddColorTemperatures(SearchPossibilities model, IEnumerable<ArticleModel> articles)
    {
        // This default is used when no article yields a temperature, so the model always receives
        // a range, here 0 to 0.
        var colorTemperatureRange = new Range<int>(0,0);

        var ctRoot = new ColourTemperatureQuery().Fetch(articles);

        if (ctRoot.Any())
        {
            var minColorTemp = ctRoot?.Min();
            var maxColorTemp = ctRoot?.Max();
            colorTemperatureRange = new Range<int>(minColorTemp, maxColorTemp);
        }
        model.ColorTemperatures = colorTemperatureRange;
        return model;
    }

    /// <summary>
    /// Keeps only the highest colour rendering index among the articles. For example, 80, 90 and 82
    /// give 90. With no values the property is set to 0.
    /// </summary>
    private static SearchPossibilities AddCri(SearchPossibilities model, IEnumerable<ArticleModel> articles) {
        var colorRenderingIndex = 0;

        var dcColorRenderingIndex = new ColourRenderingIndexQuery().Fetch(articles);
        if (dcColorRenderingIndex.Any())
        {
            colorRenderingIndex = dcColorRenderingIndex.Max();
        }

        model.ColorRenderingIndex = colorRenderingIndex;
        return model;
    }

    /// <summary>
    /// Sets two independent ranges: TotalPower from the article-level power query and LampPower
    /// from the lamp-level query. Each falls back to 0–0 on its own when its query returns nothing,
    /// so one can be filled while the other stays 0–0.
    /// </summary>
    private static SearchPossibilities AddPowers(
        SearchPossibilities model,
        IEnumerable<ArticleModel> articles)
    {
        var lampPower = new Range<double>(0, 0);
        var totalPower = new Range<double>(0, 0);
        var dcPowerRoot = new ArticlePowerQuery().Fetch(articles);
        var dcLampPowerRoot = new LampPowerQuery().Fetch(articles);
        if (dcPowerRoot.Any())
        {
            var minPower = dcPowerRoot?.Min();
            var maxPower = dcPowerRoot?.Max();
            totalPower = new Range<double>(minPower, maxPower);
        }
        if (dcLampPowerRoot.Any())
        {
            var minPower = dcLampPowerRoot?.Min();
            var maxPower = dcLampPowerRoot?.Max();
            lampPower = new Range<double>(minPower, maxPower);
        }
        model.TotalPower = totalPower;
        model.LampPower = lampPower;
        return model;
    }

    /// <summary>
    /// Follows the same pattern as AddPowers for flux. TotalFlux comes from the article query and
    /// LampFlux from the lamp query, and each defaults to 0–0 when its result is empty.
    /// </summary>
    private static SearchPossibilities AddFluxes(
        SearchPossibilities model,
        IEnumerable<ArticleModel> attributes)
    {
        var lampFlux = new Range<double>(0, 0);
        var totalFlux = new Range<double>(0, 0);
        var dcFluxRoot = new ArticleFluxQuery().Fetch(attributes);
        var dcLampFluxRoot = new LampFluxQuery().Fetch(attributes);
        if (dcFluxRoot.Any())
        {
            var minFlux = dcFluxRoot?.Min();
            var maxFlux = dcFluxRoot?.Max();
            totalFlux = new Range<double>(minFlux, maxFlux);
        }
        if (dcLampFluxRoot.Any())
        {
            var minFlux = dcLampFluxRoot?.Min();
            var maxFlux = dcLampFluxRoot?.Max();
            lampFlux = new Range<double>(minFlux, maxFlux);
        }
        model.TotalFlux = totalFlux;
        model.LampFlux = lampFlux;
        return model;
    }

    /// <summary>
    /// Sets Efficacy to the min–max of the fetched values, or to 0–0 when there are none.
    /// </summary>
    private static SearchPossibilities AddEfficacy(
        SearchPossibilities model,
        IEnumerable<ArticleModel> articles)
    {
        var efficacy = new Range<double>(0, 0);
        var dcEfficacyRoot = new EfficacyQuery().Fetch(articles);
        if (dcEfficacyRoot.Any())
        {
            var minEfficacy = dcEfficacyRoot?.Min();
            var maxEfficacy = dcEfficacyRoot?.Max();
            efficacy = new Range<double>(minEfficacy, maxEfficacy);
        }

        model.Efficacy = efficacy;
        return model;
    }

    /// <summary>
    /// Unlike the helpers above, an empty query result leaves Width, Height or Length untouched
    /// rather than writing 0–0, so those keep whatever value the model already held. Each dimension
    /// is handled independently. For example, widths 100 and 250 with no heights set Width to
    /// Range(100, 250) and skip Height.
    /// </summary>
    private static SearchPossibilities AddDimensions(
        SearchPossibilities model,
        IEnumerable<ArticleModel> attributes)
    {
        var widths = new ArticleWidthQuery().Fetch(attributes);
        var heights = new ArticleHeightQuery().Fetch(attributes);
        var lengths = new ArticleLengthQuery().Fetch(attributes);

        if (widths.Any())
        {
            model.Width = new Range<double>(widths.Min(), widths.Max());
        }

        if (heights.Any())
        {
            model.Height = new Range<double>(heights.Min(), heights.Max());
        }

        if (lengths.Any())
        {
            model.Length = new Range<double>(lengths.Min(), lengths.Max());
        }

        return model;
    }

    /// <summary>
    /// Mirrors AddDimensions for installation width, depth and length, leaving a property unchanged
    /// when its query is empty. As the outermost helper in the chain, its returned model is the
    /// final result of GetProductInformation.
    /// </summary>
    private static SearchPossibilities AddInstallationDimensions(SearchPossibilities model, IEnumerable<ArticleModel> articles)
    {
        var widths = new ArticleInstallationWidthQuery().Fetch(articles);
        var depths = new ArticleInstallationDepthQuery().Fetch(articles);
        var lengths = new ArticleInstallationLengthQuery().Fetch(articles);

        if (widths.Any())
        {
            model.InstallationWidth = new Range<double>(widths.Min(), widths.Max());
        }

        if (depths.Any())
        {
            model.InstallationDepth = new Range<double>(depths.Min(), depths.Max());
        }

        if (lengths.Any())
        {
            model.InstallationLength = new Range<double>(lengths.Min(), lengths.Max());
        }

        return model;
    }
}
