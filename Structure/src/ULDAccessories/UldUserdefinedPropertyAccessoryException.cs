/*
 * Defines an exception type with the usual four constructors: no arguments, a message, a message
 * with an inner exception, and the protected serialization constructor, which is marked obsolete
 * under SYSLIB0051.
 */
using System;

namespace Structure.ULDAccessories
{
    public class UldUserdefinedPropertyAccessoryException : Exception
    {
        public UldUserdefinedPropertyAccessoryException() {}

        public UldUserdefinedPropertyAccessoryException(string message) : base(message) {}

        public UldUserdefinedPropertyAccessoryException(string message, Exception innerException) : base(message, innerException) {}

        /// <summary>
        /// Used only by formatter-based deserialization and forwards the stored data to the base
        /// Exception.
        /// </summary>
        [Obsolete("This API supports obsolete formatter-based serialization. It should not be called or extended by application code.", DiagnosticId = "SYSLIB0051", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0051")]
        protected UldUserdefinedPropertyAccessoryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) {}
    }
}
