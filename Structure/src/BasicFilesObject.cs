/*
 * Abstract base that adds a file list to BasicObject. Files returns and replaces m_Files directly,
 * and each subclass starts with an empty list.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    /// <summary>
    /// Super-class of the nodes that hold files.
    /// </summary>
    [Serializable]
    public abstract class BasicFilesObject : BasicObject
    {
        protected List< File> m_Files = new List< File>();
        protected List< File> m_Files2 = new List< File>();

        protected BasicFilesObject()
        {
        }

        public List< File> Files { get => m_Files; set => m_Files = value; }
    }
}
