/*
 * Exception type with no members of its own, offering the usual constructors: none, message only,
 * and message with inner exception.
 */
using System;

namespace Dial.PlugIns.Models.Exceptions
{
    public class ConfigurationFieldMissingException : Exception
    {
        public ConfigurationFieldMissingException() { }
        public ConfigurationFieldMissingException(string message) : base(message) { }
        public ConfigurationFieldMissingException(string message, Exception innerException) : base(message, innerException) { }
    }
}
