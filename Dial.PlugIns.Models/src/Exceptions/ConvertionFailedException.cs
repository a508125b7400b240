/*
 * Exception type adding nothing to Exception beyond the empty, message and
 * message-with-inner-exception constructors.
 */
using System;

namespace Dial.PlugIns.Models.Exceptions
{
    public class ConvertionFailedException : Exception
    {
        public ConvertionFailedException() { }
        public ConvertionFailedException(string message) : base(message) { }
        public ConvertionFailedException(string message, Exception inner) : base(message, inner) { }
    }
}
