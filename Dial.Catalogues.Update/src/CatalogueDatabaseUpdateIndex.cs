/*
 * Keeps a dictionary of update entries whose keys hold a timestamp and a version separated by a
 * space. RelevantUpdates picks the entry with the latest timestamp whose version shares its first
 * number with the given catalogue version and whose timestamp is later than the given database
 * timestamp. Each key is split by SplitDictionaryKeyInformation and its version is turned into
 * numbers by FileUtilities.VersionToInts. Values are stored as object, so callers must cast the
 * result themselves.
 */
using System;
using System.Collections.Generic;

using Dial.IO;

namespace Dial.Catalogues.Update
{

[Serializable]
public class CatalogueDatabaseUpdateIndex
{
    private     Dictionary<string, object> m_DatabaseUpdates
                                       = new Dictionary<string, object>();
    public  CatalogueDatabaseUpdateIndex()
    {}

    public CatalogueDatabaseUpdateIndex(
                            Dictionary<string, object> mDatabaseUpdates)
    {
        // Stores the caller's dictionary itself, not a copy, so later changes made through either
        // reference are seen by both.
        m_DatabaseUpdates = mDatabaseUpdates;
    }

    public Dictionary<string, object> DatabaseUpdates
    {
        get { return m_DatabaseUpdates; }
        set { m_DatabaseUpdates = value; }
    }

    public string [] SplitDictionaryKeyInformation(string dictionaryKey)
    {
        if(string.IsNullOrEmpty(dictionaryKey))
        {
            // Null or empty input gives an empty array rather than null.
            return Array.Empty<string>();
        }
        return dictionaryKey.Split(' ');
    }

    // finds the most latest update information against a comparison version and date
    public object RelevantUpdates(
        string catalogueVersion,
        long databaseTimestamp)
    {
        // Returns null for an empty version or a negative timestamp before any key is parsed.
        if( string.IsNullOrEmpty(catalogueVersion) ||
            databaseTimestamp < 0)
        {
            return null;
        }

        if(m_DatabaseUpdates.Count == 0)
        {
            return null;
        }

        int [] catalogueVersionBackwardsCompatibilty = FileUtilities.VersionToInts(catalogueVersion);
        int     targetCatalogue = catalogueVersionBackwardsCompatibilty[0];

        Dictionary<long, object> catalogueUpdates
                                            = new Dictionary<long, object>();
        long    lastUpdate = 0;

        foreach(KeyValuePair<string, object> updatesKeyAndValues
                                                            in m_DatabaseUpdates)
        {
            long    catalogueTimestembResult
                             = long.Parse( SplitDictionaryKeyInformation(updatesKeyAndValues.Key)[0]);
            int [] catalogueVersionResultBackwardsCompatibilty
                    = FileUtilities.VersionToInts( SplitDictionaryKeyInformation(updatesKeyAndValues.Key) [1]);

            if(catalogueVersionResultBackwardsCompatibilty [0] == targetCatalogue &&
                catalogueTimestembResult > databaseTimestamp)
            {
                // When two matching keys share a timestamp, the one enumerated later replaces the
                // earlier one.
                catalogueUpdates[catalogueTimestembResult]
                                            = updatesKeyAndValues.Value;
                if(catalogueTimestembResult > lastUpdate)
                {
                    lastUpdate = catalogueTimestembResult;
                }
            }
        }
        // lastUpdate is only meaningful when something matched; otherwise the result is null.
        if(catalogueUpdates.Count > 0)
        {
            return catalogueUpdates[lastUpdate];
        }
        return null;
    } // RelevantUpdates
} // CatalogueDatabaseUpdateIndex
} // Dial.Catalogues.Update
