/*
 * Document header with product identity, lab report details, authorship, and free-text comment and
 * reference lists. Only GTIN, Comment and Reference have ShouldSerialize checks; the other text
 * fields are written whenever they are not null. The two DateTime fields are written as plain
 * calendar dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM
{
    public class Header
    {
        private string _manufacturer;
        private string _catalogNumber;
        private string _gTIN;
        private string _description;
        private string _laboratory;
        private string _reportNumber;
        private DateTime _reportDate;
        private string _documentCreator;
        private DateTime _documentCreationDate;
        private string _uniqueIdentifier;
        private List<string> _comment;
        private List<string> _reference;
        private string _moreInfoURI;

        public Header()
        {
            // Both lists start empty so that the Any calls in ShouldSerializeComment and
            // ShouldSerializeReference have something to enumerate.
            _reference = new List<string> { };
            _comment = new List<string> { };
        }

        public string Manufacturer
        {
            get
            {
                return this._manufacturer;
            }
            set
            {
                this._manufacturer = value;
            }
        }

        public string CatalogNumber
        {
            get
            {
                return this._catalogNumber;
            }
            set
            {
                this._catalogNumber = value;
            }
        }

        /// <summary>
        /// GTIN is left out when it is null, empty or whitespace.
        /// </summary>
        public bool ShouldSerializeGTIN()
        {
            return !string.IsNullOrWhiteSpace(GTIN);
        }

        public string GTIN
        {
            get
            {
                return this._gTIN;
            }
            set
            {
                this._gTIN = value;
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }

        public string Laboratory
        {
            get
            {
                return this._laboratory;
            }
            set
            {
                this._laboratory = value;
            }
        }

        public string ReportNumber
        {
            get
            {
                return this._reportNumber;
            }
            set
            {
                this._reportNumber = value;
            }
        }

        /// <summary>
        /// DataType date makes XmlSerializer write only the date part, as yyyy-MM-dd, and drop the
        /// time of day. An unset ReportDate is therefore written as 0001-01-01.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime ReportDate
        {
            get
            {
                return this._reportDate;
            }
            set
            {
                this._reportDate = value;
            }
        }

        public string DocumentCreator
        {
            get
            {
                return this._documentCreator;
            }
            set
            {
                this._documentCreator = value;
            }
        }

        /// <summary>
        /// Uses the same date-only format. As a non-nullable DateTime it is always written, so an
        /// unset value also appears as 0001-01-01.
        /// </summary>
        [XmlElement(DataType = "date", IsNullable = false)]
        public DateTime DocumentCreationDate
        {
            get
            {
                return this._documentCreationDate;
            }
            set
            {
                this._documentCreationDate = value;
            }
        }

        public string UniqueIdentifier
        {
            get
            {
                return this._uniqueIdentifier;
            }
            set
            {
                this._uniqueIdentifier = value;
            }
        }

        /// <summary>
        /// True when at least one entry has visible text. For example, {"", "ok"} passes, and then
        /// the whole list is written, blank entry included. A list of only blanks, such as {" "},
        /// is omitted.
        /// </summary>
        public bool ShouldSerializeComment()
        {
            return this.Comment.Any(x => !string.IsNullOrWhiteSpace(x));
        }

        /// <summary>
        /// Without an XmlElement attribute, XmlSerializer writes the list as one Comment element
        /// wrapping a string element per entry, unlike the flattened lists in IESTM33.
        /// </summary>
        public List<string> Comment
        {
            get
            {
                return this._comment;
            }
            set
            {
                this._comment = value;
            }
        }

        /// <summary>
        /// Same rule as ShouldSerializeComment, applied to Reference.
        /// </summary>
        public bool ShouldSerializeReference()
        {
            return this.Reference.Any(x => !string.IsNullOrWhiteSpace(x));
        }

        public List<string> Reference
        {
            get
            {
                return this._reference;
            }
            set
            {
                this._reference = value;
            }
        }

        public string MoreInfoURI
        {
            get
            {
                return this._moreInfoURI;
            }
            set
            {
                this._moreInfoURI = value;
            }
        }
    }
}
