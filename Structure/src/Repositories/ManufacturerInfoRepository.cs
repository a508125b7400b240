/*
 * Stores and loads manufacturer information nodes that hang below node 1. Saving creates a new
 * ManufacturerInformation node when ID is -1; otherwise it clears the existing node's info and
 * language-dependent links. It then writes infos, language-dependent infos and files, ensures the
 * link from node 1, and returns the node ID. Loading rebuilds the object from those three lists
 * and caches it by node ID. The list method loads every ManufacturerInformation child of node 1
 * through the same loader.
 */
using System.Collections.Generic;
using Dial.Data.OleDatabases;
using StructureEnums;
using System.Data.OleDb;
using Structure.LUMsearchManufFeatures.Container;

namespace Structure.Repositories
{
    internal class ManufacturerInfoRepository : DataRepository
    {
        public ManufacturerInfoRepository(DBI dbi) 
            : base(dbi)
        {
        }

        /// <summary>
        /// ID -1 marks an unsaved object. CreateNewNode's result is written into manufInfo.ID
        /// before SaveInformationList and SaveLangDepInfoList run, because both receive the whole
        /// object. No transaction is opened here; the flag is only passed on.
        /// </summary>
        public int SaveManufacturerInformation(ManufacturerInfo manufInfo, bool transaction)
        {
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();

            if (manufInfo.ID == -1)
            {
                manufInfo.ID = structureRepo.CreateNewNode((int)StructureEnums.NodeTypes.ManufacturerInformation, 0, string.Empty, transaction);
                structureRepo.SaveInformationList(manufInfo, transaction);
                structureRepo.SaveLangDepInfoList(manufInfo, transaction);

                fileRepo.SaveFileList(manufInfo.ID, manufInfo.Files, transaction);

                // Node 1 with sort number 0 is the parent that GetManufacturerInfoList reads its
                // children from, so this link is what makes the node appear in that list.
                structureRepo.CreateLinkIfNotExists(1, TableNames.Node, manufInfo.ID, TableNames.Node, 0, transaction);
                return manufInfo.ID;
            }
            else
            {
                structureRepo.DeleteAllInfoLinks(manufInfo.ID, transaction);
                structureRepo.DeleteAllLangDepInfoLinks(manufInfo.ID, transaction);

                structureRepo.SaveInformationList(manufInfo, transaction);
                structureRepo.SaveLangDepInfoList(manufInfo, transaction);

                fileRepo.SaveFileList(manufInfo.ID, manufInfo.Files, transaction);

                structureRepo.CreateLinkIfNotExists(1, TableNames.Node, manufInfo.ID, TableNames.Node, 0, transaction);
                return manufInfo.ID;
            }
        }

        public ManufacturerInfo GetManufacturerInformation(int manufInfoNodeID, bool transaction)
        {
            // Entries are cached under "manufinfo_" plus the node ID, with the same hit and miss
            // counters the LUMsearch application loader uses.
            string key = "manufinfo_" + manufInfoNodeID.ToString();
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();

            if (storage.UseCatalogueCache)
            {
                object obj;

                if (storage.ObjectCache.TryGetItem(key, out obj))
                {
                    ManufacturerInfo fromCache = (ManufacturerInfo)obj;
                    storage.ObjectCacheStats[0]++; //number of cache hits

                    return fromCache;
                }
            }

            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();

            ManufacturerInfo info = new ManufacturerInfo { ID = manufInfoNodeID, };

            info.Infos = structureRepo.GetInformationList(info.ID, transaction);

            info.LangDepInfos = structureRepo.GetLanguageDependentInformationList(info.ID, 0, transaction);

            info.Files = fileRepo.GetFileListUsingCache(info.ID, transaction);

            // Add To Cache
            if (storage.UseCatalogueCache)
            {
                storage.ObjectCache.Add(key, info);
                storage.ObjectCacheStats[1]++; //number of misses
            }
            
            return info;
        }

        public List<ManufacturerInfo> GetManufacturerInfoList(bool transaction)
        {
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();

            List<ManufacturerInfo> infos = new List<ManufacturerInfo>();

            // Each child goes through GetManufacturerInformation, so entries already cached are
            // reused.
            foreach (Node child in structureRepo.GetSubNodes(1, (int)NodeTypes.ManufacturerInformation, transaction))
            {
                infos.Add(GetManufacturerInformation(child.Id, transaction));
            }

            return infos;
        }
    }
}
