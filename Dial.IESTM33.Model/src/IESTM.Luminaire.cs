/*
 * Describes the luminaire as a whole: its dimensions, an optional shape and an emitter count.
 */
using Dial.IESTM33.Model.Enums;
using Dial.IESTM33.Model.IESTM.LuminaireNS;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Dial.IESTM33.Model.IESTM
{
    public class Luminaire
    {
        private Dimensions _dimensions;
        /// <summary>
        /// Nullable, so an absent shape is kept apart from every Shape value; ShouldSerializeShape
        /// omits it when null.
        /// </summary>
        private Shape? _shape;
        private int _numEmitter;

        public Luminaire()
        {
            // Dimensions always exists and is always serialized, even when all of its sizes are
            // zero.
            _dimensions = new Dimensions();
        }

        public Dimensions Dimensions
        {
            get
            {
                return this._dimensions;
            }
            set
            {
                this._dimensions = value;
            }
        }

        public bool ShouldSerializeShape()
        {
            return Shape != null;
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

        /// <summary>
        /// A plain int, so it is always written and reads as 0 when the XML leaves it out.
        /// </summary>
        public int NumEmitter
        {
            get
            {
                return this._numEmitter;
            }
            set
            {
                this._numEmitter = value;
            }
        }
    }
}
