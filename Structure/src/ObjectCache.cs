/*
 * Keeps string-keyed objects in memory up to an optional item limit and evicts them by one of four
 * strategies: LRU, LFU, FIFO or Random. Entries live in _contents. _deletionOrder lists keys from
 * least to most recently used, and _keys lists them in insertion order. Both lists are kept only
 * while the strategy is not LFU, which works from each entry's AccessCount instead. Switching into
 * LFU clears both lists, and switching out of it rebuilds them from the entries' timestamps. The
 * int-key overloads turn the key into a string and call the string versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Structure;

public class ObjectCache {
    private readonly Dictionary<string, CacheObjectItem> _contents = new();
    private readonly List<string> _deletionOrder = new();

    private readonly List<string> _keys = new();
    private CacheStrategy _cacheStrategy = CacheStrategy.LRU;
    /// <summary>
    /// Zero or a negative value means no limit; Add and the Limit setter only evict while the limit
    /// is positive.
    /// </summary>
    private long _limit = -1;
    /// <summary>
    /// Guards the dictionary and both key lists. Eviction takes and releases the lock once per step
    /// rather than holding it across a whole Add.
    /// </summary>
    private readonly Lock _lockObject = new();

    public CacheStrategy CacheStrategy {
        get => _cacheStrategy;
        set {
            if (value == _cacheStrategy) return;
            // Switching among LRU, FIFO and Random keeps the lists as they are, because all three
            // maintain them the same way.
            if (value == CacheStrategy.LFU) {
                using (_lockObject.EnterScope()) {
                    _deletionOrder.Clear();
                    _keys.Clear();
                }
            } else if (_cacheStrategy == CacheStrategy.LFU) {
                using (_lockObject.EnterScope()) {
                    _deletionOrder.Clear();
                    // Sorting by LastAccess ascending puts the least recently used key first,
                    // which matches how reads append keys at the end. Sorting by Added ascending
                    // restores insertion order for FIFO.
                    _deletionOrder.AddRange(
                        from k in _contents.OrderBy(k1 => k1.Value.LastAccess)
                        select k.Key);
                    _keys.Clear();
                    _keys.AddRange(
                        from k in _contents.OrderBy(k1 => k1.Value.Added)
                        select k.Key);
                }
            }

            _cacheStrategy = value;
        }
    }
    public long Limit {
        get => _limit;
        set {
            _limit = value;

            // Returns early when the limit is disabled or already at or above the count.
            // Otherwise, under LFU, never-read entries go first, and the loop then evicts until
            // the count fits. For example, lowering the limit to 30 with 50 items under LRU
            // removes the 20 least recently used entries, one per pass.
            if (_limit <= 0 || _limit >= _contents.Count) return;

            if (_contents.Count > Limit) RemoveUnusedKeys();

            while (_contents.Count > Limit) RemoveLeastUsedItem();
        }
    }
    public int ItemCount => _contents.Count;

    public void Clear() {
        using (_lockObject.EnterScope()) {
            _contents.Clear();
            _deletionOrder.Clear();
            _keys.Clear();
        }
    }

    public bool Add(string key, object content) {
        CacheObjectItem coi = new CacheObjectItem();
        using (_lockObject.EnterScope()) {
            if (_contents.ContainsKey(key))
                return false;
            coi.Content = content;
            coi.Key = key;

            // Returns false without adding when the count already exceeds the limit; a cache
            // exactly at the limit goes on to evict.
            if (Limit > 0 && _contents.Count > Limit) return false;
        }

        // Makes room for one more entry. Under LFU, never-read entries are dropped first; if the
        // cache is still full, the strategy's eviction runs once. For example, a limit of 100
        // under LFU with no unread entries removes the 10 least-read entries.
        if (Limit > 0) {
            if (_contents.Count + 1 > Limit) RemoveUnusedKeys();

            if (_contents.Count + 1 > Limit) RemoveLeastUsedItem();
        }

        using (_lockObject.EnterScope()) {
            _contents.Add(key, coi);
            // LFU keeps no key lists, so the entry is complete once it is in _contents.
            if (_cacheStrategy == CacheStrategy.LFU) return true;
            // Removing the key before adding it keeps it in the recency list only once, at the
            // most recent end.
            _deletionOrder.Remove(key);
            _deletionOrder.Add(key);
            _keys.Add(key);
            return true;
        }
    }

    public bool Add(int ikey, object content) {
        var key = ikey.ToString();

        return Add(key, content);
    }

    private void RemoveLeastUsedItem() {
        string delKey;

        // LRU evicts the front of _deletionOrder, the key that was added or read longest ago.
        if (_cacheStrategy == CacheStrategy.LRU) {
            delKey = null;
            using (_lockObject.EnterScope()) {
                if (_deletionOrder.Count > 0)
                    delKey = _deletionOrder[0];
            }
            if (!string.IsNullOrEmpty(delKey))
                Remove(delKey);
        }

        if (_cacheStrategy == CacheStrategy.LFU) {
            List<string> deleteMask = [];
            // Evicts a tenth of the limit at once when the limit is above 10, and one entry
            // otherwise. For example, a limit of 25 gives 2.5, cast to 2, and a limit of 5 gives
            // 1.
            var deleteStep = 1;
            if (Limit > 10) {
                var delta = Limit * 0.1;
                deleteStep = delta < 1 ? 1 : (int)delta;
            }

            using (_lockObject.EnterScope()) {
                // Keys are copied under the lock and removed afterwards, because the dictionary
                // must not change while OrderBy enumerates it.
                deleteMask.AddRange((from m in _contents.OrderBy(m => m.Value.AccessCount).Take(deleteStep)
                                     select m.Key));
            }
            foreach (var b in deleteMask)
                Remove(b);
        }

        // FIFO evicts the front of _keys, the oldest inserted key still present.
        if (_cacheStrategy == CacheStrategy.FIFO) {
            delKey = null;
            using (_lockObject.EnterScope()) {
                if (_keys.Count > 0)
                    delKey = _keys[0];
            }

            if (delKey != null)
                Remove(delKey);
        }

        if (_cacheStrategy == CacheStrategy.Random) {
            // The generator is seeded from the current millisecond, so evictions within the same
            // millisecond pick the same index.
            Random rnd = new Random(DateTime.Now.Millisecond);
            using (_lockObject.EnterScope()) {
                delKey = _keys[rnd.Next(_keys.Count)];
            }
            Remove(delKey);
        }
    }

    private void RemoveUnusedKeys() {
        // Only LFU drops entries that have never been read; every other strategy returns at once.
        if (_cacheStrategy != CacheStrategy.LFU) return;

        List<string> deleteMask = [];
        using (_lockObject.EnterScope()) {
            // Keys are collected first and removed afterwards, so _contents is not changed while
            // Where is enumerating it.
            deleteMask.AddRange((from m in _contents.Where(m => m.Value.AccessCount == 0)
                                 select m.Key));
        }

        foreach (var b in deleteMask)
            Remove(b);
    }

    public void Remove(string key) {
        // Removing an absent key changes nothing. Under LFU, the key lists are already empty and
        // are skipped.
        using (_lockObject.EnterScope()) {
            _contents.Remove(key);
            if (_cacheStrategy == CacheStrategy.LFU) return;
            _deletionOrder.Remove(key);
            _keys.Remove(key);
        }
    }

    public void Remove(int ikey) {
        var key = ikey.ToString();
        Remove(key);
    }

    /// <summary>
    /// A missing key throws KeyNotFoundException and leaves the LRU list as it was.
    /// </summary>
    public object GetItem(string key) {
        using (_lockObject.EnterScope()) {
            // LastAccess is stamped under every strategy, so a later switch out of LFU can rebuild
            // the recency order.
            if (_contents.ContainsKey(key))
                _contents[key].LastAccess = DateTime.UtcNow;
            // Moving the key to the end marks it as most recently used for LRU eviction.
            if (_cacheStrategy != CacheStrategy.LFU && _contents.ContainsKey(key)) {
                _deletionOrder.Remove(key);
                _deletionOrder.Add(key);
            }
            // AccessCount rises under every strategy, not only LFU.
            _contents[key].AccessCount++;
            return _contents[key].Content;
        }
    }

    public object GetItem(int ikey) {
        var key = ikey.ToString();
        return GetItem(key);
    }

    public bool TryGetItem(string key, out object returnValue) {
        returnValue = null;
        using (_lockObject.EnterScope()) {
            // Same bookkeeping as GetItem, but a missing key returns false and leaves returnValue
            // null instead of throwing.
            if (_contents.TryGetValue(key, out var toReturn)) {
                toReturn.LastAccess = DateTime.UtcNow;
                toReturn.AccessCount++;
                returnValue = toReturn.Content;
                if (_cacheStrategy == CacheStrategy.LFU) return true;
                _deletionOrder.Remove(key);
                _deletionOrder.Add(key);
                return true;
            }
        }
        return false;
    }

    public bool TryGetItem(int ikey, out object returnValue) {
        var key = ikey.ToString();

        return TryGetItem(key, out returnValue);
    }

    public bool ContainsKey(string key) {
        using (_lockObject.EnterScope()) {
            return _contents.ContainsKey(key);
        }
    }

    public bool ContainsKey(int ikey) {
        using (_lockObject.EnterScope()) {
            var key = ikey.ToString();

            return _contents.ContainsKey(key);
        }
    }

    /// <summary>
    /// Holds one cache entry. Added and LastAccess both start at the UTC time the entry is created,
    /// and the strategy switch sorts on them.
    /// </summary>
    [Serializable]
    private class CacheObjectItem {
        private long _mAccessCount;
        private object _mContent;
        private DateTime _mAdded = DateTime.UtcNow;
        private DateTime _mLastAccess = DateTime.UtcNow;
        public string Key;

        public object Content {
            get => _mContent;
            set => _mContent = value;
        }

        public DateTime Added {
            get => _mAdded;
            set => _mAdded = value;
        }

        public DateTime LastAccess {
            get => _mLastAccess;
            set => _mLastAccess = value;
        }

        public long AccessCount {
            get => _mAccessCount;
            set => _mAccessCount = value;
        }
    }
}
