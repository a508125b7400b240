/*
 * Pairs any content object with an integer sort number.
 */
namespace Structure {
    [System.Serializable]
    public class NumberedObject {
        public object Content;
        public int SortNo;
    }
}
