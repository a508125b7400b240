/*
 * Builds Module objects from search-table rows. Modules are keyed by ParentId in a shared
 * dictionary, each is added once to the article, and the row is then applied through ReadValue.
 * Channels are kept in a second dictionary shared across modules, so a channel referenced by
 * several modules is one instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dial.Catalogues.SearchTableRx;
using Dial.PlugInComponents.Model;
using Optional.Unsafe;
using SearchTableWorksEnums;

namespace Dial.PlugInComponents.Factories;

public static class ModuleFactory
{
    public static void ReadModule(ConcurrentDictionary<int, Module> modules, ConcurrentDictionary<int, Channel> channels,
        Article article,
        SearchRow searchRow)
    {
        // Unlike a lamp, a module gets no back-reference to the article.
        var module = modules.GetOrAdd(searchRow.ParentId, id => new Module
        {
            NodeId = id,
            Channels = new List<Channel>()
        });

        if (!article.Modules.Contains(module))
        {
            article.Modules.Add(module);
        }

        ReadValue(searchRow, module, channels);
    }

    private static void ReadValue(SearchRow searchRow, Module module, ConcurrentDictionary<int, Channel> channels)
    {
        switch (searchRow.Category)
        {
            case SearchCategories.CAT_NAME:
                module.Name = searchRow.Value.ValueOrDefault();
                break;
            case SearchCategories.CAT_TYPE_LAMP:
                module.TotalLoad = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CAT_ASSORTED:
                module.Ldc = searchRow.NodeId.ValueOrDefault();
                break;
            case SearchCategories.CatSizeX:
                module.SizeX = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CatSizeY:
                module.SizeY = searchRow.Numeric.ValueOrDefault();
                break;
            case SearchCategories.CAT_CHANNEL_SHAPE:
                module.Shape = System.Convert.ToInt32(searchRow.Numeric.ValueOrDefault());
                break;
            case SearchCategories.CatReference:
                // A reference row points at a channel by its NodeId, and the channel is created
                // with only NodeId set if it is absent. Each such row appends the channel to this
                // module's list, with no duplicate check.
                var channel = channels.GetOrAdd(searchRow.NodeId.ValueOrDefault(), id => new Channel { NodeId = id });

                module.Channels.Add(channel);
                break;
        }
    }
}
