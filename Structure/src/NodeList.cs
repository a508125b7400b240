/*
 * Extends List<T> by hiding its add and remove methods with versions that raise ElementAdded or
 * ElementRemoved once per element. These methods are declared new, not override, so calls made
 * through a List<T> or IList<T> reference skip the events. Add reports the element after inserting
 * it, but AddRange reports each element before the insert. Remove and RemoveAt report after
 * removing, while RemoveRange and Clear report while the elements are still in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure {
    class NodeList<T> : List<T> {
        public event ElementAddedEventHandler ElementAdded;

        public event ElementRemovedEventHandler ElementRemoved;

        public new void Add(T item) {
            base.Add(item);
            if (ElementAdded != null) {
                var args = new NodeListEventArgs() {
                    Element = item
                };
                ElementAdded(this, args);
            }
        }

        public new void AddRange(IEnumerable<T> collection) {
            // Copying to an array first means a lazy sequence is enumerated only once, so the
            // elements raised in events are exactly the ones added.
            var array = collection.ToArray();

            foreach (var item in array) {
                var args = new NodeListEventArgs() {
                    Element = item
                };
                ElementAdded?.Invoke(this, args);
            }

            base.AddRange(array);
        }

        /// <summary>
        /// The element is read before removal so the event can carry it; an index out of range
        /// throws here, before anything changes.
        /// </summary>
        public new void RemoveAt(int index) {
            var removed = base[index];
            base.RemoveAt(index);
            if (ElementRemoved != null) {
                NodeListEventArgs args = new NodeListEventArgs();
                args.Element = removed;
                ElementRemoved(this, args);
            }
        }

        /// <summary>
        /// The event fires even when item was not in the list, because the result of base.Remove is
        /// not checked.
        /// </summary>
        public new void Remove(T item) {
            base.Remove(item);
            if (ElementRemoved != null) {
                NodeListEventArgs args = new NodeListEventArgs();
                args.Element = item;
                ElementRemoved(this, args);
            }
        }

        public new void RemoveRange(int index, int count) {
            // Reports indexes index through index+count-1 before anything is removed. For example,
            // index 2 and count 3 report elements 2, 3 and 4, then remove them.
            for (int i = index; i < index + count; i++) {
                if (ElementRemoved != null) {
                    var removed = base[i];
                    NodeListEventArgs args = new NodeListEventArgs();
                    args.Element = removed;
                    ElementRemoved(this, args);
                }
            }

            base.RemoveRange(index, count);
        }

        public new void RemoveAll(Predicate<T> match) {
            throw new NotImplementedException("This function is not implemented in NodeList");
        }

        public new void Clear() {
            // Each element is reported in order while the list is still full; the list is emptied
            // only after the loop.
            for (int i = 0; i < Count; i++) {
                if (ElementRemoved != null) {
                    var removed = base[i];
                    NodeListEventArgs args = new NodeListEventArgs();
                    args.Element = removed;
                    ElementRemoved(this, args);
                }
            }

            base.Clear();
        }

        public delegate void ElementAddedEventHandler(object sender, NodeListEventArgs e);

        public delegate void ElementRemovedEventHandler(object sender, NodeListEventArgs e);

        /// <summary>
        /// Element is typed object, so handlers must cast it back to T.
        /// </summary>
        public class NodeListEventArgs : EventArgs {
            public object Element { get; set; }
        }
    }
}
