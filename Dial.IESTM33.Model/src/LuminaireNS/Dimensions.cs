/*
 * Holds the length, width and height of a luminaire as decimals, plus an optional shape.
 */
using Dial.IESTM33.Model.Enums;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM.LuminaireNS
{
    public class Dimensions
    {
        /// <summary>
        /// The three sizes default to 0 and have no ShouldSerialize method, so all three are always
        /// written. A 0 in the output may be a real zero or a size that was never set.
        /// </summary>
        private decimal _length;
        private decimal _width;
        private decimal _height;
        private Shape? _shape;

        public decimal Length
        {
            get
            {
                return this._length;
            }
            set
            {
                this._length = value;
            }
        }

        public decimal Width
        {
            get
            {
                return this._width;
            }
            set
            {
                this._width = value;
            }
        }

        public decimal Height
        {
            get
            {
                return this._height;
            }
            set
            {
                this._height = value;
            }
        }

        /// <summary>
        /// Shape is written only when it is set. This Shape is a separate field from
        /// Luminaire.Shape, and setting one leaves the other unchanged.
        /// </summary>
        public bool ShouldSerializeShape()
        {
            return this.Shape != null;
        }

        public Shape? Shape
        {
            get
            {
                return this._shape;
            }
            set
            {
                this._shape = value;
            }
        }
    }
}
