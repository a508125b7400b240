/*
 * Holds one shared, thread-safe map from integer keys to actions.
 */
using System;
using System.Collections.Concurrent;

namespace Structure.ULDAccessories
{
    public static class LazyULDAccessories
    {
        public static readonly ConcurrentDictionary<int, Action> CallBacks = new();
    }
}
