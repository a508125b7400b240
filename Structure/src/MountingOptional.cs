/*
 * Keeps a list of Mounting objects in a serializable BasicObject; the constructor tags it with
 * node type 11 and subtype 0, and the list starts empty.
 */
using System.Collections.Generic;

namespace Structure {
    [System.Serializable()]
    public class MountingOptional : BasicObject {
        List<Mounting> m_Mountings = new List<Mounting>();

        public MountingOptional() {
            NodeType = 11;
            NodeSubType = 0;
        }

        public List<Mounting> Mountings {
            get => m_Mountings;
            set => m_Mountings = value;
        }
    }
}
