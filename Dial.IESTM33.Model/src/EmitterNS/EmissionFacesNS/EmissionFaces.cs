/*
 * Six face classes, each pairing an optional count with a list of typed areas for XmlSerializer.
 * Before writing a property, the serializer calls the ShouldSerialize method with the matching
 * name, so a count appears only when set and an area list only when it has items. Each constructor
 * creates an empty list, so those checks do not dereference null on a new object. The counts are
 * stored on their own, and nothing here keeps them equal to the list lengths.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.EmitterNS.EmissionFacesNS
{
    public class BottomFace
    {
        private int? _numberBottom;
        private List<AreasNS.BottomArea> _bottomArea;
        
        /// <summary>
        /// Returns false for a null count, so a face read from XML without NumberBottom is written
        /// back without it as well.
        /// </summary>
        public bool ShouldSerializeNumberBottom()
        {
            return this.NumberBottom.HasValue;
        }
        public int? NumberBottom
        {
            get { return this._numberBottom; }
            set { this._numberBottom = value; }
        }

        /// <summary>
        /// Any() needs a non-null list; the constructor's empty list meets that until the setter
        /// replaces it.
        /// </summary>
        public bool ShouldSerializeBottomArea()
        {
            return this.BottomArea.Any();
        }
        /// <summary>
        /// XmlElement on a list writes each area as a repeated BottomArea element directly inside
        /// the face element, with no wrapper element; on reading, each such element is appended to
        /// this list.
        /// </summary>
        [XmlElement(typeof (AreasNS.BottomArea), ElementName = "BottomArea")]
        public List<AreasNS.BottomArea> BottomArea
        {
            get { return this._bottomArea; }
            set { this._bottomArea = value; }
        }

        public BottomFace()
        {
            this._bottomArea = new List<AreasNS.BottomArea>();
        }
    }

    /// <summary>
    /// Same pattern as BottomFace for C0: NumberC0 is omitted when null, and C0Area items are
    /// written as bare repeated elements.
    /// </summary>
    public class C0Face
    {
        private int? _numberC0;
        private List<AreasNS.C0Area> _c0Area;

        public bool ShouldSerializeNumberC0()
        {
            return this.NumberC0.HasValue;
        }
        public int? NumberC0
        {
            get { return this._numberC0; }
            set { this._numberC0 = value; }
        }

        public bool ShouldSerializeC0Area()
        {
            return this.C0Area.Any();
        }
        [XmlElement(typeof(AreasNS.C0Area), ElementName = "C0Area")]
        public List<AreasNS.C0Area> C0Area
        {
            get { return this._c0Area; }
            set { this._c0Area = value; }
        }

        public C0Face()
        {
            this._c0Area = new List<AreasNS.C0Area>();
        }
    }

    /// <summary>
    /// Mirrors C0Face with C180 names; an empty C180Area list writes no area elements at all.
    /// </summary>
    public class C180Face
    {
        private int? _numberC180;
        private List<AreasNS.C180Area> _c180Area;

        public bool ShouldSerializeNumberC180()
        {
            return this.NumberC180.HasValue;
        }
        public int? NumberC180
        {
            get { return this._numberC180; }
            set { this._numberC180 = value; }
        }

        public bool ShouldSerializeC180Area()
        {
            return this.C180Area.Any();
        }
        [XmlElement(typeof(AreasNS.C180Area), ElementName = "C180Area")]
        public List<AreasNS.C180Area> C180Area
        {
            get { return this._c180Area; }
            set { this._c180Area = value; }
        }

        public C180Face()
        {
            this._c180Area = new List<AreasNS.C180Area>();
        }
    }

    /// <summary>
    /// Mirrors the other faces for C270, using the C270Area type and element name.
    /// </summary>
    public class C270Face
    {
        private int? _numberC270;
        private List<AreasNS.C270Area> _c270Area;

        public bool ShouldSerializeNumberC270()
        {
            return this.NumberC270.HasValue;
        }
        public int? NumberC270
        {
            get { return this._numberC270; }
            set { this._numberC270 = value; }
        }

        public bool ShouldSerializeC270Area()
        {
            return this.C270Area.Any();
        }
        [XmlElement(typeof(AreasNS.C270Area), ElementName = "C270Area")]
        public List<AreasNS.C270Area> C270Area
        {
            get { return this._c270Area; }
            set { this._c270Area = value; }
        }

        public C270Face()
        {
            this._c270Area = new List<AreasNS.C270Area>();
        }
    }

    /// <summary>
    /// Same structure for C90; its count and list follow the same omit-when-unset rules.
    /// </summary>
    public class C90Face
    {
        private int? _numberC90;
        private List<AreasNS.C90Area> _c90Area;

        public bool ShouldSerializeNumberC90()
        {
            return this.NumberC90.HasValue;
        }
        public int? NumberC90
        {
            get { return this._numberC90; }
            set { this._numberC90 = value; }
        }

        public bool ShouldSerializeC90Area()
        {
            return this.C90Area.Any();
        }
        [XmlElement(typeof(AreasNS.C90Area), ElementName = "C90Area")]
        public List<AreasNS.C90Area> C90Area
        {
            get { return this._c90Area; }
            set { this._c90Area = value; }
        }

        public C90Face()
        {
            this._c90Area = new List<AreasNS.C90Area>();
        }
    }

    /// <summary>
    /// Top counterpart of BottomFace; NumberTop and TopArea follow the same null and empty checks.
    /// </summary>
    public class TopFace
    {
        private int? _numberTop;
        private List<AreasNS.TopArea> _topArea;
        
        public bool ShouldSerializeNumberTop()
        {
            return this.NumberTop.HasValue;
        }
        public int? NumberTop
        {
            get { return _numberTop; }
            set { _numberTop = value; }
        }
        public bool ShouldSerializeTopArea()
        {
            return this.TopArea.Any();
        }
        [XmlElement(typeof(AreasNS.TopArea), ElementName = "TopArea")]
        public List<AreasNS.TopArea> TopArea
        {
            get { return _topArea; }
            set {_topArea = value; }
        }

        public TopFace()
        {
            this._topArea = new List<AreasNS.TopArea>();
        }
    }
}
