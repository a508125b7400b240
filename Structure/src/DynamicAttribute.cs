using System;
using System.Collections.Generic;
using System.Linq;
using StructureEnums;

namespace Structure
{
    public class DynamicAttributeMasking
    {
        public int AttributeId { get; set; }

        public string RuleName { get; set; }

        public string MaskedName { get; set; }

        public bool IsHidden { get; set; }
    }

    public class DynamicAttributeCategory
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public DynamicAttributeSection Section { get; set; }

        public int SortNo { get; set; }

        public bool Flag { get; set; }
    }

    /// <summary>
    /// A per product attribute
    /// </summary>
    public class DynamicAttribute : BasicObject
    {
        private string _typeName;
        private int _typeNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicAttribute"/> class.
        /// </summary>
        public DynamicAttribute()
        {
            // The node subtype starts as Text, independent of the AttributeType property.
            NodeType = (int)StructureEnums.TreeStructureTypes.ObjectDynamicAttribute;
            NodeSubType = (int)DynamicAttributeType.Text;
            Maskings = new List<DynamicAttributeMasking>();
            // Assigning Name here creates the name LDI as a side effect, so every instance holds
            // one from the start.
            TypeName = Name = string.Empty;
            ProductPart = SearchCategory = string.Empty;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the type of the atrribute
        /// </summary>
        public DynamicAttributeType AttributeType { get; set; }

        /// <summary>
        /// Gets or sets the section of the attribute
        /// </summary>
        public DynamicAttributeSection Section { get; set; }

        /// <summary>
        /// Gets or sets the maskings of the attribute for a certain section.
        /// </summary>
        public IList<DynamicAttributeMasking> Maskings { get; set; }

        /// <summary>
        /// Gets or sets the parent category id of the attribute.
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// Gets or sets the index of the attribute to sort.
        /// </summary>
        public int SortIndex { get; set; }
        
        /// <summary>
        /// Represents the typeName
        /// </summary>
        public string TypeName
        {
            get { return _typeName; }
            set
            {
                // A name like "text12" sets TypeNumber to 12; a "text" prefix followed by a
                // non-number throws FormatException, and "text" alone also throws. A null value
                // throws too.
                if (value.StartsWith("text"))
                {
                    var prefixLength = "text".Length;
                    this._typeNumber = Convert.ToInt32(value.Substring(prefixLength, value.Length - prefixLength));
                }

                this._typeName = value;
            }
        }

        /// <summary>
        /// Represents the typeNumber
        /// </summary>
        public int TypeNumber
        {
            get { return _typeNumber; }
            set
            {
                this._typeNumber = value;
                // Goes through the TypeName setter, which parses the number back, keeping both
                // fields in sync: 7 gives "text7" and 7.
                this.TypeName = $"text{value}";
            }
        }

        /// <summary>
        /// Gets or sets the dynamic attribute name content
        /// </summary>
        public string Name
        {
            get
            {
                CreateNameLdiIfNotExists();
                // Reads the content for language 0.
                return NameLDI.GetContent(0);
            }

            set
            {
                CreateNameLdiIfNotExists();
                NameLDI.Content = value;
            }
        }

        public LanguageDependentInformation NameLDI
        {
            get
            {
                // Null when no LDI of the dynamic attribute type exists; Name and the constructor
                // create one on demand.
                return LangDepInfos.FirstOrDefault(x => x.InformationTypeID == (int)LanguageDependentInfoTypes.DynamicAttributeType);
            }
            set
            {
                // Only one LDI of this type is kept: existing ones are removed before the new one
                // is added. A null value throws NullReferenceException.
                if (value.InformationTypeID != (int)LanguageDependentInfoTypes.DynamicAttributeType)
                {
                    throw new ArgumentException("LDI type must be DynamicAttribute");
                }

                LangDepInfos.RemoveAll(x => x.InformationTypeID == (int)LanguageDependentInfoTypes.DynamicAttributeType);
                LangDepInfos.Add(value);
            }
        }

        private void CreateNameLdiIfNotExists()
        {
            var ldi = this.NameLDI;
            if (ldi == null)
            {
                ldi = new LanguageDependentInformation
                {
                    InformationTypeID = (int)LanguageDependentInfoTypes.DynamicAttributeType,
                    DialDefined = 1,
                    LangID = 0
                };
                this.LangDepInfos.Add(ldi);
            }
        }

        public string ProductPart { get; set; }

        public string SearchCategory { get; set; }

        #endregion // Properties
    }
}
