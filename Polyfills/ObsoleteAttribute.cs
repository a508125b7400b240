// Polyfill of System.ObsoleteAttribute as .NET 5+ has it, with DiagnosticId and UrlFormat, which
// net48's type lacks (the served Polyfill package has no option for it). Included by
// <Compile Include> only in the projects whose files set those two properties; as a source type it
// is used there instead of mscorlib's (warning CS0436, suppressed in those projects). Internal,
// so no other assembly sees it.
namespace System
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor |
                    AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
                    AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
    internal sealed class ObsoleteAttribute : Attribute
    {
        public ObsoleteAttribute()
        {
        }

        public ObsoleteAttribute(string? message)
        {
            Message = message;
        }

        public ObsoleteAttribute(string? message, bool error)
        {
            Message = message;
            IsError = error;
        }

        public string? Message { get; }

        public bool IsError { get; }

        public string? DiagnosticId { get; set; }

        public string? UrlFormat { get; set; }
    }
}
