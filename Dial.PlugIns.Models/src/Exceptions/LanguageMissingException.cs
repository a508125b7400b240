/*
 * Exception type with no added members; its three constructors pass message and inner exception
 * straight to Exception.
 */
using System;

namespace Dial.PlugIns.Models.Exceptions
{
    public class LanguageMissingException : Exception
    {
        public LanguageMissingException() { }
        public LanguageMissingException(string message) : base(message) { }
        public LanguageMissingException(string message, Exception inner) : base(message, inner) { }
    }
}
