/*
 * Describes a reader that turns catalogue data into tables of articles and related entities, with
 * groups keyed by string and the rest by int. It also exposes the database, manufacturer details
 * and a data timestamp, and reports through events when the structure is created or reading fails.
 */
using System.Collections.Concurrent;
using Dial.PlugInComponents.Model;

namespace Dial.PlugInComponents;

public interface IArticleStructureGenerator
{
    ConcurrentDictionary<int, Article> Articles { get; }
    ConcurrentDictionary<string, Group> Groups { get; }
    ConcurrentDictionary<int, Equipment> Equipments { get; }
    ConcurrentDictionary<int, Lamp> Lamps { get; }
    ConcurrentDictionary<int, Region> Regions { get; }
    ConcurrentDictionary<int, Leo> Leos { get; }

    ConcurrentDictionary<int, Accessory> Accessories { get; }
    ConcurrentDictionary<int, AccessoryCombi> AccessoryCombis { get; }
    ConcurrentDictionary<int, Module> Modules { get; }
    ConcurrentDictionary<int, Channel> Channels { get; }

    Database Database { get; }
    ManufacturerInfos ManufacturerInfos { get; }
    DateTime DataTimestamp { get; }

    /// <summary>
    /// Fills the tables. The flag selects lamp search-table input and is off by default.
    /// </summary>
    void ReadArticles(bool isLampSearchTable = false);

    event Action StructureCreated;

    /// <summary>
    /// Raised with the exception that stopped reading.
    /// </summary>
    event Action<Exception> OnError;
}
