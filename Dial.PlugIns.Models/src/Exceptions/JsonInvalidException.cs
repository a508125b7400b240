/*
 * Plain Exception subclass with the three usual constructors and no extra state or behaviour.
 */
using System;

namespace Dial.PlugIns.Models.Exceptions
{
    public class JsonInvalidException : Exception
    {
        public JsonInvalidException() { }
        public JsonInvalidException(string message) : base(message) { }
        public JsonInvalidException(string message, Exception inner) : base(message, inner) { }
    }
}
