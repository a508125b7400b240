/*
 * Fills a product database with region data when it has none, using a template database as the
 * source. If there are no region definitions, it copies the template's countries and then its
 * regions, relinked to the product's own country records, and calls CopyRegionsFromTemplate. If
 * there are no region project nodes, it calls CopyRegionsFromTemplate. UpdateRequired decides
 * whether the fix applies by comparing the last opened version with a fixed version string.
 */
using System.Collections.Generic;
using System.Linq;

using Structure.FixTools;

namespace Structure;

// Regional settings are stored in separate database tables
// Creating the boilerplate table entries for regions for a product database if it did not contain the entries previously

internal class CreateRegionalisationEntries : IIssueFixer
{
    private readonly string _pathToTemplateDatabase;


    public CreateRegionalisationEntries(string pathToTemplateDatabase)
    {
        _pathToTemplateDatabase = pathToTemplateDatabase;
    }

    public void FixIssue(string pathToDatabaseToUpdate)
    {
        var productDatabaseAccess = new DBA(pathToDatabaseToUpdate);
        productDatabaseAccess.OpenDBConnection();

        if (productDatabaseAccess.GetNoNodesByType(StructureEnums.NodeTypes.RegionDefinition, false) <= 0)
        {
            CreateRegions(productDatabaseAccess, _pathToTemplateDatabase);
        }

        // This check runs after the creation step, so it sees the database as CreateRegions left
        // it.
        if (productDatabaseAccess.GetNoNodesByType(StructureEnums.NodeTypes.RegionProject, false) <= 0)
        {
            productDatabaseAccess.CopyRegionsFromTemplate(false);
        }

        productDatabaseAccess.CloseDBConnection();
    }

    public bool UpdateRequired()
    {
        return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.7.0");
    }

    private void CreateRegions(DBA productDatabaseAccess, string pathToTemplateDatabase)
    {
        // The template DBA is wrapped in a DbaConnectionScope and disposed with it when the block
        // exits.
        using (var templateDatabaseAccess = new DbaConnectionScope(new DBA(pathToTemplateDatabase)))
        {
            CreateCountries(productDatabaseAccess, templateDatabaseAccess.Dba);
            // Both arguments are DBA objects, so this resolves to the two-DBA overload rather than
            // calling itself.
            CreateRegions(productDatabaseAccess, templateDatabaseAccess.Dba);
            productDatabaseAccess.CopyRegionsFromTemplate(false);
        }
    }

    private void CreateCountries(DBA productDatabaseAccess, DBA templateDatabaseAccess)
    {
        List<Country> countries = templateDatabaseAccess.GetAllCountries(false);
        foreach (Country country in countries)
        {
            // The ID is reset to -1, the value new nodes start with, before the country is saved
            // into the product database.
            country.ID = -1;
            productDatabaseAccess.SaveCountry(country, false);
        }
    }

    private void CreateRegions(DBA productDatabaseAccess, DBA templateDatabaseAccess)
    {
        // Country codes in the product database must be unique, because ToDictionary throws on a
        // duplicate key. The countries saved just before are included here.
        var productDatabaseCountries = productDatabaseAccess.GetAllCountries(false).ToDictionary(country => country.CountryCode);
        List<Region> templateRegions = templateDatabaseAccess.GetTemplateRegions(false);
        foreach (Region templateRegion in templateRegions)
        {
            // The template's countries are copied first, because region.Countries is cleared below
            // and the loop still needs them.
            var countries = templateRegion.Countries.ToList();
            var region = templateRegion;
            region.ID = -1;
            region.NodeType = (int)StructureEnums.NodeTypes.RegionDefinition;
            region.Countries.Clear();
            foreach (Country country in countries)
            {
                // Each template country is replaced by the product country that has the same code.
                region.Countries.Add(productDatabaseCountries.FirstOrDefault(x => x.Key.Equals(country.CountryCode)).Value);
            }

            productDatabaseAccess.SaveRegion(region, false);
        }
    }
}
