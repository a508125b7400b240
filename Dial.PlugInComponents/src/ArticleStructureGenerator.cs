/*
 * Builds an in-memory object graph of articles and their parts by reading a search table file as
 * an observable stream of rows. ReadArticles first replaces every collection with a fresh empty
 * one, then subscribes a row handler: ReadSearchRow for luminaire data, or ReadSearchRowLamps for
 * lamp data. Each row is handed to a static factory that fills the shared dictionaries and links
 * objects to their article or lamp. When the stream completes, DataTimestamp is set and
 * StructureCreated fires; a stream error is logged and passed to OnError instead.
 */
using System;
using System.Collections.Concurrent;
using Dial.Catalogues.SearchTableRx;
using Dial.Infrastructure.Logging;
using Dial.Infrastructure.Logging.Impl;
using Dial.PlugInComponents.Factories;
using Dial.PlugInComponents.Model;

namespace Dial.PlugInComponents
{
    public class ArticleStructureGenerator : IArticleStructureGenerator
    {
        #region fields

        /// <summary>
        /// Path given to a new reader on each ReadArticles call; it is fixed for the lifetime of
        /// the generator.
        /// </summary>
        private readonly string _stFilePath;

        /// <summary>
        /// These collections and the two info objects stay null until the first ReadArticles call,
        /// and each call replaces them with new instances, so references taken earlier keep
        /// pointing at the previous data.
        /// </summary>
        private ConcurrentDictionary<int, Article> _articles;
        private ConcurrentDictionary<string, Group> _groups;
        private ConcurrentDictionary<int, Equipment> _equipments;
        private ConcurrentDictionary<int, Lamp> _lamps;
        private ConcurrentDictionary<int, Region> _regions;
        private ConcurrentDictionary<int, Leo> _leos;
        private ConcurrentDictionary<int, Accessory> _accessories;
        private ConcurrentDictionary<int, AccessoryCombi> _accessoryCombis;
        private ConcurrentDictionary<int, Module> _modules;
        private ConcurrentDictionary<int, Channel> _channels;
        private Database _database;
        private ManufacturerInfos _manufacturerInfos;
        /// <summary>
        /// Local time at which the last read completed, not a value taken from the file; it keeps
        /// DateTime's default until a read finishes.
        /// </summary>
        private DateTime _dataTimestamp;

        private readonly ILogger _logger;

        public ConcurrentDictionary<int, Article> Articles
        {
            get => _articles;
        }

        public ConcurrentDictionary<string, Group> Groups
        {
            get => _groups;
        }

        public ConcurrentDictionary<int, Equipment> Equipments
        {
            get => _equipments;
        }

        public ConcurrentDictionary<int, Lamp> Lamps
        {
            get => _lamps;
        }

        public ConcurrentDictionary<int, Region> Regions
        {
            get => _regions;
        }

        public ConcurrentDictionary<int, Leo> Leos
        {
            get => _leos;
        }

        public ConcurrentDictionary<int, Accessory> Accessories
        {
            get => _accessories;
        }

        public ConcurrentDictionary<int, AccessoryCombi> AccessoryCombis
        {
            get => _accessoryCombis;
        }

        public ConcurrentDictionary<int, Module> Modules
        {
            get => _modules;
        }

        public ConcurrentDictionary<int, Channel> Channels
        {
            get => _channels;
        }

        public Database Database
        {
            get => _database;
        }

        public ManufacturerInfos ManufacturerInfos
        {
            get => _manufacturerInfos;
        }

        public DateTime DataTimestamp
        {
            get => _dataTimestamp;
        }

        #endregion fields
        
        #region constructor
        
        /// <summary>
        /// Only stores the path and creates the logger; no file is read until ReadArticles is
        /// called.
        /// </summary>
        public ArticleStructureGenerator(string stFilePath)
        {
            _stFilePath = stFilePath;

            var asyncLoggerTextFactory = new AsyncLoggerTextFactory(@"ArticleStructureGenerator.txt");
            _logger = asyncLoggerTextFactory.Create("ArticleStructureGeneratorLogger");
        }
        
        #endregion constructor

        #region SearchTable-logic

        /// <summary>
        /// Results should be taken from the properties after StructureCreated fires, and a failure
        /// arrives through OnError instead. The flag selects both how the reader parses the file
        /// and which row handler is used.
        /// </summary>
        public void ReadArticles(bool isLampSearchTable = false)
        {
            // Resetting here makes a second call start from empty collections instead of merging
            // into the previous result.
            InitCollections();

            var searchTableReader = new SearchTableXmlReader(_stFilePath); 
            var searchTableObservable = searchTableReader.ReadXmlAsync(isLampSearchTable);

            if (isLampSearchTable)
            {
                searchTableObservable.Subscribe((Action<SearchRow>) ReadSearchRowLamps,
                    ex =>
                    {
                        _logger.Error(ex, "The lamp data seems to be invalid.");

                        InvokeOnError(ex);
                    },
                    Done);
            }
            else
            {
                searchTableObservable.Subscribe(ReadSearchRow,
                    ex =>
                    {
                        _logger.Error(ex, "The luminaire data seems to be invalid.");

                        InvokeOnError(ex);
                    },
                    Done);
            }
        }

        /// <summary>
        /// Completion handler: the timestamp is set before StructureCreated fires, so subscribers
        /// already see the new DataTimestamp.
        /// </summary>
        private void Done()
        {
            _dataTimestamp = DateTime.Now;
            InvokeStructureCretad();
        }

        /// <summary>
        /// Raised only when the row stream completes; a stream that ends in an error raises OnError
        /// instead.
        /// </summary>
        public event Action StructureCreated;

        private void InvokeStructureCretad()
        {
            StructureCreated?.Invoke();
        }

        /// <summary>
        /// Raised with the exception that ended the read, after it has been written to the log.
        /// </summary>
        public event Action<Exception> OnError;

        private void InvokeOnError(Exception exception)
        {
            OnError?.Invoke(exception);
        }

        /// <summary>
        /// Routes one luminaire row by its product part. Database and manufacturer rows fill the
        /// shared info objects and return before the article lookup, so they never add an entry to
        /// Articles. Every other row first gets the article for its ArticleNodeId; parts not listed
        /// in the switch only ensure that the article exists.
        /// </summary>
        private void ReadSearchRow(SearchRow searchRow)
        {
            //Datenbank
            if (searchRow.ProductPart == SearchTableWorksEnums.ProductParts.DatabaseInfo)
            {
                DatabaseFactory.ReadDatabase(_database, searchRow);
                return;
            }

            //Hersteller
            if (searchRow.ProductPart == SearchTableWorksEnums.ProductParts.Manufacturer)
            {
                ManufacturerInfoFactory.ReadManufacturerInfo(_manufacturerInfos, searchRow);
                return;
            }

            var article = ArticleFactory.GetOrCreateArticle(_articles, searchRow.ArticleNodeId, _database);

            // Any product part whose enum name contains "Group" goes to the group factory, so
            // group-like parts never reach the switch below.
            if (searchRow.ProductPart.ToString().Contains("Group"))
            {
                GroupFactory.ReadGroupElement(_groups, article, searchRow, _database);
            }
            else
            {
                switch (searchRow.ProductPart)
                {
                    case SearchTableWorksEnums.ProductParts.Article:
                        ArticleFactory.ReadArticle(article, searchRow);
                        break;

                    case SearchTableWorksEnums.ProductParts.Equipment:
                        EquipmentFactory.ReadEquipment(_equipments, _lamps, _modules, article, searchRow);
                        break;

                    case SearchTableWorksEnums.ProductParts.Lamp:
                        LampFactory.ReadLamps(_lamps, article, searchRow);
                        break;

                    case SearchTableWorksEnums.ProductParts.Region:
                        RegionFactory.ReadRegion(_regions, article, searchRow);
                        break;

                    case SearchTableWorksEnums.ProductParts.Leo:
                        LeoFactory.ReadLeo(_leos, article, searchRow);
                        break;

                    case SearchTableWorksEnums.ProductParts.Accessory:
                        AccessoryFactory.ReadAccessory(_accessories, _accessoryCombis, article, searchRow);
                        break;

                    case SearchTableWorksEnums.ProductParts.AccessoryCombi:
                        AccessoryCombiFactory.ReadAccessoryCombi(_accessoryCombis, _leos, article, searchRow);
                        break;

                    case SearchTableWorksEnums.ProductParts.Module:
                        ModuleFactory.ReadModule(_modules, _channels, article, searchRow);
                        break;

                    case SearchTableWorksEnums.ProductParts.Channel:
                        ChannelFactory.ReadChannel(_channels, _lamps, article, searchRow);
                        break;
                }
            }
        }

        /// <summary>
        /// Lamp-mode row handler: rows are keyed into Lamps by ArticleNodeId and no Article objects
        /// are created. Rows that are neither group rows nor Lamp rows are ignored, and no
        /// DatabaseInfo row is read in this mode, so DatabaseFactory never fills the Database
        /// passed to the group factory.
        /// </summary>
        private void ReadSearchRowLamps(SearchRow searchRow)
        {
            var lamp = LampFactory.GetOrCreateLamp(_lamps, searchRow.ArticleNodeId);

            if (searchRow.ProductPart.ToString().Contains("Group"))
            {
                GroupFactory.ReadGroupElement(_groups, lamp, searchRow, _database);
            }
            else
            {
                if (searchRow.ProductPart == SearchTableWorksEnums.ProductParts.Lamp)
                    LampFactory.ReadLamps(lamp, searchRow);
            }
        }

        #endregion SearchTable-logic

        #region helperMethods

        /// <summary>
        /// Creates all collections together, so after each reset they belong to the same read.
        /// </summary>
        private void InitCollections()
        {
            _articles = new ConcurrentDictionary<int, Article>();
            _groups = new ConcurrentDictionary<string, Group>();
            _equipments = new ConcurrentDictionary<int, Equipment>();
            _lamps = new ConcurrentDictionary<int, Lamp>();
            _regions = new ConcurrentDictionary<int, Region>();
            _leos = new ConcurrentDictionary<int, Leo>();
            _accessories = new ConcurrentDictionary<int, Accessory>();
            _accessoryCombis = new ConcurrentDictionary<int, AccessoryCombi>();
            _modules = new ConcurrentDictionary<int, Module>();
            _channels = new ConcurrentDictionary<int, Channel>();

            _database = new Database();
            _manufacturerInfos = new ManufacturerInfos();
        }

        #endregion helperMethods
    }
}
