/*
 * Stores and loads regions as nodes held by StructureRepository, together with their information
 * lists, language-dependent texts and links to countries. Every region is linked under the pool
 * top node, and the readers find regions by asking for the pool's sub-nodes. Each operation has an
 * overload without a transaction flag, which uses the flag chosen at construction. GetById builds
 * a region from GetByIdWithoutCountries plus CountryRepository lookups, and when the catalogue
 * cache is on it keeps the finished object in the shared ObjectCache.
 */
using System.Collections.Generic;
using System.Linq;
using Dial;

namespace Structure.Repositories{
    internal class RegionRepository : DataRepository
    {
        /// <summary>
        /// Used by every overload that takes no transaction flag; it stays true unless the second
        /// constructor sets it.
        /// </summary>
        protected bool DefaultUseTransaction = true;

        public RegionRepository(DBI dbi) : base(dbi)
        {
        }

        public RegionRepository(DBI dbi, bool useTransaction) : base(dbi)
        {
            DefaultUseTransaction = useTransaction;
        }

        public int Insert(Region region)
        {
            return Insert(region, DefaultUseTransaction);
        }

        /// <summary>
        /// The node is created first so that region.ID is set before the information lists and
        /// links that refer to it are saved. Any previous ID on the region is overwritten.
        /// </summary>
        public int Insert(Region region, bool useTransaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();

            region.ID = repo.CreateNewNode(region.NodeType, 0, string.Empty, useTransaction);

            // Flags every language-dependent entry before SaveLangDepInfoList runs; the flag stays
            // set on the objects afterwards.
            foreach (LanguageDependentInformation ldi in region.LangDepInfos)
            {
                ldi.SaveTranslations = true;
            }

            repo.SaveInformationList(region, useTransaction);
            repo.SaveLangDepInfoList(region, useTransaction);

            foreach (Country country in region.Countries)
            {
                repo.CreateLinkIfNotExists(region.ID, StructureEnums.TableNames.Region, country.ID, StructureEnums.TableNames.Region, 0, useTransaction);
            }

            // Pool:
            repo.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.Region, region.ID, StructureEnums.TableNames.Region, 0, useTransaction);

            return region.ID;
        }

        public void Update(Region region)
        {
            Update(region, DefaultUseTransaction);
        }

        /// <summary>
        /// Replaces rather than merges. All node, info and language-dependent info links of the
        /// region are removed first, and then the current countries, infos and texts are written
        /// again. The node and its ID are kept.
        /// </summary>
        public void Update(Region region, bool useTransaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();

            repo.DeleteAllNodeLinks(region.ID, useTransaction);
            repo.DeleteAllInfoLinks(region.ID, useTransaction);
            repo.DeleteAllLangDepInfoLinks(region.ID, useTransaction);

            foreach (Country country in region.Countries)
            {
                repo.CreateLinkIfNotExists(region.ID, StructureEnums.TableNames.Region, country.ID, StructureEnums.TableNames.Region, 0, useTransaction);
            }

            foreach (LanguageDependentInformation ldi in region.LangDepInfos)
            {
                ldi.SaveTranslations = true;
            }

            repo.SaveInformationList(region, useTransaction);
            repo.SaveLangDepInfoList(region, useTransaction);

            // Re-adds the pool link, as Insert does. Without it the region would not be found by
            // GetAll, GetAllWithoutCountries or GetTemplates, which read only the pool's
            // sub-nodes.
            repo.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.Region, region.ID, StructureEnums.TableNames.Region, 0, useTransaction);
        }

        public int Upsert(Region region)
        {
            return Upsert(region, DefaultUseTransaction);
        }

        /// <summary>
        /// An ID of -1 means the region has no node yet. Any other value goes to Update, including
        /// one with no node behind it.
        /// </summary>
        public int Upsert(Region region, bool useTransaction)
        {
            if (region.ID == -1)
                return Insert(region, useTransaction);
            else
            {
                Update(region, useTransaction);
                return region.ID;
            }
        }

        public void Delete(Region region)
        {
            Delete(region, DefaultUseTransaction);
        }

        /// <summary>
        /// Removes the region's links and language-dependent info links, then runs the two
        /// cleanups, which take no region ID. The Region object itself is not changed and keeps its
        /// ID.
        /// </summary>
        public void Delete(Region region, bool useTransaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();
            repo.DeleteLinks(region.ID, useTransaction);
            repo.DeleteNodeLinks(region.ID, useTransaction);
            repo.DeleteAllLangDepInfoLinks(region.ID, useTransaction);

            repo.CleanUpDatabase(useTransaction);
            repo.CleanUpUnusedInfos(useTransaction);
        }

        public IEnumerable<Region> GetAll()
        {
            return GetAll(DefaultUseTransaction);
        }

        /// <summary>
        /// GetSubNodes runs as soon as this method is called, but the GetById calls are deferred:
        /// they run each time the result is enumerated. Enumerating twice therefore loads every
        /// region twice unless the catalogue cache answers.
        /// </summary>
        public IEnumerable<Region> GetAll(bool useTransaction)
        {
            return from node in Locator.Resolve<StructureRepository>().GetSubNodes(StructureEnums.TopNode.Pool, StructureEnums.NodeTypes.Region, useTransaction) select GetById(node.Id, useTransaction);
        }

        public IEnumerable<Region> GetAllWithoutCountries(bool useTransaction)
        {
            return from node in Locator.Resolve<StructureRepository>().GetSubNodes(StructureEnums.TopNode.Pool, StructureEnums.NodeTypes.Region, useTransaction) select GetByIdWithoutCountries(node.Id, useTransaction);
        }

        public IEnumerable<Region> GetTemplates(bool useTransaction)
        {
            return from node in Locator.Resolve<StructureRepository>().GetSubNodes(StructureEnums.TopNode.Pool, StructureEnums.NodeTypes.RegionTemplate, useTransaction) select GetById(node.Id, useTransaction);
        }

        public Region GetById(int nodeId)
        {
            return GetById(nodeId, DefaultUseTransaction);
        }

        /// <summary>
        /// With the catalogue cache on, the key is built from the node ID, so 42 gives region_42. A
        /// hit returns the cached instance itself, so callers share one object, and the transaction
        /// flag is not used. Slot 0 of ObjectCacheStats counts hits, and slot 1 counts regions that
        /// were loaded and stored.
        /// </summary>
        public Region GetById(int nodeId, bool useTransaction)
        {
            RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
            string cacheKey = "region_" + nodeId.ToString();
            if (repositoryStorage.UseCatalogueCache)
            {
                object cachedRegion;
                if (repositoryStorage.ObjectCache.TryGetItem(cacheKey, out cachedRegion))
                {
                    Region regionOnCache = (Region) cachedRegion;
                    repositoryStorage.ObjectCacheStats[0]++;
                    return regionOnCache;
                }
            }


            StructureRepository repo = Locator.Resolve<StructureRepository>();
            CountryRepository countryRepository = Locator.Resolve<CountryRepository>();
            Region region = GetByIdWithoutCountries(nodeId, useTransaction);

            // Countries are the region's sub-nodes of the country node type, and each is loaded in
            // full through CountryRepository.
            foreach (Country country in from x in repo.GetSubNodes(nodeId, StructureEnums.NodeTypes.Country, useTransaction) select countryRepository.GetById(x.Id, useTransaction))
            {
                region.Countries.Add(country);
            }

            if (repositoryStorage.UseCatalogueCache)
            {
                repositoryStorage.ObjectCache.Add(cacheKey, region);
                repositoryStorage.ObjectCacheStats[1]++;
            }

            return region;
        }

        /// <summary>
        /// Reads the node type, the information list and the language-dependent information for the
        /// node. No countries are loaded here, and the result is not cached.
        /// </summary>
        public Region GetByIdWithoutCountries(int nodeId, bool useTransaction)
        {
            StructureRepository repo = Locator.Resolve<StructureRepository>();
            Region region = new Region
            {
                ID = nodeId,
                NodeType = repo.GetNodeTypeId(nodeId, useTransaction),
                Infos = repo.GetInformationList(nodeId, useTransaction),
                LangDepInfos = repo.GetLanguageDependentInformationList(nodeId, 0, useTransaction)
            };

            return region;
        }

    }
}
