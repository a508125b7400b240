/*
 * Event data holding a message code, a detail code, text, a method name, an exception and a tag;
 * internal setters let only this assembly fill them.
 */
namespace Structure
{
    using System;

    public class DBAEventArgs : EventArgs
    {
        #region Properties
        public int MessageCode { get; internal set; }

        public int DetailCode { get; internal set; }

        public string Message { get; internal set; }

        public string MethodeName { get; internal set; }

        public Exception ThrownException { get; internal set; }

        public object Tag { get; internal set; }

        #endregion Properties
    }
}
