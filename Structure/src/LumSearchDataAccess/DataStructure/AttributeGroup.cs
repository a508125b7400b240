using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
    /// <summary>
    /// A LUMsearch attribute group (LS_AttributeGroup row) with its texts and attributes.
    /// </summary>
    public class AttributeGroup
    {
        public int Id { get; set; }

        public string ReplicationId { get; set; }

        public string GroupDisplayName { get; set; }

        /// <summary>
        /// Display names as pairs of language id and text.
        /// </summary>
        public List<KeyValuePair<int, string>> Translations { get; set; } = new List<KeyValuePair<int, string>>();

        public List<ArticleAttribute> Attributes { get; set; } = new List<ArticleAttribute>();
    }

    /// <summary>
    /// A named set of attribute values (LS_AttributeTemplate) that can be assigned to articles.
    /// </summary>
    public class AttributeTemplate
    {
        public AttributeTemplate(int id)
        {
            Id = id;
        }

        public int Id { get; }

        public string Name { get; set; }

        /// <summary>
        /// True when loaded from or written to the database.
        /// </summary>
        public bool Saved { get; set; }

        public List<ArticleAttribute> Attributes { get; set; } = new List<ArticleAttribute>();
    }

    /// <summary>
    /// State of an attribute value; stored as its number in the DataState columns.
    /// </summary>
    public enum DataState
    {
        Unchanged,
        Empty,
        ConfirmedChange,
        MultipleValues
    }

    /// <summary>
    /// Kind of an attribute value; stored as its number in LS_Attribute.AttributeType.
    /// </summary>
    public enum AttributeType
    {
        Tagged,
        Numeric,
        MultipleNumeric,
        Range,
        String
    }
}
