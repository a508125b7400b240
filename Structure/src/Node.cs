/*
 * Holds a node's id with its NodeTypes and NodeSubTypes values. All three are set in the
 * constructor and can be changed through the properties.
 */
using System;
using StructureEnums;

namespace Structure {
    [Serializable()]
    public class Node {
        int m_Id;
        NodeSubTypes m_SubType;
        NodeTypes m_Type;

        public Node(int id, NodeTypes type, NodeSubTypes subType) {
            m_Id = id;
            m_Type = type;
            m_SubType = subType;
        }

        public int Id {
            get => m_Id;
            set => m_Id = value;
        }


        public NodeTypes Type {
            get => m_Type;
            set => m_Type = value;
        }


        public NodeSubTypes SubType {
            get => m_SubType;
            set => m_SubType = value;
        }
    }
}
