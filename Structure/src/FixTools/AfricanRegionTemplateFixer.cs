/*
 * Finds the first template region that has a language-dependent text exactly equal to "Africa". It
 * removes every country with code "CH" from that region and saves the region only if something was
 * removed. Errors are logged, and the connection is closed in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.FixTools;

public class AfricanRegionTemplateFixer : IIssueFixer
{
    private readonly List<ErrorItem> _errors;

    public AfricanRegionTemplateFixer(List<ErrorItem> errors)
    {
        _errors = errors;
    }

    public void FixIssue(string pathToDatabaseToUpdate)
    {
        var dba = new DBA(pathToDatabaseToUpdate);
        try
        {
            dba.OpenDBConnection();

            var region = dba
                            .GetTemplateRegions()
                            .FirstOrDefault(region => region.LangDepInfos.Any(ldi => ldi.Content == "Africa"));

            // When no region matches, removedCount is a null int?, and null > 0 is false, so
            // nothing is saved.
            var removedCount = region?.Countries.RemoveWhere(country => country.CountryCode == "CH");

            if (removedCount > 0)
            {
                dba.SaveRegion(region);
            }
        }
        catch (Exception ex)
        {
            _errors.Add(new ErrorItem(ex, "Exception occured in AfricanRegionTemplateFixer"));
        }
        finally
        {
            dba.CloseDBConnection();
        }
    }

    public bool UpdateRequired()
    {
        return Helper.IsSecondVersionBigger("3.10.2.0", Helper.LastOpenendWithDmsVersion) == false;
    }
}
