/*
 * Holds settings and caches shared by the repositories: flags that switch caching and loading
 * modes, the object and article caches with their counters, and a database path. Only TempIdTable
 * is created here; every other property keeps its default until it is set.
 */
using System.Collections.Generic;
using Dial;

namespace Structure.Repositories
{
    internal class RepositoryStorage : DataRepository
    {
        public Dictionary<Geometry, object> TempIdTable { get; set; }

        public ContentCache FileContentCache { get; set; }

        public bool DeactivateFileCache { get; set; }
        public bool ForSearchTableBuilderOnly { get; set; }
        public bool ForUldUsageOnly { get; set; }
        public bool WithoutGroups { get; set; }

        public bool UseFileContentCache { get; set; }
        public bool UseCatalogueCache { get; set; }
        public bool UseNodeCache { get; set; }
        public bool UseNodeCacheForAllNodeTypes { get; set; }

        public ObjectCache ObjectCache { get; set; }
        public ObjectCache ArticleCache { get; set; }

        /// <summary>
        /// RegionRepository.GetById increments indices 0 and 1 when UseCatalogueCache is true.
        /// Before that, this array must hold at least two elements and ObjectCache must be set.
        /// </summary>
        public long[] ObjectCacheStats { get; set; }
        public long[] ArticleCacheStats { get; set; }

        public string DbPath { get; set; }
        public bool GetOnlyLdcInfos { get; set; }
        public bool LoadFileContentWithoutLdi { get; set; }

        public RepositoryStorage(DBI dbi) : base(dbi)
        {
            TempIdTable = new Dictionary<Geometry, object>();
        }

        public void OnOperationFailed(DBAEventArgs args)
        {
        }
    }
}
