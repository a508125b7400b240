using System;
using System.Collections.Generic;
using System.Threading;

namespace Structure;

/// <summary>
/// Provides a class for managing content (files) cache based on hash value
/// </summary>
[Serializable]
public class ContentCache
{
    private readonly Dictionary<string, FileContentItem> m_Contents = new();

    private readonly List<string> m_DeletionOrder = new();

    // Indicates how many bytes the cache is allowed to allocate
    // If limit is smaller than 0 the cache size is not limited
    private long m_Limit = -1;

    public long Limit
    {
        get => m_Limit;
        set
        {
            m_Limit = value;
            if (m_Limit > 0 && m_Limit < CurrentSize)
            {
                //Clear the cache if new limit is smaller than current cache size
                while (CurrentSize > Limit)
                {
                    RemoveLeastUsedItem();
                }
            }
        }
    }

    // Represents the actual size of all cache items
    public long CurrentSize { get; private set; }

    /// <summary>
    /// Removes all cache items
    /// </summary>
    public void Clear()
    {
        using var lockObject = _lockObject.EnterScope();
        m_Contents.Clear();
        m_DeletionOrder.Clear();
        CurrentSize = 0;
    }

    /// <summary>
    /// Add a new content item to the cache
    /// </summary>
    /// <param name="checkSum">Checksum / Hash of the content</param>
    /// <param name="content">Content as byte array</param>
    /// <returns>False if the cache limit is too small and the item wasn't added, true in any other case</returns>
    public bool Add(string checkSum, byte[] content)
    {
        var item = new FileContentItem {Content = content};

        if (Limit > 0 && item.ContentSize > Limit)
        {
            return false;
        }

        if (Limit > 0 && CurrentSize + item.ContentSize > Limit)
        {
            //Clear the least used content to have enough space for the new content
            while (CurrentSize + item.ContentSize > Limit)
            {
                RemoveLeastUsedItem();
            }
        }

        using var lockObject = _lockObject.EnterScope();
        if (m_Contents.TryAdd(checkSum, item))
        {
            CurrentSize += item.ContentSize;
        }

        m_DeletionOrder.Remove(checkSum);
        m_DeletionOrder.Add(checkSum);

        return true;
    }

    /// <summary>
    /// Removed the cache item with the oldest last access time
    /// </summary>
    private void RemoveLeastUsedItem()
    {
        string first = null;
        using (_lockObject.EnterScope())
        {
            if (m_DeletionOrder.Count > 0)
            {
                first = m_DeletionOrder[0];
                m_DeletionOrder.RemoveAt(0);
            }
        }

        if (!string.IsNullOrEmpty(first))
        {
            Remove(first);
        }
    }

    public void Remove(string key)
    {
        using var lockObject = _lockObject.EnterScope();
        if (m_Contents.ContainsKey(key))
        {
            CurrentSize -= m_Contents[key].ContentSize;
            m_Contents.Remove(key);
        }

        m_DeletionOrder.Remove(key);
    }

    /// <summary>
    /// Returns the cache item with the given checksum.
    /// Updates the last access date time.
    /// </summary>
    /// <param name="checkSum">The checksum / hash</param>
    /// <returns>Content</returns>
    public byte[] GetItem(string checkSum)
    {
        using var lockObject = _lockObject.EnterScope();
        if (m_Contents.TryGetValue(checkSum, out var item))
        {
            item.LastAccess = DateTime.UtcNow;
        }

        // Update order
        // An item can only exist once in the list
        m_DeletionOrder.Remove(checkSum);
        m_DeletionOrder.Add(checkSum);
        return m_Contents[checkSum].Content;
    }

    public bool ContainsKey(string key)
    {
        using var lockObject = _lockObject.EnterScope();
        return m_Contents.ContainsKey(key);
    }

    // Represent a content item within the cache
    [Serializable]
    private class FileContentItem
    {
        public long ContentSize => m_Content.Length;

        // Content as byte array
        public byte[] Content { get => m_Content; set => m_Content = value; }

        // Added / Cache create date time
        public DateTime Added { get => m_Added; set => m_Added = value; }

        // Last access who get or updated the content
        public DateTime LastAccess { get => m_LastAccess; set => m_LastAccess = value; }

        private byte[] m_Content;
        private DateTime m_Added = DateTime.UtcNow;
        private DateTime m_LastAccess = DateTime.UtcNow;
    }

    private Lock _lockObject = new();
}
