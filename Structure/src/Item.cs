namespace Structure
{
    /// <summary>
    /// A list entry: a key, its display text and optional caller data.
    /// </summary>
    public class Item
    {
        public Item(int key, string value)
            : this(key, value, null)
        {
        }

        public Item(int key, string value, object tag)
        {
            Key = key;
            Value = value;
            Tag = tag;
        }

        public int Key { get; }

        public string Value { get; }

        /// <summary>
        /// E.g. a file content id, a DIALux mounting type, an int array or a status.
        /// </summary>
        public object Tag { get; }
    }
}
