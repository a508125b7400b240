/*
 * Fronts one luminaire database file: the constructor builds a DBI over the path and registers in
 * a RepositoryLocator a factory for each repository, all closing over that same DBI, so they share
 * its connection and transaction. Connection, transaction and raw SQL calls go straight to the
 * DBI; most other methods resolve one repository by type and forward their arguments, often adding
 * fixed ones such as a languageId of 0 or a false flag. The search-attribute access and the
 * user-property provider are built on first read and then kept for this instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;
using Structure.LumSearchDataAccess;
using Structure.Repositories;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// Access to one luminaire database: its connection and transaction, raw SQL, the generic
    /// node, link and information operations, and the repositories' loading and saving.
    /// </summary>
    public class DBA
    {
        /// <summary>
        /// The outcome of looking a node up.
        /// </summary>
        public enum NodeResult
        {
            Success,
            NodeMarkedDeleted,
            NodeNotFound,
            WrongNodeType
        }

        /// <summary>
        /// Created once in the constructor and never replaced; the repository factories read this
        /// field when they run, so every repository works on this connection.
        /// </summary>
        private readonly DBI _dbi;
        /// <summary>
        /// Null until LumsearchDataAccess is first read; from then on it holds the one instance
        /// built with this DBA.
        /// </summary>
        private LumsearchAttributeDataAccess _lumsearchDataAccess;
        /// <summary>
        /// Same lazy pattern for UserPropertyProvider; neither field is reset when the connection
        /// closes.
        /// </summary>
        private UserPropertyProvider _userPropertyProvider;

        /// <summary>
        /// The database system of every connection.
        /// </summary>
        public static DatabaseTypes DBMSType
        {
            // Reads and writes a static of DBI, so a value set through any DBA applies to every
            // DBA and DBI in the process, not just this one.
            get => DBI.DBType;
            set => DBI.DBType = value;
        }

        /// <summary>
        /// Whether deleting an accessory also removes what only it used.
        /// </summary>
        public static bool CleanUpAfterAccessoryDeletion { get; set; }

        /// <summary>
        /// Same as passing syncWithDatafile true, which keeps the file-content cache active
        /// (DeactivateFileCache false).
        /// </summary>
        public DBA(string pathToDatabaseFile) : this(pathToDatabaseFile, true)
        {
        }

        /// <param name="syncWithDatafile">Whether file contents are kept in the cache beside the database; false reads and writes the database only.</param>
        public DBA(string pathToDatabaseFile, bool syncWithDatafile)
        {
            // Kept as given; the same string goes to the DBI and to RepositoryStorage.DbPath.
            PathToDatabaseFile = pathToDatabaseFile;
            _dbi = new DBI(pathToDatabaseFile);
            Locator = new RepositoryLocator();
            // Each run of this factory builds a fresh content cache, two object caches and two
            // two-element statistics arrays; DeactivateFileCache is simply the negation of
            // syncWithDatafile, e.g. false gives true.
            Locator.Register(() => new RepositoryStorage(_dbi)
            {
                DbPath = pathToDatabaseFile,
                FileContentCache = new ContentCache(),
                DeactivateFileCache = !syncWithDatafile,
                ObjectCache = new ObjectCache(),
                ArticleCache = new ObjectCache(),
                ObjectCacheStats = new long[2],
                ArticleCacheStats = new long[2]
            });
            // Every remaining registration binds one repository type to a factory over the same
            // _dbi; the Resolve<T> calls below look them up by that exact type.
            Locator.Register(() => new StructureRepository(_dbi));
            Locator.Register(() => new ArticleRepository(_dbi));
            Locator.Register(() => new AccessoryRepository(_dbi));
            Locator.Register(() => new AttributeRepository(_dbi));
            Locator.Register(() => new CountryRepository(_dbi));
            Locator.Register(() => new DatabaseLabelRepository(_dbi));
            Locator.Register(() => new DatabaseRepository(_dbi));
            Locator.Register(() => new DesignCategoryRepository(_dbi));
            Locator.Register(() => new FileRepository(_dbi));
            Locator.Register(() => new FilterRepository(_dbi));
            Locator.Register(() => new GeometryRepository(_dbi));
            Locator.Register(() => new GroupRepository(_dbi));
            Locator.Register(() => new HierarchyRepository(_dbi));
            Locator.Register(() => new LampRepository(_dbi));
            Locator.Register(() => new LumSearchRepository(_dbi));
            Locator.Register(() => new ManufacturerInfoRepository(_dbi));
            Locator.Register(() => new ModuleRepository(_dbi));
            Locator.Register(() => new MountingRepository(_dbi));
            Locator.Register(() => new PhotometryRepository(_dbi));
            Locator.Register(() => new RegionRepository(_dbi));
            Locator.Register(() => new SpectrumRepository(_dbi));
            Locator.Register(() => new TemplateRepository(_dbi));
        }

        public string PathToDatabaseFile { get; }

        /// <summary>
        /// Internal: code in this assembly can resolve repositories through it, while other
        /// assemblies go through the public methods.
        /// </summary>
        internal RepositoryLocator Locator { get; }

        /// <summary>
        /// Both this and OleDbConnection read through to the DBI, so they reflect the connection
        /// the repositories use.
        /// </summary>
        public ConnectionState State => _dbi.State;

        public OleDbConnection OleDbConnection => _dbi.OleDbConnection;

        /// <summary>
        /// The search-portal attributes of this database.
        /// </summary>
        public LumsearchAttributeDataAccess LumsearchDataAccess => _lumsearchDataAccess ??= new LumsearchAttributeDataAccess(this);

        /// <summary>
        /// Sets a luminaire's user properties (search attributes, texts, accessories), which its ULD
        /// carries when ULDEngine.WriteUserDefinedProperties is on.
        /// </summary>
        public UserPropertyProvider UserPropertyProvider => _userPropertyProvider ??= new UserPropertyProvider(this);

        /// <summary>
        /// Resolved anew on each access rather than stored, so the node and link methods below
        /// always go through the locator.
        /// </summary>
        private StructureRepository StructureRepository => Locator.Resolve<StructureRepository>();

        #region Connection, transactions, SQL

        public void OpenDBConnection() => _dbi.OpenDBConnection();

        public void CloseDBConnection() => _dbi.CloseDBConnection();

        /// <summary>
        /// The transaction begun here lives in the DBI; the bool transaction arguments of the other
        /// methods are handed unchanged to the DBI or repository, which decide what to do with
        /// them.
        /// </summary>
        public void BeginTransaction() => _dbi.BeginTransaction();

        public void EndTransaction() => _dbi.EndTransaction();

        public void RollBackTransaction() => _dbi.RollBackTransaction();

        /// <summary>
        /// parameters defaults to null and transaction to false; the DataTable comes back from the
        /// DBI as is.
        /// </summary>
        public DataTable ExecuteDBQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = null, bool transaction = false)
        {
            return _dbi.ExecuteDBQuery(sqlQuery, parameters, transaction);
        }

        /// <summary>
        /// Returns the int that DBI.ExecuteDBNonQuery returns; AddLoggingInformation goes through
        /// here.
        /// </summary>
        public int ExecuteDBNonQuery(string sqlQuery, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = null, bool transaction = false)
        {
            return _dbi.ExecuteDBNonQuery(sqlQuery, parameters, transaction);
        }

        #endregion

        #region Nodes, links, informations

        /// <summary>
        /// Adds a fixed false as the repository's last argument; the caller cannot choose it.
        /// </summary>
        public int CreateNewNode(int nodeType, int nodeSubType, string label) => StructureRepository.CreateNewNode(nodeType, nodeSubType, label, false);

        public void CreateLink(int parentId, TableNames parentTable, int childId, TableNames childTable, int sortNo = 0, bool transaction = false)
        {
            StructureRepository.CreateLink(parentId, parentTable, childId, childTable, sortNo, transaction);
        }

        /// <summary>
        /// Unlike CreateLink, it takes no sort number or transaction flag, so neither can be
        /// passed.
        /// </summary>
        public void CreateLinkIfNotExists(int parentId, TableNames parentTable, int childId, TableNames childTable)
        {
            StructureRepository.CreateLinkIfNotExists(parentId, parentTable, childId, childTable);
        }

        public void DeleteLink(int parentId, int childId, TableNames table, bool transaction = false) => StructureRepository.DeleteLink(parentId, childId, table, transaction);

        public void DeleteLinks(int id, bool transaction) => StructureRepository.DeleteLinks(id, transaction);

        /// <summary>
        /// Passes a fixed false as the second argument.
        /// </summary>
        public List<Node> GetSubNodes(int nodeId) => StructureRepository.GetSubNodes(nodeId, false);

        public int GetNoNodesByType(NodeTypes nodeType, bool transaction) => StructureRepository.GetNoNodesByType(nodeType, transaction);

        /// <summary>
        /// Two overloads: this one names only the table, the other also the id column; both forward
        /// to GetNextFreeId.
        /// </summary>
        public int GetNextFreeID(string table, bool transaction = false) => StructureRepository.GetNextFreeId(table, transaction);

        public int GetNextFreeID(string table, string idColumn, bool transaction) => StructureRepository.GetNextFreeId(table, idColumn, transaction);

        public bool SaveInformation(Information information, bool transaction) => StructureRepository.SaveInformation(information, transaction);

        /// <summary>
        /// languageId defaults to 0 and transaction to false when omitted.
        /// </summary>
        public LanguageDependentInformation GetLanguageDependentInformation(int id, int languageId = 0, bool transaction = false)
        {
            return StructureRepository.GetLanguageDependentInformation(id, languageId, transaction);
        }

        public bool SaveLanguageDependentInformation(LanguageDependentInformation information) => StructureRepository.SaveLanguageDependentInformation(information);

        public bool UpdateLanguageDependentInfo(LanguageDependentInformation information, bool transaction = false)
        {
            return StructureRepository.UpdateLanguageDependentInfo(information, transaction);
        }

        /// <summary>
        /// Always passes false to the repository; CleanUpUnusedInfos below takes forceRefresh from
        /// the caller instead.
        /// </summary>
        public void CleanUpDatabase() => StructureRepository.CleanUpDatabase(false);

        public void CleanUpUnusedInfos(bool forceRefresh) => StructureRepository.CleanUpUnusedInfos(forceRefresh);

        #endregion

        #region Database

        public string GetDatabaseStatus(string property, bool transaction) => Locator.Resolve<DatabaseRepository>().GetDatabaseStatus(property, transaction);

        /// <summary>
        /// Writes one entry of the database's log.
        /// </summary>
        public void AddLoggingInformation(LoggingEvent loggingEvent, string version, string company, string text, bool transaction)
        {
            // Each parameter name matches a [Name:] placeholder in the statement below; the event
            // is stored as its int value, and Created is the local DateTime.Now at the moment of
            // the call.
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("EventID", OleDbType.Integer, (int)loggingEvent),
                new OleDatabaseCommandParameter("Version", OleDbType.VarWChar, version),
                new OleDatabaseCommandParameter("Company", OleDbType.VarWChar, company),
                new OleDatabaseCommandParameter("Text", OleDbType.VarWChar, text),
                new OleDatabaseCommandParameter("Created", OleDbType.Date, DateTime.Now)
            };
            // Text is put in brackets because TEXT is also an SQL type name; transaction is passed
            // on as given.
            ExecuteDBNonQuery("INSERT INTO Logging (EventID, Version, Company, [Text], Created) VALUES ([EventID:], [Version:], [Company:], [Text:], [Created:])", parameters, transaction);
        }

        /// <summary>
        /// The login roles of the licensee on a PostgreSQL server (column Username); empty on other systems.
        /// </summary>
        public DataTable GetUserTable() => Locator.Resolve<DatabaseRepository>().GetUserTable();

        /// <param name="userName">The name without the licensee prefix.</param>
        public void CreateUser(string userName, string password) => Locator.Resolve<DatabaseRepository>().CreateUser(userName, password);

        /// <summary>
        /// Both this and DeleteUser forward to DatabaseRepository; DeleteUser returns its bool
        /// unchanged.
        /// </summary>
        public void ChangeUserPassword(string userName, string password) => Locator.Resolve<DatabaseRepository>().ChangeUserPassword(userName, password);

        public bool DeleteUser(string userName) => Locator.Resolve<DatabaseRepository>().DeleteUser(userName);

        #endregion

        #region Luminaires, lamps, files

        public DataTable GetLuminaireTable(bool forceRefresh) => Locator.Resolve<ArticleRepository>().GetLuminaireTable(forceRefresh);

        /// <summary>
        /// languageId defaults to 0 when omitted.
        /// </summary>
        public Article GetLuminaireUsingFileCache(int articleNodeId, int languageId = 0) => Locator.Resolve<ArticleRepository>().GetLuminaireUsingFileCache(articleNodeId, languageId);

        /// <param name="forceRefresh">True writes the luminaire as a new node, false updates its node.</param>
        public int SaveSimpleLuminaire(Article luminaire, bool forceRefresh) => Locator.Resolve<ArticleRepository>().SaveSimpleLuminaire(luminaire, forceRefresh);

        public LoggingEvent SetMissingArticleUpdateGuids() => Locator.Resolve<ArticleRepository>().SetMissingArticleUpdateGuids();

        public DataTable GetLampList(int languageId, bool transaction, bool includeFakeLamps) => Locator.Resolve<LampRepository>().GetLampList(languageId, transaction, includeFakeLamps);

        /// <summary>
        /// Adds a fixed false as the repository's last argument.
        /// </summary>
        public List<LanguageDependentInformation> GetLampTypeList(int languageId) => Locator.Resolve<LampRepository>().GetLampTypeList(languageId, false);

        public LampGeometry GetLampUsingFileCache(int lampNodeId, int languageId = 0, bool transaction = false) => Locator.Resolve<LampRepository>().GetLampUsingFileCache(lampNodeId, languageId, transaction);

        /// <param name="newNode">True writes the lamp as a new node, false updates its node.</param>
        public int SaveLamp(LampGeometry lamp, bool newNode) => Locator.Resolve<LampRepository>().SaveLamp(lamp, newNode);

        public bool DeleteLamp(int lampNodeId, bool removeTrace, bool forceRefresh) => Locator.Resolve<LampRepository>().DeleteLamp(lampNodeId, removeTrace, forceRefresh);

        public int SaveGeometryCombiOptional(GeometryCombiOptional geometryCombiOptional, bool transaction) => Locator.Resolve<GeometryRepository>().SaveGeometryCombiOptional(geometryCombiOptional, transaction);

        public List<Item> GetLDCItems(bool returnWithInactive) => Locator.Resolve<FileRepository>().GetLDCItems(returnWithInactive);

        public File GetFile(int fileNodeId, bool usingCache, bool transaction) => Locator.Resolve<FileRepository>().GetFile(fileNodeId, usingCache, transaction);

        public byte[] GetFileContentUsingFileCache(int fileContentId, bool transaction) => Locator.Resolve<FileRepository>().GetFileContentUsingFileCache(fileContentId, transaction);

        public int SaveFile(File file, bool transaction) => Locator.Resolve<FileRepository>().SaveFile(file, transaction);

        public int SaveFileWithoutNode(File file, bool update, bool transaction) => Locator.Resolve<FileRepository>().SaveFileWithoutNode(file, update, transaction);

        #endregion

        #region Design categories, mountings

        /// <summary>
        /// Fills in 0 and false as the repository's further arguments; only the node id comes from
        /// the caller.
        /// </summary>
        public List<DesignCategory> GetDesignCategoryList(int nodeId) => Locator.Resolve<DesignCategoryRepository>().GetDesignCategoryList(nodeId, 0, false);

        public List<DesignCategory> GetSearchCriteriaList(int languageId, int searchCriteriaId) => Locator.Resolve<DesignCategoryRepository>().GetSearchCriteriaList(languageId, searchCriteriaId, false);

        /// <summary>
        /// Returns the repository's bool and hands its out category straight through.
        /// </summary>
        public bool GetSearchCriterion(string criterionName, string criterionValue, int languageId, bool transaction, out DesignCategory category)
        {
            return Locator.Resolve<DesignCategoryRepository>().GetSearchCriterion(criterionName, criterionValue, languageId, transaction, out category);
        }

        /// <summary>
        /// Uses the fixed arguments 0 and false.
        /// </summary>
        public List<Item> GetMountingTypeList() => Locator.Resolve<MountingRepository>().GetMountingTypeList(0, false);

        /// <summary>
        /// The texts of one of the predefined mounting types.
        /// </summary>
        public LanguageDependentInformation GetMountingTypeLanguageDependentInfo(int mountingTypeId) => Locator.Resolve<MountingRepository>().GetMountingTypeLanguageDependentInfo(mountingTypeId, 1, 0, false);

        public string GetMountingTypeName(int mountingType, int dialDefined, int languageId, bool transaction) => Locator.Resolve<MountingRepository>().GetMountingTypeName(mountingType, dialDefined, languageId, transaction);

        #endregion

        #region Regions, countries

        /// <summary>
        /// ToList copies the repository's enumeration, so each call gives a new list that the
        /// caller may change.
        /// </summary>
        public List<Region> GetAllRegions(bool transaction) => Locator.Resolve<RegionRepository>().GetAll(transaction).ToList();

        public List<Region> GetTemplateRegions(bool transaction = false) => Locator.Resolve<RegionRepository>().GetTemplates(transaction).ToList();

        /// <summary>
        /// Returns the int from RegionRepository.Upsert; transaction defaults to false.
        /// </summary>
        public int SaveRegion(Region region, bool transaction = false) => Locator.Resolve<RegionRepository>().Upsert(region, transaction);

        public List<Country> GetAllCountries(bool transaction) => Locator.Resolve<CountryRepository>().GetAll(transaction).ToList();

        public int SaveCountry(Country country, bool transaction) => Locator.Resolve<CountryRepository>().Upsert(country, transaction);

        /// <summary>
        /// Gives the project the regions that the database defines: each region definition is
        /// saved again as a project region.
        /// </summary>
        public void CopyRegionsFromTemplate(bool transaction)
        {
            var regionRepository = Locator.Resolve<RegionRepository>();
            // For each region definition under TopNode.Pool, the region is loaded, changed in
            // memory and passed to Insert; the definition itself is only read here.
            foreach (var node in StructureRepository.GetSubNodes(TopNode.Pool, NodeTypes.RegionDefinition, transaction))
            {
                var region = regionRepository.GetById(node.Id, transaction);
                // The object read from the definition is changed in place: a definition with ID 12
                // goes to Insert with ID −1 and NodeType RegionProject.
                region.ID = -1;
                region.NodeType = (int)NodeTypes.RegionProject;
                regionRepository.Insert(region, transaction);
            }
        }

        #endregion

        #region Groups

        /// <param name="newGroup">True writes the group as a new node, false updates its node.</param>
        public int SaveGroup(Group group, bool newGroup) => Locator.Resolve<GroupRepository>().SaveGroup(group, newGroup);

        /// <summary>
        /// Adds a fixed false as the last argument.
        /// </summary>
        public List<Group> GetGroupList(int groupSubTypeId, int languageId) => Locator.Resolve<GroupRepository>().GetGroupList(groupSubTypeId, languageId, false);

        #endregion

        #region Accessories, modifications, manufacturer

        public int SaveAccessory(Accessory accessory, bool transaction) => Locator.Resolve<AccessoryRepository>().SaveAccessory(accessory, transaction);

        public DataTable GetAccessoryList(int languageId) => Locator.Resolve<AccessoryRepository>().GetAccessoryList(languageId, false);

        /// <summary>
        /// accessoryIds and the order flag go through unchanged; the returned int is the
        /// repository's.
        /// </summary>
        public int SaveAccessoryCombination(List<int> accessoryIds, bool accessoryOrderMatters, bool transaction) => Locator.Resolve<AccessoryRepository>().SaveAccessoryCombination(accessoryIds, accessoryOrderMatters, transaction);

        /// <summary>
        /// Offers an accessory combination with a luminaire.
        /// </summary>
        public bool SaveLuminaireAccessoryCombination(int articleNodeId, int combinationId, bool transaction) => Locator.Resolve<AccessoryRepository>().SaveLuminaireAccessoryCombiModification(articleNodeId, combinationId, transaction);

        public Accessory GetAccessory(int accessoryNodeId, bool transaction) => Locator.Resolve<AccessoryRepository>().GetAccessory(accessoryNodeId, transaction);

        public List<int> GetAccessoriesFromCombination(int combinationId, bool transaction) => Locator.Resolve<AccessoryRepository>().GetAccessoriesFromCombination(combinationId, transaction);

        /// <summary>
        /// Returns the repository's IEnumerable without ToList, unlike the region and country lists
        /// above.
        /// </summary>
        public IEnumerable<int> GetAccessoryCombinationsFromSelectedLuminaire(int articleNodeId, bool transaction) => Locator.Resolve<AccessoryRepository>().GetAccessoryCombinationsFromSelectedLuminaire(articleNodeId, transaction);

        public Modification GetModification(int modificationNodeId, bool transaction) => Locator.Resolve<AccessoryRepository>().GetModification(modificationNodeId, transaction);

        public int SaveModification(Modification modification, bool transaction) => Locator.Resolve<AccessoryRepository>().SaveModification(modification, transaction);

        public ModificationCombi GetModificationCombi(int modificationNodeId, bool transaction) => Locator.Resolve<AccessoryRepository>().GetModificationCombi(modificationNodeId, transaction);

        /// <summary>
        /// The modification node of a luminaire for one accessory combination, or −1.
        /// </summary>
        public int GetModificationNodeId(int articleNodeId, int combinationId, bool transaction) => Locator.Resolve<AccessoryRepository>().GetModificationNodeIdForLuminaire(articleNodeId, combinationId, transaction);

        /// <summary>
        /// Also returned as the repository's IEnumerable, not copied into a list.
        /// </summary>
        public IEnumerable<ManufacturerInfo> GetManufacturerInfoList(bool transaction) => Locator.Resolve<ManufacturerInfoRepository>().GetManufacturerInfoList(transaction);

        #endregion
    }
}
