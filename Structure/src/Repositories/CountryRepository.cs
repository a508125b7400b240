/*
 * Stores, reads and deletes country records as nodes in a generic node structure. The node,
 * information and link work is handed to a StructureRepository that is resolved from Locator on
 * each call. Every public operation has an overload without a transaction flag, and that overload
 * uses DefaultUseTransaction. Reads go through an optional object cache keyed "country_<id>".
 * Update and Delete refresh a cached entry in place rather than evicting it, so objects that
 * GetById has already handed out see the reloaded information lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.Repositories
{
    internal class CountryRepository : DataRepository
    {
        /// <summary>
        /// Transaction flag used by the overloads that take none; it is true unless the second
        /// constructor overrides it.
        /// </summary>
        protected bool DefaultUseTransaction = true;
        
        public CountryRepository(DBI dbi)
            : base(dbi)
        {
        }

        public CountryRepository(DBI dbi, bool useTransaction)
            : base(dbi)
        {
            DefaultUseTransaction = useTransaction;
        }

        public Int32 Insert(Country country)
        {
            return Insert(country, DefaultUseTransaction);
        }

        /// <summary>
        /// The node is created first because the information lists and the pool link are saved
        /// against its new ID. That ID is written back onto the passed country as well as returned.
        /// The node type Language with subtype 0 must stay in step with the type GetAll queries, or
        /// inserted countries would not be listed.
        /// </summary>
        public Int32 Insert(Country country, Boolean useTransaction)
        {
            var repo = Locator.Resolve<StructureRepository>();
            country.ID = repo.CreateNewNode(StructureEnums.NodeTypes.Language, 0, String.Empty, useTransaction);
            repo.SaveInformationList(country, useTransaction);
            foreach (var info in country.LangDepInfos)
            {
                // Flags each language-dependent info so that SaveLangDepInfoList also writes its
                // translations.
                info.SaveTranslations = true;
            }

            repo.SaveLangDepInfoList(country, useTransaction);
            repo.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.Product, country.ID,
                StructureEnums.TableNames.Product, 0, useTransaction);
            return country.ID;
        }

        public void Update(Country country)
        {
            Update(country, DefaultUseTransaction);
        }

        /// <summary>
        /// Replaces rather than merges: all info and language-dependent info links of the node are
        /// deleted, then the country's current lists are saved again, so anything not held in the
        /// object is dropped. CleanUpDatabase runs before the cache refresh, so the reload reads
        /// the cleaned state.
        /// </summary>
        public void Update(Country country, Boolean useTransaction)
        {
            var repo = Locator.Resolve<StructureRepository>();
            repo.DeleteAllInfoLinks(country.ID, useTransaction);
            repo.DeleteAllLangDepInfoLinks(country.ID, useTransaction);
            foreach (var info in country.LangDepInfos)
            {
                info.SaveTranslations = true;
            }

            repo.SaveInformationList(country, useTransaction);
            repo.SaveLangDepInfoList(country, useTransaction);
            repo.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.Product, country.ID,
                StructureEnums.TableNames.Product, 0, useTransaction);
            repo.CleanUpDatabase(useTransaction);
            RefreshCachedCountry(country.ID, useTransaction);
        }

        public Int32 Upsert(Country country)
        {
            return Upsert(country, DefaultUseTransaction);
        }

        /// <summary>
        /// An ID of -1 marks an unsaved country and goes to Insert. Any other value is treated as
        /// existing and updated; for example, ID 42 calls Update and returns 42.
        /// </summary>
        public Int32 Upsert(Country country, Boolean useTransaction)
        {
            if (country.ID == -1)
            {
                return Insert(country, useTransaction);
            }
            Update(country, useTransaction);
            return country.ID;
        }

        public void Delete(Country country)
        {
            Delete(country, DefaultUseTransaction);
        }

        /// <summary>
        /// Removes the node's links and leaves the rest to CleanUpDatabase; the passed object
        /// itself is not modified.
        /// </summary>
        public void Delete(Country country, Boolean useTransaction)
        {
            var repo = Locator.Resolve<StructureRepository>();
            repo.DeleteNodeLinks(country.ID, useTransaction);
            repo.CleanUpDatabase(useTransaction);
            RefreshCachedCountry(country.ID, useTransaction);
        }

        public IEnumerable<Country> GetAll()
        {
            return GetAll(DefaultUseTransaction);
        }

        /// <summary>
        /// The Select is deferred, so each GetById runs only when the result is enumerated, and
        /// again on every further enumeration.
        /// </summary>
        public IEnumerable<Country> GetAll(Boolean useTransaction)
        {
            var repo = Locator.Resolve<StructureRepository>();
            return repo.GetSubNodes(StructureEnums.TopNode.Pool, StructureEnums.NodeTypes.Language, useTransaction).Select(node => GetById(node.Id, useTransaction));
        }

        public Country GetById(Int32 nodeId)
        {
            return GetById(nodeId, DefaultUseTransaction);
        }

        /// <summary>
        /// With the cache on, a hit returns the shared cached instance and increments
        /// ObjectCacheStats[0]. A miss loads from the database, stores the new object and
        /// increments ObjectCacheStats[1]. With the cache off, every call builds a fresh object.
        /// </summary>
        public Country GetById(Int32 nodeId, Boolean useTransaction)
        {
            String key = "country_" + nodeId;
            RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
            Object value;
            if (repositoryStorage.UseCatalogueCache && repositoryStorage.ObjectCache.TryGetItem(key, out value))
            {
                Country country = (Country)value;
                repositoryStorage.ObjectCacheStats[0]++;
                return country;
            }

            StructureRepository repo = Locator.Resolve<StructureRepository>();
            Country product = new Country
            {
                ID = nodeId,
                Infos = repo.GetInformationList(nodeId, useTransaction),
                LangDepInfos = repo.GetLanguageDependentInformationList(nodeId, 0, useTransaction)
            };

            if (repositoryStorage.UseCatalogueCache)
            {
                repositoryStorage.ObjectCache.Add(key, product);
                repositoryStorage.ObjectCacheStats[1]++;
            }

            return product;
        }

        /// <summary>
        /// Acts only on an entry that is already cached. It overwrites the lists on that instance
        /// instead of replacing the entry, so callers holding the instance see the reloaded data.
        /// </summary>
        private void RefreshCachedCountry(Int32 nodeId, Boolean useTransaction)
        {
            RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
            Object value;
            if (repositoryStorage.UseCatalogueCache && repositoryStorage.ObjectCache.TryGetItem("country_" + nodeId, out value))
            {
                StructureRepository repo = Locator.Resolve<StructureRepository>();
                Country cached = (Country)value;
                cached.Infos = repo.GetInformationList(nodeId, useTransaction);
                cached.LangDepInfos = repo.GetLanguageDependentInformationList(nodeId, 0, useTransaction);
            }
        }
    }
}
