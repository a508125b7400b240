/*
 * Exception that carries only a message, for references that could not be resolved.
 */
using System;

namespace Structure {
    public class ReferenceNotFoundException : Exception { 
        public ReferenceNotFoundException(string message) : base(message) { }
    }
}
