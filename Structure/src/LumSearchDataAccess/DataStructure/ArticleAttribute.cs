using System;
using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
    /// <summary>
    /// A LUMsearch attribute (LS_Attribute row) with its texts and, for an article or template, its
    /// value in Data.
    /// </summary>
    public class ArticleAttribute
    {
        public ArticleAttribute()
        {
        }

        /// <summary>
        /// Copies all values of attribute.
        /// </summary>
        protected ArticleAttribute(ArticleAttribute attribute)
        {
            Id = attribute.Id;
            ReplicationId = attribute.ReplicationId;
            LocalizedDisplayName = attribute.LocalizedDisplayName;
            Type = attribute.Type;
            Translations = attribute.Translations;
            DataState = attribute.DataState;
            Data = attribute.Data;
            DataMiningKeywords = attribute.DataMiningKeywords;
            Details = attribute.Details;
            IsDataMined = attribute.IsDataMined;
            DataMinerVersion = attribute.DataMinerVersion;
        }

        public int Id { get; set; }

        public string ReplicationId { get; set; }

        public string LocalizedDisplayName { get; set; }

        public AttributeType Type { get; set; }

        /// <summary>
        /// Display names as pairs of language id and text.
        /// </summary>
        public List<KeyValuePair<int, string>> Translations { get; set; } = new List<KeyValuePair<int, string>>();

        public DataState DataState { get; set; }

        /// <summary>
        /// The value: bool (Tagged), double (Numeric), List&lt;double&gt; (MultipleNumeric),
        /// RangeValue (Range) or string (String); null or 0 when there is none.
        /// </summary>
        public object Data { get; set; }

        public string DataMiningKeywords { get; set; }

        /// <summary>
        /// Child attributes, stored with this attribute as parent.
        /// </summary>
        public List<ArticleAttribute> Details { get; set; } = new List<ArticleAttribute>();

        public bool IsDataMined { get; set; }

        public int DataMinerVersion { get; set; }
    }

    /// <summary>
    /// A Tagged attribute: Data is true when the article is tagged.
    /// </summary>
    public class TaggedAttributeData : ArticleAttribute
    {
        public TaggedAttributeData(ArticleAttribute attribute)
            : base(attribute)
        {
        }

        public bool IsTagged => Data != null && Convert.ToBoolean(Data);
    }

    /// <summary>
    /// A Numeric attribute.
    /// </summary>
    public class NumericAttributeData : ArticleAttribute
    {
        public NumericAttributeData(ArticleAttribute attribute)
            : base(attribute)
        {
        }

        public double Value => Data == null ? 0 : Convert.ToDouble(Data);
    }

    /// <summary>
    /// A MultipleNumeric attribute: a list of discrete values.
    /// </summary>
    public class MultipleDiscreteNumericAttributeData : ArticleAttribute
    {
        public MultipleDiscreteNumericAttributeData(ArticleAttribute attribute)
            : base(attribute)
        {
        }

        public List<double> Values => Data as List<double> ?? new List<double>();
    }

    /// <summary>
    /// A Range attribute.
    /// </summary>
    public class NumericRangeAttributeData : ArticleAttribute
    {
        public NumericRangeAttributeData(ArticleAttribute attribute)
            : base(attribute)
        {
        }

        /// <summary>
        /// The range; 0 to 0 when there is none.
        /// </summary>
        public RangeValue Value => Data is RangeValue range ? range : default;
    }

    /// <summary>
    /// A String attribute.
    /// </summary>
    public class TextualAttributeData : ArticleAttribute
    {
        public TextualAttributeData(ArticleAttribute attribute)
            : base(attribute)
        {
        }

        public string Value => Data as string;
    }

    /// <summary>
    /// A numeric range (MinValue, MaxValue columns).
    /// </summary>
    public struct RangeValue
    {
        public double Min { get; set; }

        public double Max { get; set; }
    }
}
